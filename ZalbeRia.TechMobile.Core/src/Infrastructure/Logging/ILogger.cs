/*
 * Logging abstraction with one method per severity, each taking a tag.
 */
using System;

namespace ZalbeRia.TechMobile.Core.Infrastructure.Logging
{
    public interface ILogger
    {
        void Debug(string message, string tag);
        void Info(string message, string tag);
        void Warning(string message, string tag);

        void Error(string message, string tag);
        /// <summary>
        /// Overload that also carries the exception behind the error.
        /// </summary>
        void Error(string message, string tag, Exception e);
        void Exception(Exception exception);
    }
}
