/*
 * Static front for the ILogger registered with MvvmCross; each method passes its arguments on
 * unchanged.
 */
using System;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.Infrastructure.Logging
{
    public static class Logger
    {
        private static readonly ILogger _logger;

        /// <summary>
        /// Runs on the first use of Logger, so an ILogger must already be registered. If it is not,
        /// resolution fails and the type initializer throws.
        /// </summary>
        static Logger()
        {
            _logger = Mvx.Resolve<ILogger>();
        }

        public static void Debug(string message, string tag)
        {
            _logger.Debug(message, tag);
        }

        public static void Info(string message, string tag)
        {
            _logger.Info(message, tag);
        }

        public static void Warning(string message, string tag)
        {
            _logger.Warning(message, tag);
        }

        public static void Error(string message, string tag)
        {
            _logger.Error(message, tag);
        }

        public static void Error(string message, string tag, Exception e)
        {
            _logger.Error(message, tag, e);
        }

        public static void Exception(Exception exception)
        {
            _logger.Exception(exception);
        }
    }
}
