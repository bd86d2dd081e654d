namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    /// <summary>
    /// A form field's label and its entered value.
    /// </summary>
    public class KeyVal
    {
        public KeyVal(string label, string value)
        {
            Key = label;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
