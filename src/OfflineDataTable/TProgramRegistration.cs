/*
 * Maps the TProgramRegistration table for LINQ to SQL, and LinqUtils.CreateTable reads these
 * attributes to build the SQLite schema. The four key columns form one composite primary key, so a
 * row is unique per event, registration number, subevent and program.
 */
using System;
using System.Data.Linq.Mapping;

namespace OfflineDataTable
{
    /// <summary>
    /// プログラムの申し込み状態テーブル
    /// </summary>
    [Table(Name = "TProgramRegistration")]
    class TProgramRegistration
    {
        [Column(Name = "event_id", IsPrimaryKey = true)]
        public string EventId { get; set; }

        [Column(Name = "regist_no", IsPrimaryKey = true)]
        public string RegistNo { get; set; }

        [Column(Name = "subevent_id", IsPrimaryKey = true)]
        public int SubeventId { get; set; }

        [Column(Name = "program_id", IsPrimaryKey = true)]
        public int ProgramId { get; set; }

        [Column(Name = "status")]
        public int Status { get; set; }

        [Column(Name = "create_date")]
        public DateTime CreateDate { get; set; }

        [Column(Name = "update_date")]
        public DateTime? UpdateDate { get; set; }
    }
}
