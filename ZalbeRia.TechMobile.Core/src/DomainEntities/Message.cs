/*
 * Persists a message with sender, subject, time, status, body, type and id. It also exposes two
 * computed values marked Ignore, which are not stored. HtmlFormattedText renders the message for
 * display, and KeyHashCode gives a content key for comparing versions.
 */
using SQLite.Net.Attributes;
using System;
using ZalbeRia.TechMobile.Core.Extensions;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// Stored message; KeyHashCode identifies content for change comparison.
    /// </summary>
    public class Message : AuditableEntity
    {
        public string From { get; set; }

        public string Subject { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Status { get; set; }

        public string MessageBody { get; set; }

        public string MessageType { get; set; }

        public string MessageId { get; set; }

        /// <summary>
        /// Labels come from nameof, so renaming a property changes its shown label. TimeStamp is
        /// formatted with its default ToString.
        /// </summary>
        [Ignore]
        public string HtmlFormattedText => string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(From), From) +
                                           string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(Subject), Subject) +
                                           string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(TimeStamp), TimeStamp) +
                                           string.Format("<b>{0}: </b><span>{1}</span><br>", nameof(Status), Status) +
                                           string.Format("<span>{0}</span>", MessageBody);

        /// <summary>
        /// TimeStamp is left out of the key, so a change of time alone keeps the same hash.
        /// </summary>
        [Ignore]
        public virtual int KeyHashCode
        {
            get
            {
                // Joined with "_", so different field splits giving the same joined text hash
                // equal.
                var keyFields = new[] { MessageId, MessageType, Status, MessageBody, Subject, From };
                // Null fields join as empty text.
                return string.Join("_", keyFields).Get32HashCode();
            }
        }
    }
}
