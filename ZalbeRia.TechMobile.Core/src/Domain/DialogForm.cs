/*
 * Describes an input dialog as a list of inputs, each holding a preset value and a hint text.
 */
using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.Domain
{
    public class DialogForm
    {
        public List<InpupDialogForm> Inputs { get; set; }
    }

    public class InpupDialogForm
    {
        public string Value { get; set; }
        public string Hint { get; set; }
    }
}
