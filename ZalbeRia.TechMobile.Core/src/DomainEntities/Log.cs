/*
 * SQLite "Logs" row for one recorded call: the method name, the request and response payload text,
 * the duration and the creation time, plus an HTML summary built from those values.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    [Table("Logs")]
    public class Log : BaseEntity
    {
        public string Method { get; set; }

        public string RequestPayload { get; set; }

        public string ResponsePayload { get; set; }

        public TimeSpan Duration { get; set; }

        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Neither stored in SQLite nor serialized to JSON. It is rebuilt on each read as one
        /// bold-label line per field, ending in &lt;br&gt;, and the summary leaves out
        /// ResponsePayload.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string HtmlFormattedText => string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(Method), Method) +
                                           string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(CreatedAt), CreatedAt) +
                                           string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(Duration), Duration) +
                                           string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(RequestPayload), RequestPayload);
    }
}
