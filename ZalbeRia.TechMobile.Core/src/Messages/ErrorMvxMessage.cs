/*
 * Messenger message carrying an error title and body; the sender given to the base class is a new
 * plain object.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class ErrorMvxMessage : MvxMessage
    {
        public ErrorMvxMessage(string title, string body) : base(new object())
        {
            Title = title;
            Body = body;
        }

        public string Title { get; set; }
        public string Body { get; set; }
    }
}
