/*
 * Platform contract that view models call to show dialogs and loading indicators and to open the
 * dialer or an email app. The Task-returning methods let callers await the user's answer: a bool
 * from ConfirmAsync, and response objects from InputAsync and ShowDialogForm. Alert instead takes
 * an optional done callback. ShowLoading and HideLoading are separate calls that the caller pairs.
 */
using System;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Domain;

namespace ZalbeRia.TechMobile.Core.Platform
{
    /// <summary>
    /// Dialogs, toasts and outward actions the platform shows for the view models.
    /// </summary>
    public interface IUserInteraction
    {
        Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");
        void Alert(string message, Action done = null, string title = "", string okButton = "OK");
        Task AlertAsync(string message, string title = "", string okButton = "OK");
        Task<InputResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null);
        void ShowLoading(string title);
        void HideLoading();
        bool ShowDialer(string phoneNumber);
        void ShowEmailApplication(Email email);
        Task<DialogFormResponse> ShowDialogForm(DialogForm dialogForm, string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");
        void CloseApp();
        /// <summary>
        /// The toast length defaults to the ToastLength.Long constant.
        /// </summary>
        void ShowToast(string msg, int sec = ToastLength.Long);
    }
}
