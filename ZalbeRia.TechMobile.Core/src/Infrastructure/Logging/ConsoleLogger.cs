/*
 * ILogger that writes to MvvmCross trace output: Debug and Info at Diagnostic level, Warning at
 * Warning level, and both Error overloads and Exception at Error level. No method writes the tag,
 * and the Error overload that takes an exception writes only the message.
 */
using MvvmCross.Platform.Platform;
using System;

namespace ZalbeRia.TechMobile.Core.Infrastructure.Logging
{
    public class ConsoleLogger : ILogger
    {
        public void Debug(string message, string tag)
        {
            MvxTrace.Trace(MvxTraceLevel.Diagnostic, message);
        }

        public void Info(string message, string tag)
        {
            MvxTrace.Trace(MvxTraceLevel.Diagnostic, message);
        }

        public void Warning(string message, string tag)
        {
            MvxTrace.Trace(MvxTraceLevel.Warning, message);
        }

        public void Error(string message, string tag)
        {
            MvxTrace.Trace(MvxTraceLevel.Error, message);
        }

        public void Error(string message, string tag, Exception e)
        {
            MvxTrace.Trace(MvxTraceLevel.Error, message);
        }

        public void Exception(System.Exception exception)
        {
            // Writes the message and stack trace of the outer exception only; inner exceptions are
            // not included.
            MvxTrace.Trace(MvxTraceLevel.Error, $"Exception: {exception.Message}; Stack Trace: {exception.StackTrace}");
        }
    }
}
