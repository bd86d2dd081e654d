/*
 * Lists the documents of the current server work order and opens one when it is tapped. Opening
 * prefers a copy on the device. If the document service reports that the local file exists, its
 * absolute path is published as an OpenDocumentMessage. Otherwise the document's encoded URL is
 * published as an OpenUrlMessage. A missing path or URL produces an alert instead of a message.
 */
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Platform;
using System;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
    public sealed class WorkOrderDocumentsViewModel : ExpirableViewModel
    {
        private IWorkOrderService _workOrderService
        {
            get { return Mvx.Resolve<IWorkOrderService>(); }
        }

        private IDocumentService _documentService
        {
            get { return Mvx.Resolve<IDocumentService>(); }
        }

        public WorkOrderDocumentsViewModel()
        {
            // Fixed title set at construction.
            ScreenTitle = "Documents";
        }

        private List<WorkOrderFile> _documents;

        public List<WorkOrderFile> Documents
        {
            get { return _documents; }
            set { SetProperty(ref _documents, value); }
        }

        private IMvxCommand _openFileCommand;
        public IMvxCommand OpenFileCommand
        {
            get
            {
                // Bound with the tapped WorkOrderFile as its parameter, and created once.
                _openFileCommand = _openFileCommand ?? new MvxCommand<WorkOrderFile>(OpenDocument);
                return _openFileCommand;
            }
        }

        public async void Init(string id)
        {
            IsBusy = true;
            try
            {
                // Documents are fetched for AppContext.CurrentServerWorkOrderId; on failure
                // Documents keeps its previous value, which is null on first load.
                Documents = await _workOrderService.GetDocumentsById(AppContext.CurrentServerWorkOrderId);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }
            IsBusy = false;
        }

        /// <summary>
        /// Runs from the command as async void; the document must be non-null because its
        /// LocalFilePath is read at once.
        /// </summary>
        private async void OpenDocument(WorkOrderFile document)
        {
            if (_documentService.ExistOnDevice(document.LocalFilePath))
            {
                await OpenLocalDocument(document);
            }
            else
            {
                // Reached whenever the local file is reported absent, whatever the URL holds.
                await OpenDocumentUrl(document);
            }
        }

        private async Task OpenDocumentUrl(WorkOrderFile document)
        {
            var url = document.EncodedUrl;

            // Both a null and an empty URL lead to the alert.
            if (string.IsNullOrEmpty(url))
            {
                await
                    Mvx.Resolve<IUserInteraction>()
                        .AlertAsync("The document URL was not found. Please contact Contoso Support.",
                            "Document Error", "OK");
            }
            else
            {
                // Publishing hands the actual opening to the subscribers of OpenUrlMessage.
                Messenger.Publish<OpenUrlMessage>(new OpenUrlMessage(url));
            }
        }

        private async Task OpenLocalDocument(WorkOrderFile document)
        {
            // Existence was checked on the stored LocalFilePath, while the absolute path is
            // resolved separately and can still come back empty.
            var path = _documentService.GetAbsolutePath(document.LocalFilePath);
            if (string.IsNullOrEmpty(path))
            {
                await Mvx.Resolve<IUserInteraction>().AlertAsync("The path for the document was not found. Please contact Contoso Support.", "Document Error", "OK");
                return;
            }

            try
            {
                // Any exception thrown while publishing becomes a fixed alert, and its details are
                // not shown.
                Messenger.Publish<OpenDocumentMessage>(new OpenDocumentMessage(path));
            }
            catch (Exception ex)
            {
                await Mvx.Resolve<IUserInteraction>().AlertAsync("You can't open the file", "Document Error", "OK");
            }
        }
    }
}
