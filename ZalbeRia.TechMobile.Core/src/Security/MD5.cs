using System;
using System.Text;

namespace ZalbeRia.TechMobile.Core.Security
{
    public static class MD5
    {
        /// <summary>
        /// The MD5 of the UTF-8 text as lower-case hex.
        /// </summary>
        public static string GetHashString(string text)
        {
            return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text ?? "")));
        }
    }
}
