using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    /// <summary>
    /// A check-out form as sent back to the server, with the entered values in FormValues.
    /// </summary>
    public class CustomFormDto
    {
        public int CustomFormID { get; set; }
        public string ReferenceType { get; set; }
        public string ReferenceID { get; set; }
        public string Title { get; set; }
        public List<KeyVal> FormValues { get; set; } = new List<KeyVal>();
    }
}
