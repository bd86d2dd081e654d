/*
 * Messenger message carrying a URL string to open, with a new plain object as its sender.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class OpenUrlMessage : MvxMessage
    {
        public OpenUrlMessage(string url) : base(new object())
        {
            Url = url;
        }

        public string Url { get; set; }
    }
}
