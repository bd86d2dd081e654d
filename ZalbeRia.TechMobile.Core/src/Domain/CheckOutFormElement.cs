/*
 * Describes one check-out form field: its label, type, defaults, flags, entered value and choice
 * options. The label is HTML-decoded each time it is read, the option list loses a "Select" entry
 * when assigned, and the type string is turned into an enum value unless the field is info-only.
 */
using System.Collections.Generic;
using System.Net;

namespace ZalbeRia.TechMobile.Core.Domain
{
    public class CheckOutFormElement
    {
        private List<string> _options;
        private string _label;

        public string Label
        {
            get
            {
                // The label is stored raw and decoded on each read, so "A &amp; B" reads as "A &
                // B".
                return WebUtility.HtmlDecode(_label);
            }
            set
            {
                _label = value;
            }
        }
        public string Type { get; set; }
        public string Default { get; set; }
        public bool DbDefault { get; set; }
        public bool Required { get; set; }

        public bool InfoOnly { get; set; }

        public bool UpdateField { get; set; }

        public string Value { get; set; } = string.Empty;

        public List<string> Options
        {
            get { return _options; }
            set
            {
                // Only the first "Select" entry is removed, and the change is made to the caller's
                // list itself; a null list throws here.
                value.Remove("Select");
                _options = value;
            }
        }

        /// <summary>
        /// Info-only fields map to Info whatever Type holds; otherwise Type is parsed ignoring
        /// case, so any casing of a member name works, and an unknown or null Type throws.
        /// </summary>
        public CheckOutFormElementType TypeAsEnum => this.InfoOnly ? CheckOutFormElementType.Info : (CheckOutFormElementType)System.Enum.Parse(typeof(CheckOutFormElementType), this.Type, true);
    }
}
