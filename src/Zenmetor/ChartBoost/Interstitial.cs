/*
 * Declares the package logger and not-cached exceptions. The interstitial variant carries its
 * location as the message.
 */
using System;
using UnityEngine;

namespace Zenmetor.ChartBoost
{
    public class Logger : LoggerSingleton<Logger> 
    {
        public Logger()
        {
            SetLoggerName("Package.ChartBoost");
        }
    }

    public class NotCachedException : Exception
    {
        public NotCachedException() { }
        public NotCachedException(string message) : base(message) { }
    }

    public class InterstitialNotCachedException : NotCachedException
    {
        public InterstitialNotCachedException(string location) : base(location) { }
    }

    public class MoreAppsNotCachedException : NotCachedException
    {
        /// <summary>
        /// Uses the parameterless base constructor, so the exception gets the default message.
        /// </summary>
        public MoreAppsNotCachedException() { }
    }
}
