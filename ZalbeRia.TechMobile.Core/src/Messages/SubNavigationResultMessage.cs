/*
 * Generic messenger message returning a result of any type. It is tagged with a MessageId, empty
 * by default, which a receiver can compare to pick out its own result.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class SubNavigationResultMessage<TResult> : MvxMessage
    {
        public TResult Result { get; private set; }

        public string MessageId { get; set; }

        public SubNavigationResultMessage(TResult result, string messageId = "") : base(new object())
        {
            Result = result;
            MessageId = messageId;
        }
    }
}
