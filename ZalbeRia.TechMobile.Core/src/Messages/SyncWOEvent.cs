/*
 * Messenger message reporting sync progress as SyncedCount out of TotaSyncCount; both are fixed at
 * construction.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
    public class SyncWOEvent : MvxMessage
    {
        public int SyncedCount { get; }
        public int TotaSyncCount { get; }
        public SyncWOEvent(int syncedCount, int totaSyncCount) : base(new object())
        {
            SyncedCount = syncedCount;
            TotaSyncCount = totaSyncCount;
        }
    }
}
