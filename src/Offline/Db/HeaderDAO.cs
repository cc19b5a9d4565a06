/*
 * Caches one event's registration field labels in the local SQLite table THeader, keyed by event
 * id. Reading and saving both copy values by reflection between RegistrationHeader and the THeader
 * row, pairing properties by name, so the two classes must keep matching property names and types.
 * getHeader opens its own connection, while saveInfo uses a connection supplied by the caller.
 */
using ConferenceER_Reception.Model;
using OfflineDataTable;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;

namespace ConferenceER_Reception.Offline.Db
{
    /// <summary>
    /// イベントの申し込みフォーム項目名 (RegistrationHeader) を THeader テーブルに保存・取得する
    /// </summary>
    class HeaderDAO
    {
        /// <summary>
        /// Stored in THeader.Id, not in THeader.EventId, which holds the label for the eventId
        /// field.
        /// </summary>
        private string eventId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="eventId">イベントID</param>
        public HeaderDAO(string eventId)
        {
            this.eventId = eventId;
        }

        /// <summary>
        /// ローカルDBから項目名を取得する。
        /// </summary>
        /// <returns>項目名 (無い場合は null)</returns>
        public RegistrationHeader getHeader()
        {
            using (SQLiteConnection conn = new DatabaseManager().getConnectionNotOpen())
            {
                using (DataContext context = new DataContext(conn))
                {
                    // Tracking is off because the row is only read and copied, never updated.
                    context.ObjectTrackingEnabled = false;
                    // ToList で取得する (SQLite には TOP 句が無いため)
                    THeader row = context.GetTable<THeader>().Where(r => r.Id == eventId).ToList().FirstOrDefault();
                    // Null tells the caller that nothing is cached for this event.
                    if (row == null) return null;

                    RegistrationHeader header = new RegistrationHeader();
                    foreach (PropertyInfo property in typeof(RegistrationHeader).GetProperties())
                    {
                        // Every RegistrationHeader property name must exist on THeader; otherwise
                        // GetProperty returns null and the copy throws.
                        property.SetValue(header, typeof(THeader).GetProperty(property.Name).GetValue(row));
                    }
                    return header;
                }
            }
        }

        /// <summary>
        /// 項目名を保存する。
        /// </summary>
        /// <param name="aConnection">ローカルDB</param>
        /// <param name="header">項目名</param>
        public void saveInfo(SQLiteConnection aConnection, RegistrationHeader header)
        {
            // The caller owns aConnection and is responsible for disposing it; only the
            // DataContext is disposed here.
            using (DataContext context = new DataContext(aConnection))
            {
                THeader row = new THeader();
                // The primary key is the event id; the copied EventId property only carries a
                // label.
                row.Id = eventId;
                foreach (PropertyInfo property in typeof(RegistrationHeader).GetProperties())
                {
                    typeof(THeader).GetProperty(property.Name).SetValue(row, property.GetValue(header));
                }
                // Only inserts a row; an existing row with the same id is not updated.
                context.GetTable<THeader>().InsertOnSubmit(row);
                context.SubmitChanges();
            }
        }
    }
}
