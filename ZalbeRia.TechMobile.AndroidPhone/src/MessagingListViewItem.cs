/*
 * A list row for a message that looks up five text views from its template by id in the
 * constructor. It sets up no bindings of its own. The IsVisibleDeleteButton flag drives the delete
 * button's visibility.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.Extensions;
using MvvmCross.Binding.Droid.Views;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    /// <summary>
    /// List row for a message. IsVisibleDeleteButton shows or hides the delete button only when
    /// the row has one.
    /// </summary>
    internal class MessagingListViewItem : MvxListItemView
    {
        private readonly TextView _tvSubject;
        private readonly TextView _tvFrom;
        private readonly TextView _tvStatus;
        private readonly TextView _tvTimeStamp;
        private readonly TextView _tvMessageBody;
        private readonly ImageButton _delBotton;
        private readonly MvxLinearLayout _lyMessage;
        private bool _isVisibleDeleteButton;

        public MessagingListViewItem(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, int templateId) : base(context, layoutInflaterHolder, dataContext, templateId)
        {
            _tvSubject = FindViewById<TextView>(Resource.Id.titleTextView);
            _tvFrom = FindViewById<TextView>(Resource.Id.subTitleTextView);
            _tvStatus = FindViewById<TextView>(Resource.Id.contactTextView);
            _tvTimeStamp = FindViewById<TextView>(Resource.Id.dateTextView);
            _tvMessageBody = FindViewById<TextView>(Resource.Id.timeStampTextView);
        }

        public bool IsVisibleDeleteButton
        {
            get => _isVisibleDeleteButton;
            set
            {
                _isVisibleDeleteButton = value;
                // The setter stores the flag even when there is no button, so the getter still
                // returns what was last set.
                _delBotton?.Visibility = _isVisibleDeleteButton ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
