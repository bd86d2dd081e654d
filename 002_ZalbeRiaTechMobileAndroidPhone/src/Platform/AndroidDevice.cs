using ZalbeRia.TechMobile.Core.Platform;

namespace ZalbeRia.TechMobile.AndroidPhone.Platform
{
    public class AndroidDevice : IDevice
    {
        #region IDevice implementation

        /// <summary>
        /// The hardware serial number reported by the OS is used as the device identifier.
        /// </summary>
        public string GetUDID()
        {
            return Android.OS.Build.Serial;
        }

        #endregion
    }
}
