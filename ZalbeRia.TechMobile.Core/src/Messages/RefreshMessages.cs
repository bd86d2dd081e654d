/*
 * Messenger message carrying a single Refresh flag, with a new plain object as its sender.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class RefreshMessages : MvxMessage
    {
        public RefreshMessages(bool refresh) : base(new object())
        {
            Refresh = refresh;
        }

        public bool Refresh { get; set; }
    }
}
