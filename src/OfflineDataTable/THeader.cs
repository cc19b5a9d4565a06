/*
 * Maps the local THeader table for LINQ to SQL, with one row of field labels per event; HeaderDAO
 * copies its properties to and from RegistrationHeader by name.
 */
using System.Data.Linq.Mapping;

namespace OfflineDataTable
{
    /// <summary>
    /// 申し込みフォームの項目名テーブル (Id 以外のプロパティ名は RegistrationHeader と同じ)
    /// </summary>
    [Table(Name = "THeader")]
    class THeader
    {
        /// <summary>イベントID</summary>
        [Column(Name = "id", IsPrimaryKey = true)]
        public string Id { get; set; }

        /// <summary>
        /// Holds the label of the eventId field, not an event id; the id itself is in Id.
        /// </summary>
        [Column(Name = "event_id")]
        public string EventId { get; set; }

        [Column(Name = "regist_no")]
        public string RegistNumber { get; set; }

        [Column(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Stored as text because it holds a label, not a date.
        /// </summary>
        [Column(Name = "create_date")]
        public string CreateDate { get; set; }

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
