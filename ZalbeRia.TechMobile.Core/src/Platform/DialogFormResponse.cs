/*
 * Result of a dialog form: whether Ok was chosen, plus the entered values as key-value pairs.
 */
using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.Platform
{
    public class DialogFormResponse
    {
        public bool Ok { get; set; }
        public List<KeyValuePair<string, string>> Values { get; set; }
    }
}
