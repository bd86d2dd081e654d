using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using JavaIO = Java.IO;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs.Tabs.WorkOrderDocuments
{
    /// <summary>
    /// Opens work order attachments and links in other apps, driven by messenger messages rather
    /// than direct calls from the view model.
    /// </summary>
    [Activity(Label = "WorkOrderDocuments")]
    public class WorkOrderDocuments : BaseMvxActivity<WorkOrderDocumentsViewModel>
    {
        private MvxSubscriptionToken _tokenOpenDocument;
        private MvxSubscriptionToken _tokenOpenUrl;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.WorkOrderDocuments);
        }

        public override void Subscriber()
        {
            base.Subscriber();

            // Both handlers run on the main thread because they start activities; the tokens must
            // be kept or the subscriptions can be collected.
            _tokenOpenDocument = Messenger.SubscribeOnMainThread<OpenDocumentMessage>(OpenDocument);
            _tokenOpenUrl = Messenger.SubscribeOnMainThread<OpenUrlMessage>(OpenUrl);
        }

        void OpenUrl(OpenUrlMessage message)
        {
            var uri = global::Android.Net.Uri.Parse(message.Url);
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        void OpenDocument(OpenDocumentMessage message)
        {
            // The copy goes to the app's own cache folder under the file's own name, so a second
            // document with the same name overwrites the first.
            var cachePath = CopyToCacheFolder(message);
            var uri = CreateFileUri(cachePath);
            var intent = CreateIntent(uri);
            try
            {
                // The chooser is shown every time, even when one viewer app is the default.
                this.StartActivity(Intent.CreateChooser(intent, "Choose an application to open file with"));
                return;
            }
            catch (ActivityNotFoundException)
            {
                // Reached when no installed app accepts the intent for this file type; other
                // errors go on to the view model, which shows them as an alert.
                Mvx.Resolve<IUserInteraction>().Alert("You don't have an application to view this document", null, "App not found", "OK");
            }
        }

        private static Intent CreateIntent(global::Android.Net.Uri uri)
        {
            var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            // The extension is taken from the URI text, so a file without one gives an empty
            // extension and a null MIME type.
            var extension = global::Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());

            string mimeType =
                global::Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

            intent.SetDataAndType(uri, mimeType);
            return intent;
        }

        private static global::Android.Net.Uri CreateFileUri(string cachePath)
        {
            var saveLocation = new JavaIO.File(cachePath);
            // A content URI from the app's file provider: the viewer reads the private copy through
            // the intent's read grant.
            return global::Android.Support.V4.Content.FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", saveLocation);
        }

        private static string CopyToCacheFolder(OpenDocumentMessage message)
        {
            var jIOFile = new JavaIO.File(message.Path);

            // Example: a message path ending in "report.pdf" becomes the app's cache folder plus
            // "/report.pdf".
            var cachePath = Application.Context.CacheDir.Path + "/" + jIOFile.Name;

            // The whole file is read into memory before writing, so very large attachments cost
            // their full size in memory.
            var bytes = File.ReadAllBytes(message.Path);
            File.WriteAllBytes(cachePath, bytes);

            return cachePath;
        }

        public override void UnSubscriber()
        {
            // Each token is disposed and cleared so calling this twice, or before subscribing, is
            // harmless.
            if (_tokenOpenDocument != null)
            {
                _tokenOpenDocument.Dispose();
                _tokenOpenDocument = null;
            }

            if (_tokenOpenUrl != null)
            {
                _tokenOpenUrl.Dispose();
                _tokenOpenUrl = null;
            }

            base.UnSubscriber();
        }
    }
}
