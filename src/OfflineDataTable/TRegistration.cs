/*
 * Maps the TRegistration table of one registrant's details. LinqUtils builds the SQLite table from
 * the column attributes, keyed jointly on id and regist_no.
 */
using System;
using System.Data.Linq.Mapping;

namespace OfflineDataTable
{
    /// <summary>
    /// 申し込みデータテーブル (プロパティ名は RegistrationFormDefinition と同じ)
    /// </summary>
    [Table(Name = "TRegistration")]
    class TRegistration
    {
        /// <summary>イベントID</summary>
        [Column(Name = "id", IsPrimaryKey = true)]
        public string EventId { get; set; }

        /// <summary>
        /// The column name, not the property name, becomes the SQLite column, so RegistNumber is
        /// stored as regist_no.
        /// </summary>
        [Column(Name = "regist_no", IsPrimaryKey = true)]
        public string RegistNumber { get; set; }

        [Column(Name = "status")]
        public int Status { get; set; }

        [Column(Name = "create_date")]
        public DateTime? CreateDate { get; set; }

        [Column(Name = "update_date")]
        public DateTime? UpdateDate { get; set; }

        [Column(Name = "name")]
        public string Name { get; set; }

        [Column(Name = "kana")]
        public string Kana { get; set; }

        [Column(Name = "company")]
        public string Company { get; set; }

        [Column(Name = "email")]
        public string Email { get; set; }
    }
}
