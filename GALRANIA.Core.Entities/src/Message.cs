/*
 * Message entity with subject, body, sender, send time, validity window, priority flag and
 * recipients, plus a Realm-mapped creation timestamp. Each MessageRecipient is a plain class
 * pairing a recipient with a type string.
 */
using System;
using Realms;
using GALRANIA.Core.Entities.Interfaces;

namespace GALRANIA.Core.Entities
{
    [Preserve(AllMembers = true)]
    public class Message : RealmObject, IEntity
    {
        public string Subject;
        public string Text;
        public string SentFrom;
        public DateTime SentTime;
        public DateTime ValidFrom;
        public DateTime ValidTo;
        public bool HighPriority;
        public MessageRecipient[] Recipients;
        [Preserve]
        [MapTo("CreatedDate")]
        public DateTimeOffset CreatedDate { get; set; }
    }

    public class MessageRecipient
    {
        public string RecipientType { get; set; }

        public string Recipient { get; set; }
    }
}
