using System;
using Android.App;

namespace ZalbeRia.TechMobile.AndroidPhone.Platform
{
    /// <summary>
    /// Loading dialog over the given activity: a spinner until IsDeterministic is set, then a
    /// percentage bar. Dispose closes it.
    /// </summary>
    public class ProgressDlg : IDisposable
    {
        readonly ProgressDialog _dialog;

        public ProgressDlg(Activity activity)
        {
            _dialog = new ProgressDialog(activity);
        }

        public string Title
        {
            set { _dialog.SetTitle(value); }
        }

        public bool IsDeterministic
        {
            set
            {
                _dialog.Indeterminate = !value;
                _dialog.SetProgressStyle(value ? ProgressDialogStyle.Horizontal : ProgressDialogStyle.Spinner);
            }
        }

        public int PercentComplete
        {
            set { _dialog.Progress = value; }
        }

        public void Show()
        {
            _dialog.Show();
        }

        public void Dispose()
        {
            _dialog.Dismiss();
        }
    }
}
