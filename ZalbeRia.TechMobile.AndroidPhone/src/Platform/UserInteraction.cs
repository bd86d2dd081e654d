/*
 * Implements the core's dialog, progress, toast and intent helpers on Android, resolving the
 * current top activity from MvvmCross on each use. The callback forms of Confirm, Alert and Input
 * post their dialog to the application's main synchronization context. They do nothing if no
 * activity is on top when the post runs. The Async forms wrap them in a TaskCompletionSource that
 * the button handlers complete. ShowLoading, UpdateProgress and HideLoading share one progress
 * dialog field. ShowDialogForm builds its dialog directly on the calling thread.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Platform;
using MvvmCross.Platform.Droid.Platform;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeRia.TechMobile.AndroidPhone.Platform
{
    public class UserInteraction : IUserInteraction
    {
        /// <summary>
        /// Resolved afresh on every read, so it follows activity changes. The dialog methods check
        /// it for null before building anything.
        /// </summary>
        protected Activity CurrentActivity
        {
            get
            {
                var iMvxCurrentTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
                return iMvxCurrentTopActivity.Activity;
            }
        }

        public void Confirm(string message, Action okClicked, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            // Forwards to the bool form and calls okClicked only when the user confirms; cancel
            // does nothing.
            this.Confirm(message, (confirmed) => { if (confirmed) okClicked.Invoke(); }, title, okButton, cancelButton);
        }

        public void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            // Posting lets callers on background threads show dialogs. The activity is read only
            // when the posted callback runs.
            Application.SynchronizationContext.Post(_ =>
            {
                if (this.CurrentActivity == null)
                    return;

                new AlertDialog.Builder(this.CurrentActivity)
                    .SetMessage(message)
                    .SetTitle(title)
                    .SetPositiveButton(okButton, delegate { answer?.Invoke(true); })
                    .SetNegativeButton(cancelButton, delegate { answer?.Invoke(false); })
                    .Show();
            }, null);
        }

        public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
        {
            var tcs = new TaskCompletionSource<bool>();
            // tcs.SetResult is the answer callback, so OK gives true and Cancel gives false. If no
            // activity is on top when the post runs, or the dialog is dismissed without a button
            // such as by Back, the task never completes.
            this.Confirm(message, tcs.SetResult, title, okButton, cancelButton);
            return tcs.Task;
        }

        public void Alert(string message, Action done = null, string title = "", string okButton = "OK")
        {
            Application.SynchronizationContext.Post(_ =>
            {
                if (this.CurrentActivity == null)
                    return;

                new AlertDialog.Builder(this.CurrentActivity)
                    .SetMessage(message)
                    .SetTitle(title)
                    .SetPositiveButton(okButton, delegate { done?.Invoke(); })
                    .Show();
            }, null);
        }

        public Task AlertAsync(string message, string title = "", string okButton = "OK")
        {
            var tcs = new TaskCompletionSource<object>();
            // Completes with null when OK is pressed; the same pending cases apply as in
            // ConfirmAsync.
            this.Alert(message, () => tcs.SetResult(null), title, okButton);
            return tcs.Task;
        }

        public void Input(string message, Action<string> okClicked, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null)
        {
            // Only an OK press reaches okClicked, with the edited text; placeholder is passed on
            // as the hint.
            this.Input(message, (ok, text) => { if (ok) okClicked(text); }, placeholder, title, okButton, cancelButton, initialText);
        }

        public void Input(string message, Action<bool, string> answer, string hint = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null)
        {
            Application.SynchronizationContext.Post(_ =>
            {
                if (this.CurrentActivity == null)
                    return;

                // Pre-filled with initialText. The hint shows only while the field is empty.
                var input = new EditText(this.CurrentActivity)
                {
                    Hint = hint,
                    Text = initialText
                };

                // Both buttons pass the field's current text, so callers of the bool form see what
                // was typed even on cancel.
                new AlertDialog.Builder(this.CurrentActivity)
                    .SetMessage(message)
                    .SetTitle(title)
                    .SetView(input)
                    .SetPositiveButton(okButton, delegate { answer?.Invoke(true, input.Text); })
                    .SetNegativeButton(cancelButton, delegate { answer?.Invoke(false, input.Text); })
                    .Show();
            }, null);
        }

        public Task<InputResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null)
        {
            var tcs = new TaskCompletionSource<InputResponse>();
            // Ok tells which button was pressed, and Text is the field's content at that moment.
            this.Input(message, (ok, text) => tcs.SetResult(new InputResponse { Ok = ok, Text = text }), placeholder, title, okButton, cancelButton, initialText);
            return tcs.Task;
        }

        /// <summary>
        /// The single progress dialog currently showing, or null when none is.
        /// </summary>
        private ProgressDlg loading;
        public virtual void ShowLoading(string title)
        {
            // An already showing dialog is replaced rather than stacked under a second one.
            if (this.loading != null)
                this.HideLoading();

            // Runs directly on the calling thread, with no posting and no null check on the
            // activity.
            this.loading = new ProgressDlg(CurrentActivity);
            if (!string.IsNullOrEmpty(title))
                this.loading.Title = title;
            this.loading.Show();
        }

        public void UpdateProgress(int percentComplete)
        {
            if (this.loading != null)
            {
                // IsDeterministic is set before the percentage. With no dialog showing, the call
                // is ignored.
                loading.IsDeterministic = true;
                loading.PercentComplete = percentComplete;
            }
        }

        public virtual void HideLoading()
        {
            // With no dialog showing, this only resets the field.
            this.loading?.Dispose();
            this.loading = null;
        }

        public bool ShowDialer(string phoneNumber)
        {
            try
            {
                // Opens the dialer with the number filled in but not yet called. Any failure to
                // build or start the intent returns false.
                var uri = Android.Net.Uri.Parse(string.Format("tel:{0}", phoneNumber));
                var intent = new Intent(Intent.ActionDial, uri);
                intent.AddFlags(ActivityFlags.NewTask);
                this.CurrentActivity.StartActivity(intent);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void ShowEmailApplication(Email email)
        {
            try
            {
                // Any failure, including a null email, is swallowed, and the caller gets no
                // signal. The chooser lets the user pick the mail app.
                var intent = new Intent(Intent.ActionSend);
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetType("plain/text");
                intent.PutExtra(Intent.ExtraEmail, new[] { email.To });
                intent.PutExtra(Intent.ExtraSubject, email.Subject);
                intent.PutExtra(Intent.ExtraText, email.Body);
                CurrentActivity.StartActivity(Intent.CreateChooser(intent, "Send mail"));
            }
            catch
            {
            }
        }

        public Task<DialogFormResponse> ShowDialogForm(DialogForm dialogForm, string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
        {
            var tcs = new TaskCompletionSource<DialogFormResponse>();

            // Nothing is posted here, so the call has to come from the UI thread while an activity
            // is on top.
            LinearLayout layout = new LinearLayout(this.CurrentActivity);
            layout.Orientation = Orientation.Vertical;

            // Each entry pairs an input's hint, used as the key, with a getter that reads its
            // EditText when a button is pressed. Values therefore reflect what the user typed, and
            // keys may repeat.
            List<KeyValuePair<string, Func<string>>> keyValue = new List<KeyValuePair<string, Func<string>>>();

            foreach (var input in dialogForm.Inputs)
            {
                var inputElement = new EditText(this.CurrentActivity);
                inputElement.Text = input.Value;
                inputElement.Hint = input.Hint;
                keyValue.Add(new KeyValuePair<string, Func<string>>(input.Hint, () => inputElement.Text));
                layout.AddView(inputElement);
            }

            AlertDialog.Builder builder = new AlertDialog.Builder(this.CurrentActivity);
            // Cancel completes the task with Ok false.
            builder.SetNegativeButton(cancelButton, delegate (object senderAlert, DialogClickEventArgs args)
            {
                // Values are still collected on cancel, in input order.
                tcs.SetResult(new DialogFormResponse { Values = keyValue.Select(x => new KeyValuePair<string, string>(x.Key, x.Value())).ToList() });
            });
            builder.SetPositiveButton(okButton, delegate (object senderAlert, DialogClickEventArgs args)
            {
                var response = new DialogFormResponse
                {
                    Ok = true,
                    Values = keyValue.Select(x => new KeyValuePair<string, string>(x.Key, x.Value())).ToList()
                };

                tcs.SetResult(response);
            });

            var dialog = builder.Create();
            dialog.SetTitle(title);
            dialog.SetView(layout);
            dialog.Show();
            return tcs.Task;
        }


        public void CloseApp()
        {
            // Kills the app process at once, so no further activity lifecycle callbacks run.
            Process.KillProcess(Process.MyPid());
        }

        /// <summary>
        /// Any sec over 2 picks the long length, so the default of 6 shows for 3.5 s. A value of 2
        /// or less gives short.
        /// </summary>
        public void ShowToast(string msg, int sec = 6)
        {
            // Android has two lengths: short (2 s) and long (3.5 s).
            Toast.MakeText(CurrentActivity, msg, sec > 2 ? ToastLength.Long : ToastLength.Short).Show();
        }
    }
}
