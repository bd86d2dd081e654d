/*
 * Messenger message carrying an informational title and body, with a new plain object as its
 * sender.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class InfoMessage : MvxMessage
    {
        public string Title { get; set; }
        public string Body { get; set; }

        public InfoMessage(string title, string body) : base(new object())
        {
            Title = title;
            Body = body;
        }
    }
}
