/*
 * Edits one deliverable. Init loads it by id through IDeliverableService. The picture methods let
 * the platform take or pick a photo, which is stored on the deliverable as Base64. Submit saves
 * and then sends the deliverable before closing the screen. The service is resolved from the
 * container on each use rather than injected. Errors from loading or submitting are published as
 * an ErrorMvxMessage built from a localized template.
 */
using System;
using System.IO;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.PictureChooser;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Base;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    /// <summary>
    /// The photo and comment of a deliverable without a check-out form.
    /// </summary>
    public class DeliverablesViewModel : BaseViewModel
    {
        /// <summary>
        /// The picture chooser gets at most 1024 pixels per dimension and 80 percent quality.
        /// </summary>
        private const int MaxPixelDimension = 1024;
        private const int PercentQuality = 80;

        private Deliverable _deliverable;
        private IMvxCommand _submitCommand;

        private IDeliverableService DeliverableService => Mvx.Resolve<IDeliverableService>();

        public DeliverablesViewModel()
        {
            ScreenTitle = "Deliverable";
        }

        public Deliverable Deliverable
        {
            get { return _deliverable; }
            set { SetProperty(ref _deliverable, value); }
        }

        public IMvxCommand SubmitCommand => _submitCommand ?? (_submitCommand = new MvxCommand(Submit));

        /// <summary>
        /// MvvmCross calls this with the drId navigation parameter. Because it is async void,
        /// failures are caught and published rather than thrown.
        /// </summary>
        public async void Init(int drId)
        {
            IsBusy = true;
            try
            {
                Deliverable = await DeliverableService.GetDeliverablesById(drId);
                // This throws if the service returned null, and the catch publishes that error.
                ScreenTitle = Deliverable.Name;
            }
            catch (Exception exception)
            {
                PublishError(exception);
            }
            // Cleared after both success and failure.
            IsBusy = false;
        }

        public void DoTakePicture()
        {
            // The empty action is the cancel callback, so cancelling leaves the deliverable
            // unchanged.
            Mvx.Resolve<IMvxPictureChooserTask>().TakePicture(MaxPixelDimension, PercentQuality, PictureAvailable, () => { });
        }

        public void DoChoosePicture()
        {
            Mvx.Resolve<IMvxPictureChooserTask>().ChoosePictureFromLibrary(MaxPixelDimension, PercentQuality, PictureAvailable, () => { });
        }

        /// <summary>
        /// The stream is valid only during this call, so it is read here.
        /// </summary>
        private void PictureAvailable(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                // Replaces any earlier photo, and it needs Deliverable to be loaded first.
                Deliverable.PhotoFormatBase64 = Convert.ToBase64String(memoryStream.ToArray());
            }
            // Deliverable is still the same object, so SetProperty would not notify; the change is
            // raised by hand instead.
            RaisePropertyChanged(() => Deliverable);
        }

        /// <summary>
        /// Saves the photo and comment, then sends them. If sending fails the deliverable stays
        /// saved and unsent, and the screen stays open.
        /// </summary>
        private async void Submit()
        {
            IsBusy = true;
            try
            {
                await DeliverableService.SaveDeliverable(Deliverable);
                await DeliverableService.SendDeliverable(Deliverable);
                IsBusy = false;
                Close(this);
            }
            catch (Exception exception)
            {
                IsBusy = false;
                PublishError(exception);
            }
        }

        private void PublishError(Exception exception)
        {
            // The exception message fills the localized template and is also passed again, raw, as
            // the second argument.
            Messenger.Publish(new ErrorMvxMessage(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, exception.Message), exception.Message));
        }
    }
}
