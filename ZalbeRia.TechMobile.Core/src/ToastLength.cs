namespace ZalbeRia.TechMobile.Core
{
    /// <summary>
    /// Toast durations in seconds, as IUserInteraction.ShowToast takes them.
    /// </summary>
    public static class ToastLength
    {
        public const int Long = 6;
    }
}
