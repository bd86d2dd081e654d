// Stand-in for Android.App dialogs and notifications on the headless phone: a shown dialog is a window of real views
// (title, message, custom view, buttons) that the phone prints and presses; notifications go to the event log.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Headless;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        public Context Context { get; }
        public Window Window { get; }
        public string Title { get; private set; }
        public bool IsShowing { get; private set; }
        internal event Action Dismissed;

        internal Activity Owner => Context as Activity;

        public void SetTitle(string title)
        {
            Title = title;
            Refresh();
        }

        public void Show()
        {
            // A dialog whose activity is destroyed is silently not shown, whereas Android throws a
            // WindowManager.BadTokenException.
            if (Owner?.IsDestroyed == true) return;
            IsShowing = true;
            Refresh();
            Device.ShowDialog(this);
        }

        public void Hide() => IsShowing = false;

        public void Dismiss()
        {
            var attached = Device.RemoveDialog(this);
            IsShowing = false;
            if (attached) Dismissed?.Invoke();
        }

        public void Cancel() => Dismiss();

        internal void Refresh()
        {
            var box = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (!string.IsNullOrEmpty(Title)) box.AddView(new TextView(Context) { Text = Title });
            foreach (var view in Content())
            {
                view.Parent?.RemoveView(view);
                box.AddView(view);
            }
            Window.Content.RemoveAllViews();
            Window.Content.AddView(box);
        }

        internal virtual IEnumerable<View> Content() => Enumerable.Empty<View>();
    }

    public class AlertDialog : Dialog
    {
        readonly List<(int Which, Button Button)> _buttons = new List<(int, Button)>();
        View _view;

        protected internal AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }

        public void SetMessage(string message)
        {
            Message = message;
            Refresh();
        }

        public void SetView(View view)
        {
            _view = view;
            Refresh();
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Negative, text, handler);

        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Neutral, text, handler);


        /// <summary>A pressed button runs its listener, then dismisses the dialog.</summary>
        void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            };
            _buttons.RemoveAll(b => b.Which == which);
            _buttons.Add((which, button));
            Refresh();
        }

        internal override IEnumerable<View> Content()
        {
            if (!string.IsNullOrEmpty(Message)) yield return new TextView(Context) { Text = Message };
            if (ProgressView() is View bar) yield return bar;
            if (_view != null) yield return _view;
            foreach (var b in _buttons) yield return b.Button;
        }

        internal virtual View ProgressView() => null;

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly List<Action<AlertDialog>> _steps = new List<Action<AlertDialog>>();

            public Builder(Context context) { _context = context; }

            Builder Step(Action<AlertDialog> step)
            {
                _steps.Add(step);
                return this;
            }

            public Builder SetTitle(string title) => Step(d => d.SetTitle(title));

            public Builder SetMessage(string message) => Step(d => d.SetMessage(message));

            public Builder SetView(View view) => Step(d => d.SetView(view));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                Step(d => d.SetButton((int)DialogButtonType.Positive, text, handler));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                Step(d => d.SetButton((int)DialogButtonType.Negative, text, handler));

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context);
                foreach (var step in _steps) step(dialog);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1,
    }

    /// <summary>While one is showing the phone is not idle. The screen shows no progress, so the values are not kept.</summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { set { } }

        public int Progress { set { } }

        public void SetProgressStyle(ProgressDialogStyle style) { }

        internal override View ProgressView() => new ProgressBar(Context);
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
        All = -1,
    }

    public class Notification : Java.Lang.Object
    {
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public int SmallIcon { get; private set; }
        public NotificationDefaults Defaults { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { _notification.ContentTitle = title; return this; }

            public Builder SetContentText(string text) { _notification.ContentText = text; return this; }

            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }

            public Builder SetDefaults(NotificationDefaults defaults) { _notification.Defaults = defaults; return this; }

            public Notification Build() => new Notification
            {
                ContentTitle = _notification.ContentTitle, ContentText = _notification.ContentText, SmallIcon = _notification.SmallIcon, Defaults = _notification.Defaults
            };
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// The id is ignored, so each call records a new event, whereas Android updates a
        /// notification already posted with the same id.
        /// </summary>
        public void Notify(int id, Notification notification) =>
            Device.Record("notification", notification.ContentTitle + ": " + notification.ContentText, notification);
    }
}
