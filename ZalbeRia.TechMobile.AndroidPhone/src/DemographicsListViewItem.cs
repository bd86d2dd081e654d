/*
 * A reusable list row for one demographics field that holds both an edit text and a spinner.
 * Deferred bindings push the item's Type, Length and Picker into properties whose setters change
 * the edit text's keyboard, cap its length, and choose which of the two views shows. The edit
 * text's Text is bound to the item's Value. The views are looked up in the constructor before the
 * bindings are set up, because every setter touches them.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;
using static Android.Widget.TextView;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    internal class DemographicsListViewItem : MvxListItemView
    {
        private readonly EditText _demographicsEdittext;
        private readonly Spinner _demographicsStatePicker;
        private int _length;
        private List<string> _states;
        private string _type;

        public DemographicsListViewItem(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, int templateId) : base(context, layoutInflaterHolder, dataContext, templateId)
        {
            _demographicsEdittext = FindViewById<EditText>(Resource.Id.DemographicsEdittext);
            _demographicsStatePicker = FindViewById<Spinner>(Resource.Id.DemographicsStatePicker);
            // DelayBind postpones building the binding set until the row receives its data
            // context, so the bindings target the row's DemographicsItem.
            InitializeBindings();
        }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                // Each recognised string picks a keyboard class: "int" gives digits, "phoneNumber"
                // a phone pad, and "double" digits plus a decimal point. Any other string, null
                // included, falls to the default plain-text keyboard.
                switch (_type)
                {
                    case "int":
                        _demographicsEdittext.InputType = InputTypes.ClassNumber;
                        break;
                    case "phoneNumber":
                        _demographicsEdittext.InputType = InputTypes.ClassPhone;
                        break;
                    case "double":
                        _demographicsEdittext.InputType = InputTypes.NumberFlagDecimal | InputTypes.ClassNumber;
                        break;
                    default:
                        _demographicsEdittext.InputType = InputTypes.ClassText;
                        break;
                }
            }
        }

        public int Length
        {
            get => _length;
            set
            {
                _length = value;
                // The setter replaces any existing filters with a single length filter. For
                // example, Length 10 stops input at ten characters, and 0 blocks typing entirely.
                _demographicsEdittext.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(_length) });
            }
        }
        
        public List<string> States
        {
            get => _states;
            set
            {
                _states = value;
                // A null list throws here. Each branch shows one view and hides the other, so a
                // reused row shows the one its item needs.
                if (_states.Count > 0)
                {
                    _demographicsEdittext.Visibility = ViewStates.Gone;
                    _demographicsStatePicker.Visibility = ViewStates.Visible;
                }
                else
                {
                    _demographicsStatePicker.Visibility = ViewStates.Gone;
                    _demographicsEdittext.Visibility = ViewStates.Visible;
                }
            }
        }

        private void InitializeBindings()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<DemographicsListViewItem, DemographicsItem>();
                set.Bind(this).For(vi => vi.Type).To(vm => vm.Type);
                set.Bind(this).For(vi => vi.Length).To(vm => vm.Length);
                // A non-empty Picker list switches the row to the spinner. An empty list switches
                // it to the edit text.
                set.Bind(this).For(vi => vi.States).To(vm => vm.Picker);
                // This is the only binding on a child view. The field's text and the item's Value
                // are linked here.
                set.Bind(_demographicsEdittext).For(x => x.Text).To(vm => vm.Value);
                set.Apply();
            });
        }
    }
}
