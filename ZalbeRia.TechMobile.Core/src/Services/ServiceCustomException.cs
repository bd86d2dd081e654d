using System;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    /// A service error whose message is meant to be shown to the user.
    /// </summary>
    public class ServiceCustomException : Exception
    {
        public ServiceCustomException(string message) : base(message)
        {
        }
    }
}
