/*
 * Maps the local TEventInfo table for LINQ to SQL, with one row per event id and columns that
 * mirror EventInfo plus a creation time.
 */
using System;
using System.Data.Linq.Mapping;

namespace OfflineDataTable
{
    /// <summary>
    /// イベント情報テーブル
    /// </summary>
    [Table(Name = "TEventInfo")]
    class TEventInfo
    {
        [Column(Name = "eventId", IsPrimaryKey = true)]
        public string EventId { get; set; }

        [Column(Name = "eventName")]
        public string EventName { get; set; }

        /// <summary>
        /// Nullable, matching EventInfo, where an API date that does not parse becomes null.
        /// </summary>
        [Column(Name = "startDate")]
        public DateTime? StartDate { get; set; }

        [Column(Name = "endDate")]
        public DateTime? EndDate { get; set; }

        [Column(Name = "maxMembers")]
        public string MaxMembers { get; set; }

        /// <summary>
        /// Named RegisteredPerson here while EventInfo calls it Registered, so copying by property
        /// name would not pair these two.
        /// </summary>
        [Column(Name = "registeredPerson")]
        public string RegisteredPerson { get; set; }

        [Column(Name = "available")]
        public string Available { get; set; }

        [Column(Name = "userId")]
        public string UserId { get; set; }

        [Column(Name = "openStatusCode")]
        public string OpenStatusCode { get; set; }

        [Column(Name = "openStatusMessage")]
        public string OpenStatusMessage { get; set; }

        /// <summary>
        /// Not nullable, unlike the event dates, so every row needs a creation time.
        /// </summary>
        [Column(Name = "createDate")]
        public DateTime CreateDate { get; set; }
    }
}
