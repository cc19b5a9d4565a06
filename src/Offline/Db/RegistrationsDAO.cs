/*
 * Stores and reads registration records in a local SQLite database through LINQ to SQL tables,
 * copying fields between RegistrationForm objects and TRegistration rows by reflection. The
 * registration header given at construction decides which fields move: its full key set when
 * inserting, and its display items when reading back. Methods that take a connection leave its
 * lifetime to the caller, while getRegistration and updateStatus get their own connection from a
 * DatabaseManager and close it themselves. Reads return null rather than an empty result when
 * nothing matches.
 */
using ConferenceER_Reception.Model;
using OfflineDataTable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ConferenceER_Reception.Offline.Db
{
    class RegistrationsDAO
    {
        /// <summary>
        /// Shared by every method. A property missing from this header is skipped by the reflective
        /// copies, and only the key fields, status and dates are handled by hand.
        /// </summary>
        private RegistrationHeader header;
        private DatabaseManager db;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="header">受付ヘッダー</param>
        public RegistrationsDAO(RegistrationHeader header)
        {
            this.header = header;
            db = new DatabaseManager();
        }

        /// <summary>
        /// 受付データを保存する。
        /// </summary>
        /// <param name="aConnection">ローカルDB</param>
        /// <param name="registrations">新規受付データ</param>
        public void saveInfo(SQLiteConnection aConnection, RegistrationForm[] registrations)
        {
            // Null or empty input returns before a context is created, so nothing is written.
            if (registrations == null || registrations.Length < 1) return;

            using (DataContext context = new DataContext(aConnection))
            {
                Table<TRegistration> table = context.GetTable<TRegistration>();
                foreach (RegistrationForm registration in registrations)
                {
                    insertTableData(table, registration);
                }
                // insertTableData only queues rows, and all of them are written in this one
                // SubmitChanges call.
                context.SubmitChanges();
            }
        }

        /// <summary>
        /// 受付データを取得する。
        /// </summary>
        /// <param name="aConnection">ローカルDB</param>
        /// <param name="eventId">イベントID</param>
        /// <returns>受付データ</returns>
        public List<RegistrationForm> getRegistrations(SQLiteConnection aConnection, string eventId)
        {
            using (DataContext context = new DataContext(aConnection))
            {
                Table<TRegistration> table = context.GetTable<TRegistration>();
                // Returns null both when the table is empty and when no row has this event ID, so
                // callers must check for null rather than an empty list.
                if (table.Count() >= 1)
                {
                    var queryResult = table.Where(row => row.EventId == eventId);
                    if (queryResult != null && queryResult.Count<TRegistration>() > 0)
                    {
                        List<string> headerList = header.getDisplayItems();

                        List<RegistrationForm> result = new List<RegistrationForm>();
                        foreach (TRegistration row in queryResult)
                        {
                            // Only display items are copied reflectively, so the event ID,
                            // registration number, status and update date are set by hand to have
                            // them in every form.
                            var form = createInstanceFromTRegistration(row, headerList);
                            form.EventId = row.EventId;
                            form.RegistNumber = row.RegistNumber;
                            form.Status = row.Status;
                            form.UpdateDate = row.UpdateDate;
                            result.Add(form);
                        }

                        return result;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 受付データを取得する。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="registNumber">受付番号</param>
        /// <returns>受付データ</returns>
        public RegistrationForm getRegistration(string eventId, string registNumber)
        {
            using (SQLiteConnection conn = db.getConnectionNotOpen())
            {
                using (DataContext context = new DataContext(conn))
                {
                    try
                    {
                        // Tracking is turned off because the row is only read, never submitted
                        // back.
                        context.ObjectTrackingEnabled = false;

                        Table<TRegistration> table = context.GetTable<TRegistration>();
                        if (table.Count() >= 1)
                        {
                            // Rows are matched on both event ID and registration number. When
                            // several match, only the first one enumerated becomes a form.
                            var queryResult = table.Where(row => row.EventId == eventId && row.RegistNumber == registNumber);
                            if (queryResult != null && queryResult.Count<TRegistration>() > 0)
                            {
                                var enumerator = queryResult.GetEnumerator();
                                enumerator.MoveNext();
                                TRegistration row = enumerator.Current;
                                List<string> headerList = header.getDisplayItems();
                                var form = createInstanceFromTRegistration(row, headerList);
                                form.EventId = row.EventId;
                                form.RegistNumber = row.RegistNumber;
                                form.Status = row.Status;
                                form.UpdateDate = row.UpdateDate;

                                enumerator.Reset();
                                enumerator.Dispose();
                                return form;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        // This close runs on every path, including the return of the form and the
                        // rethrow.
                        conn.Close();
                    }
                }
            }
            // Reached when the table is empty or no row matches the pair.
            return null;
        }

        /// <summary>
        /// 受付状態を更新します。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="registNumber">受付番号</param>
        /// <param name="status">ステータス</param>
        public void updateStatus(string eventId, string registNumber, int status)
        {
            using (SQLiteConnection conn = db.getConnectionNotOpen())
            {
                // The connection is opened explicitly because BeginTransaction needs an open
                // connection.
                conn.Open();
                using (DataContext context = new DataContext(conn))
                {
                    // Assigning the transaction to the context makes SubmitChanges run inside it,
                    // so the status change is committed or rolled back as one unit.
                    using (context.Transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            // Single requires exactly one row for the event and registration
                            // number and throws otherwise, which sends control to the rollback
                            // below.
                            TRegistration queryResult = context.GetTable<TRegistration>()
                                    .Single(r => r.EventId == eventId && r.RegistNumber == registNumber);

                            if (queryResult != null)
                            {
                                queryResult.Status = status;
                                // UpdateDate becomes the local time of this call. Records inserted
                                // by this class start with null here.
                                queryResult.UpdateDate = DateTime.Now;
                            }
                            else
                            {
                                throw new Exception("更新対象データが見つかりません");
                            }

                            ChangeSet changes = context.GetChangeSet();
                            // Refreshing with KeepChanges reloads the row's original values from
                            // the database while keeping the two edited fields. SubmitChanges then
                            // compares against current data and writes the new status and time.
                            context.Refresh(RefreshMode.KeepChanges, queryResult);
                            context.SubmitChanges();

                            context.Transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            // Any failure, including a missing row, undoes the transaction before
                            // the exception is passed on to the caller.
                            context.Transaction.Rollback();
                            throw e;
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 受付データを検索する。
        /// </summary>
        /// <param name="aConnection">ローカルDB</param>
        /// <param name="eventId">イベントID</param>
        /// <param name="condition">検索条件</param>
        /// <returns>受付データを保持するクラス</returns>
        public RegistrationFormCollection searchRegistration(SQLiteConnection aConnection, string eventId, SearchCondition condition)
        {
            using (DataContext context = new DataContext(aConnection))
            {
                Table<TRegistration> table = context.GetTable<TRegistration>();

                // The search item's key names a TRegistration property, and the search text is
                // looked for inside that property's value.
                DictionaryEntry item = condition.Item;
                string propertyName = (string)item.Key;
                string searchText = condition.Text;

                // The property is looked up by name for each row. A value that is null or not a
                // string counts as no match. Contains compares ordinally, so the match is
                // case-sensitive: "tan" does not match "Tanaka", while "ana" does. Rows of other
                // events are rejected even when the text matches.
                Func<TRegistration, bool> predicate = x =>
                {
                    string value = x.GetType().GetProperty(propertyName).GetValue(x, null) as string;
                    bool contained = value?.Contains(searchText) ?? false;
                    if (!(x.EventId == eventId && contained)) return false;

                    return true;
                };
                // Because the predicate is a delegate rather than an expression tree, Where binds
                // to the in-memory LINQ overload. Rows are therefore read from the table and
                // filtered in the application.
                var queryResult = table.Where(predicate).Select(row => row);

                // No match returns null instead of an empty collection.
                if (queryResult == null || queryResult.Count() < 1)
                {
                    return null;
                }

                List<string> headerList = header.getDisplayItems();

                List<RegistrationForm> formList = new List<RegistrationForm>();
                foreach (TRegistration row in queryResult)
                {
                    var form = createInstanceFromTRegistration(row, headerList);
                    form.EventId = row.EventId;
                    form.RegistNumber = row.RegistNumber;
                    form.Status = row.Status;
                    form.UpdateDate = row.UpdateDate;
                    formList.Add(form);
                }

                return new RegistrationFormCollection(formList.ToArray());
            }
        }

        /// <summary>
        /// 受付データを受付データテーブルへ挿入する。
        /// </summary>
        /// <param name="aRegistrationTable">受付データテーブル</param>
        /// <param name="registration">受付データ</param>
        private void insertTableData(Table<TRegistration> aRegistrationTable, RegistrationForm registration)
        {
            var record = new TRegistration();
            record.EventId = registration.EventId;
            record.RegistNumber = registration.RegistNumber;
            record.Status = registration.Status;

            // Every header key is a candidate column. The four names skipped here are set
            // separately, and a key is copied only when both TRegistration and
            // RegistrationFormDefinition declare a property of that name.
            foreach (string key in header.getHeader().Keys)
            {
                if (key.Equals("EventId") || key.Equals("RegistNumber")
                        || key.Equals("Status") || key.Equals("CreateDate")) continue;

                PropertyInfo recordInfo = typeof(TRegistration).GetProperty(key);
                if (recordInfo == null) continue;

                PropertyInfo registrationInfo = typeof(RegistrationFormDefinition).GetProperty(key);
                if (registrationInfo == null) continue;

                var value = registrationInfo.GetValue(registration);
                // A null form value is skipped, leaving the record's property at its default
                // instead of writing null.
                if (value == null) continue;

                recordInfo.SetValue(record, value);
            }

            // The creation date is parsed as text with a space between date and time, two-digit
            // fields and a 24-hour clock. Any other shape, such as one with a 'T' separator, falls
            // back to the current time. A null value leaves CreateDate at the record's default.
            var dateString = registration.CreateDate;
            if (dateString != null)
            {
                try
                {
                    var createDate = DateTime.ParseExact((string)dateString, "yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                    record.CreateDate = createDate;
                }
                catch (FormatException)
                {
                    record.CreateDate = DateTime.Now;
                }
            }
            // A fresh record starts with no update time; in this file, only updateStatus sets one.
            record.UpdateDate = null;

            // The record is only queued; the caller's SubmitChanges writes it.
            aRegistrationTable.InsertOnSubmit(record);
        }

        /// <summary>
        /// テーブルのレコードからインスタンスを生成する。
        /// </summary>
        /// <param name="registrationRecord">テーブルのレコード</param>
        /// <param name="displayItems">ヘッダー情報一覧</param>
        /// <returns>生成したインスタンス</returns>
        private RegistrationForm createInstanceFromTRegistration(TRegistration registrationRecord, List<string> displayItems)
        {
            RegistrationForm registration = new RegistrationForm();
            // Each display item is copied from the row property of the same name into the form, so
            // the value must be assignable to the form's property. Items the form definition lacks
            // are skipped.
            foreach (string itemName in displayItems)
            {
                PropertyInfo registrationInfo = typeof(RegistrationFormDefinition).GetProperty(itemName);
                if (registrationInfo == null) continue;

                var value = typeof(TRegistration).GetProperty(itemName).GetValue(registrationRecord);
                registrationInfo.SetValue(registration, value);
            }

            return registration;
        }
    }
}
