/*
 * Local SQLite row for the tech, stored in the User table. It holds login data, a session Token,
 * the last sync time in UTC, contact and address fields, service area and rate, and a one-to-many
 * list of Skill rows. The Skills list is filled only by the repository's WithChildren calls,
 * because the plain reads leave relationships unloaded.
 */
using System;
using System.Collections.Generic;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// The tech: the stored row with a Token is the signed-in one.
    /// </summary>
    [Table("User")]
    public class User : BaseEntity
    {
        public string Login { get; set; }
        public string PassHash { get; set; }
        public string Email { get; set; }
        public string Token { get; set; }
        public DateTime LastSyncDateUtc { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string StreetAdress { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string PhoneNumber { get; set; }
        public string AlternatePhoneNumber { get; set; }
        public int ServiceAreaMiles { get; set; }
        public double ServiceRate { get; set; }

        [OneToMany]
        public List<Skill> Skills { get; set; }
    }
}
