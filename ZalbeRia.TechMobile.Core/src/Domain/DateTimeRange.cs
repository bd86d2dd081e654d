/*
 * Carries a date range as MM/dd/yyyy strings for JSON, with DateTime views that the serializer
 * skips.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace ZalbeRia.TechMobile.Core.Domain
{
    public class DateTimeRange
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        [JsonIgnore]
        public DateTime StartDateTime => DateTime.ParseExact(this.StartDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
        /// <summary>
        /// Adding a day makes the end an exclusive midnight bound that covers all of EndDate.
        /// </summary>
        [JsonIgnore]
        public DateTime EndDateTime => DateTime.ParseExact(this.EndDate, "MM/dd/yyyy", CultureInfo.InvariantCulture)
            .AddDays(1.0);
    }
}
