/*
 * Messenger message naming a type that closed; that Type object is also the message sender.
 */
using MvvmCross.Plugins.Messenger;
using System;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class OnCloseMessage : MvxMessage
    {
        public OnCloseMessage(Type sender) : base(sender)
        {
            Type = sender;
        }

        public Type Type { get; }
    }
}
