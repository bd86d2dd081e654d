/*
 * SQLite "CheckOutData" row holding a check-out as two JSON strings, a response and a form, plus a
 * phone number, a phone message and a status text.
 */
using SQLite.Net.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    [Table("CheckOutData")]
    public class CheckOutData : BaseEntity
    {
        public string GetCheckOutFormResponseJsonSerialized { get; set; }
        public string FormJsonSerialized { get; set; }

        public string PhoneNumber { get; set; }

        public string PhoneMessage { get; set; }

        public string Status { get; set; }
    }
}
