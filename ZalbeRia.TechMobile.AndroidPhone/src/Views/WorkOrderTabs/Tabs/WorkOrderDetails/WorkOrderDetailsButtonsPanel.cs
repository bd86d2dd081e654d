/*
 * Builds, in code, a single row of six action buttons inside a LinearLayout. The constructor
 * creates each button through CreateButton, which styles it, gives it weight 1 and adds it to the
 * panel, so the on-screen order matches the creation order. Each button is an MvxButton, and its
 * Hidden flag maps to Gone or Visible so callers can show or hide actions.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs.Tabs.WorkOrderDetails
{
    sealed class WorkOrderDetailsButtonsPanel : LinearLayout
    {
        readonly Context _context;

        public WorkOrderDetailsButtonsPanel(Context context) : base(context)
        {
            _context = context;
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            // Buttons are added in the order of these calls, so Accept comes first and Check In
            // comes last.
            AcceptButton = CreateButton(Resource.String.accept);
            CheckOutButton = CreateButton(Resource.String.check_out);
            ConfirmScheduleButton = CreateButton(Resource.String.schedule);
            ConfirmAppointmentButton = CreateButton(Resource.String.appointment);
            DeclineButton = CreateButton(Resource.String.decline);
            CheckInButton = CreateButton(Resource.String.check_in);
        }

        public MvxButton AcceptButton { get; set; }

        public MvxButton CheckInButton { get; set; }

        public MvxButton CheckOutButton { get; set; }

        public MvxButton ConfirmScheduleButton { get; set; }

        public MvxButton ConfirmAppointmentButton { get; set; }

        public MvxButton DeclineButton { get; set; }

        private MvxButton CreateButton(int resid)
        {
            var button = new MvxButton(_context)
            {
                Text = _context.GetString(resid),
                TextSize = 20
            };

            // Weight 1 with the same margins on every button gives each visible button an equal
            // share of the row.
            var layoutParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)
            {
                Weight = 1,
                Gravity = GravityFlags.Center,
                LeftMargin = 5,
                RightMargin = 5,
                BottomMargin = 8,
                TopMargin = 3
            };

            button.LayoutParameters = layoutParams;
            // Red is chosen by comparing the resolved string text with "Decline", so only a button
            // whose text is exactly that turns red; every other button is dark.
            button.SetBackgroundColor(button.Text == "Decline" ? new Color(ContextCompat.GetColor(_context, Resource.Color.red)) : new Color(ContextCompat.GetColor(_context, Resource.Color.dark)));
            button.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.white)));

            AddView(button);

            return button;
        }
    }

    class MvxButton : Button
    {
        public MvxButton(Context context) : base(context)
        {
        }

        public bool Hidden
        {
            get { return Visibility == ViewStates.Gone; }
            set
            {
                // Gone, rather than Invisible, means a hidden button takes no room in the row.
                Visibility = value ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }
}
