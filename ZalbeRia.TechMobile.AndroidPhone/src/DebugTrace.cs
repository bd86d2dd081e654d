/*
 * Routes MvvmCross trace calls to the debug output as tag:level:message. The delegate and format
 * overloads build the text first, then all of them go through the plain string overload.
 */
using System;
using System.Diagnostics;
using MvvmCross.Platform.Platform;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            // The delegate runs on every call, whatever the level.
            Trace(level, tag, message());
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            Debug.WriteLine(tag + ":" + level + ":" + message);
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            Trace(level, tag, string.Format(message, args));
        }
    }
}
