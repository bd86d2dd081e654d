/*
 * Holds a check-out form as a title and an ordered list of field elements.
 */
using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.Domain
{
    public class CheckOutForm
    {
        public string Title { get; set; }
        public List<CheckOutFormElement> Fields { get; set; }
    }
}
