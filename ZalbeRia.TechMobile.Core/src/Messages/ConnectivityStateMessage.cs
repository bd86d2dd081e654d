/*
 * Messenger message that reports whether the app is online; its sender is a new plain object.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class ConnectivityStateMessage : MvxMessage
    {
        public bool IsOnline { get; }

        public ConnectivityStateMessage(bool isOnline) : base(new object())
        {
            IsOnline = isOnline;
        }
    }
}
