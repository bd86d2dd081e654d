namespace ZalbeRia.TechMobile.Core.Platform
{
    /// <summary>
    /// Toast kinds, given to IUserInteraction.ShowToast in place of its duration in seconds.
    /// </summary>
    public static class ToastType
    {
        public const int Warning = 6;
    }
}
