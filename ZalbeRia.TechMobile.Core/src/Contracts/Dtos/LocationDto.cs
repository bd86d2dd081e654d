/*
 * A service location as the server describes it: location and customer ids, a name, an address
 * split across several string fields, a telephone, and coordinates.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class LocationDto
    {
        public string LocationID { get; set; }
        public string CustomerID { get; set; }
        public string LocationName { get; set; }
        public string LocationAddress1 { get; set; }
        public string LocationAddress2 { get; set; }
        public string LocationCity { get; set; }
        public string LocationState { get; set; }
        public string LocationPostalCode { get; set; }
        public string LocationCountry { get; set; }
        /// <summary>
        /// The coordinates are plain doubles, so they read as 0 until they are set.
        /// </summary>
        public double LocationLatitude { get; set; }
        public double LocationLongitude { get; set; }
        public string LocationTelephone { get; set; }
    }
}
