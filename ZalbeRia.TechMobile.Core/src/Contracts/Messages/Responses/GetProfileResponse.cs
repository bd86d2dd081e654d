/*
 * The tech's profile as the server returns it. It has TechnicianProfileDto's fields except the
 * tech id and the skills list.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    public class GetProfileResponse
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string HomePhone { get; set; }
        public string OtherPhone { get; set; }
        /// <summary>
        /// The range is an int and the rate a double, matching the profile DTO.
        /// </summary>
        public int ServiceRange { get; set; }
        public double Rate { get; set; }
    }
}
