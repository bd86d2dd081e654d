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
        void Confirm(string message, Action okClicked, string title = null, string okButton = "OK", string cancelButton = "Cancel");
        void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel");
        Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");
        void Alert(string message, Action done = null, string title = "", string okButton = "OK");
        Task AlertAsync(string message, string title = "", string okButton = "OK");
        void Input(string message, Action<string> okClicked, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null);
        void Input(string message, Action<bool, string> answer, string hint = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null);
        Task<InputResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null);
        void ShowLoading(string title);
        void UpdateProgress(int percentComplete);
        void HideLoading();
        bool ShowDialer(string phoneNumber);
        void ShowEmailApplication(Email email);
        Task<DialogFormResponse> ShowDialogForm(DialogForm dialogForm, string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");
        void CloseApp();
        void ShowToast(string msg, int sec = 6);
    }
}
