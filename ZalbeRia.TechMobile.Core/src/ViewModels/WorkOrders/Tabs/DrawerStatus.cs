/*
 * A text label paired with an on/off flag.
 */
using System;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
    public class DrawerStatus
    {
        public String Text { get; set; }
        public bool On { get; set; }
    }

}
