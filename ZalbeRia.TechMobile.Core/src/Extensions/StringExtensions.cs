namespace ZalbeRia.TechMobile.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// A 32-bit FNV-1a hash of the text, the same in every run.
        /// </summary>
        public static int Get32HashCode(this string text)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in text)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }
    }
}
