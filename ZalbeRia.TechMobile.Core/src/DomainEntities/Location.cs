/*
 * SQLite row for a customer location. It holds customer and server IDs, a name, an address split
 * into separate fields, latitude and longitude as doubles, and a telephone string. It inherits
 * only the local integer key and has no foreign-key link to other tables.
 */
using SQLite.Net.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    [Table("Location")]
    public class Location : BaseEntity
    {
        public string CustomerID { get; set; }
        public string ServerLocationID { get; set; }
        public string LocationName { get; set; }
        public string LocationAddress1 { get; set; }
        public string LocationAddress2 { get; set; }
        public string LocationCity { get; set; }
        public string LocationState { get; set; }
        public string LocationPostalCode { get; set; }
        public string LocationCountry { get; set; }
        public double LocationLongitude { get; set; }
        public double LocationLatitude { get; set; }
        public string LocationTelephone { get; set; }
    }
}
