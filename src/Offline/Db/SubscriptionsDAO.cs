/*
 * Stores program-level subscription states for one event as flat TProgramRegistration rows and
 * rebuilds them into nested Subscription objects. The event is fixed at construction. Saving
 * expands each subscription's sub-events into one row per program. Reading groups rows back by
 * registration number and then by sub-event ID. Both methods work on the caller's connection.
 */
using ConferenceER_Reception.Model;
using OfflineDataTable;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;

namespace ConferenceER_Reception.Offline.Db
{
    class SubscriptionsDAO
    {
        /// <summary>
        /// Every row this object writes or reads is scoped to this event ID.
        /// </summary>
        private string eventId;
        public SubscriptionsDAO(string eventId)
        {
            this.eventId = eventId;
        }

        /// <summary>
        /// 新規申し込みデータを保存する。
        /// </summary>
        /// <param name="aConnection">ローカルDB</param>
        /// <param name="subscriptions">新規申し込みデータ</param>
        public void saveInfo(SQLiteConnection aConnection, Subscription[] subscriptions)
        {
            if (subscriptions == null || subscriptions.Length < 1) return;
            using (DataContext context = new DataContext(aConnection))
            {
                Table<TProgramRegistration> table = context.GetTable<TProgramRegistration>();
                foreach (Subscription subscription in subscriptions)
                {
                    // Only subscriptions flagged as having sub-events, with a non-empty sub-event
                    // array, produce rows. Others are skipped without error.
                    if (subscription.HasSubevent)
                    {
                        SubEventCondition[] subevents = subscription.SubEvents;
                        if (subevents == null || subevents.Count() == 0) continue;
                        string registNumber = subscription.RegistNumber;
                        foreach (SubEventCondition subevent in subevents)
                        {
                            insertTableData(table, registNumber, subevent);
                        }
                    }
                }
                // The queued rows from every subscription are written in this single submit.
                context.SubmitChanges();
            }
        }

        /// <summary>
        /// 申し込みデータを取得する。
        /// </summary>
        /// <returns>[キー：受付番号、値：申し込みデータ]の辞書型データ</returns>
        public Dictionary<string, Subscription> getSubscriptions(SQLiteConnection aConnection)
        {
            using (DataContext context = new DataContext(aConnection))
            {
                Table<TProgramRegistration> table = context.GetTable<TProgramRegistration>();
                if (table.Count() >= 1)
                {
                    // Ordering by registration number keeps each registrant's rows together. The
                    // grouping below goes through the dictionary and does not rely on this order.
                    var queryResult = table
                                    .Where(row => row.EventId == eventId)
                                    .OrderBy(row => row.RegistNo);

                    if (queryResult != null && queryResult.Count<TProgramRegistration>() > 0)
                    {
                        Dictionary<string, Subscription> subscriptions = new Dictionary<string, Subscription>();
                        // Flat rows are folded into a tree. For example, rows (R1, sub-event 1,
                        // program 1), (R1, 1, 2) and (R1, 2, 3) give one Subscription R1. It holds
                        // sub-event 1 with programs 1 and 2, and sub-event 2 with program 3.
                        foreach (TProgramRegistration row in queryResult)
                        {
                            string registNumber = row.RegistNo;
                            int subeventId = row.SubeventId;
                            int programId = row.ProgramId;
                            int status = row.Status;
                            DateTime? lastUpdate = row.UpdateDate;

                            var program = new ProgramCondition() { Id = programId, Status = status };
                            if (lastUpdate != null)
                            {
                                program.setLastUpdate((DateTime)lastUpdate);
                            }

                            Subscription subscription = null;
                            // The first row for a registration number creates the subscription
                            // with a one-element sub-event array. Later rows either add a new
                            // sub-event or append a program to the existing sub-event with that
                            // ID.
                            if (!subscriptions.ContainsKey(registNumber))
                            {
                                // Only RegistNumber and SubEvents are filled here; the
                                // subscription's own status and update time are not set.
                                subscription = new Subscription();
                                subscription.RegistNumber = registNumber;
                                var subevent = new SubEventCondition { Id = subeventId, Programs = new ProgramCondition[] { program } };
                                subscription.SubEvents = new SubEventCondition[] { subevent };
                                subscriptions.Add(registNumber, subscription);
                            }
                            else
                            {
                                subscription = subscriptions[registNumber];
                                var subevent = subscription.getSubEventCondition(subeventId);
                                if (subevent == null)
                                {
                                    var newSubevent = new SubEventCondition { Id = subeventId, Programs = new ProgramCondition[] { program } };
                                    subscription.AddSubEventCondition(newSubevent);
                                }
                                else
                                {
                                    subevent.AddProgramCondition(program);
                                }
                            }
                        }
                            // The returned dictionary is keyed by registration number. Null means
                            // the table is empty or has no rows for this event.
                            return subscriptions;
                    }
                }
            }
            return null;
        }

        private void insertTableData(Table<TProgramRegistration> aProgramTable, string registNumber, SubEventCondition aSubEventCondition)
        {
            // Each key/value pair from the condition becomes one row, with its key as ProgramId
            // and its value as Status.
            foreach (var program in aSubEventCondition.getProgramConditions())
            {
                var record = new TProgramRegistration();
                record.EventId = eventId;
                record.RegistNo = registNumber;
                record.SubeventId = aSubEventCondition.Id;
                // CreateDate is taken per row, so rows queued in one save can differ slightly in
                // time.
                record.CreateDate = DateTime.Now;
                record.UpdateDate = null;  // 申し込み時点では更新情報は無いため、nullをセットする。
                record.ProgramId = program.Key;
                record.Status = program.Value;
                aProgramTable.InsertOnSubmit(record);
            }
        }
    }
}
