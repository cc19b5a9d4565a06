/*
 * Maps the local TProgram table for LINQ to SQL, with one row per program identified by the pair
 * of sub-event id and program id.
 */
using System;
using System.Data.Linq.Mapping;

namespace OfflineDataTable
{
    /// <summary>
    /// サブイベントのプログラムテーブル
    /// </summary>
    [Table(Name = "TProgram")]
    class TProgram
    {
        /// <summary>
        /// The two key columns together form the key, so the same program id can appear under
        /// different sub-events.
        /// </summary>
        [Column(Name = "subevent_id", IsPrimaryKey = true)]
        public int SubEventId { get; set; }

        [Column(Name = "program_id", IsPrimaryKey = true)]
        public int ProgramId { get; set; }

        [Column(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable like SubEventProgram's times, which are null when the API text does not parse.
        /// </summary>
        [Column(Name = "start_time")]
        public DateTime? StartTime { get; set; }

        [Column(Name = "end_time")]
        public DateTime? EndTime { get; set; }

        [Column(Name = "create_date")]
        public DateTime CreateDate { get; set; }
    }
}
