using ZalbeRia.TechMobile.Core.Platform;

namespace ZalbeRia.TechMobile.AndroidPhone.Platform
{
    public class AndroidDevice : IDevice
    {
        #region IDevice implementation

        /// <summary>
        /// The Android id from the secure settings (one per device, signing key and user) is used as
        /// the device identifier.
        /// </summary>
        public string GetUDID()
        {
            return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        #endregion
    }
}
