/*
 * Maps the TSubevent table, one row per subevent of an event, keyed jointly on id and subevent_id.
 */
using System;
using System.Data.Linq.Mapping;

namespace OfflineDataTable
{
    /// <summary>
    /// サブイベントテーブル
    /// </summary>
    [Table(Name = "TSubevent")]
    class TSubevent
    {
        /// <summary>イベントID</summary>
        [Column(Name = "id", IsPrimaryKey = true)]
        public string Id { get; set; }

        [Column(Name = "subevent_id", IsPrimaryKey = true)]
        public int SubEventId { get; set; }

        [Column(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a subevent can be stored without a date; LinqUtils still types it as
        /// DATETIME.
        /// </summary>
        [Column(Name = "subevent_date")]
        public DateTime? SubEventDate { get; set; }

        [Column(Name = "create_date")]
        public DateTime CreateDate { get; set; }
    }
}
