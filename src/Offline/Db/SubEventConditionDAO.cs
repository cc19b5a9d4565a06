/*
 * Reads and updates per-program registration states in the local TProgramRegistration table, where
 * each row is keyed by event, registration number, sub-event and program. A read wraps one row
 * into a SubEventCondition holding a single ProgramCondition. An update writes every program of a
 * condition back under one transaction on the caller's connection.
 */
using ConferenceER_Reception.Model;
using OfflineDataTable;
using System;
using System.Data;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;

namespace ConferenceER_Reception.Offline.Db
{
    class SubEventConditionDAO
    {
        public SubEventCondition getSubEventConditionForUpdate(SQLiteConnection aConnection, string eventId, String registNumber, int subeventId, int programId)
        {
            using (DataContext context = new DataContext(aConnection))
            {
                Table<TProgramRegistration> table = context.GetTable<TProgramRegistration>();

                // Null is returned both for an empty table and when no row matches all four keys.
                if (table.Count() < 1)
                {
                    return null;
                }

                var data = table
                            .Where(row => row.EventId == eventId && row.RegistNo == registNumber && row.SubeventId == subeventId && row.ProgramId == programId);

                if (data == null || data.Count() < 1)
                {
                    return null;
                }

                // Only the first matching row is used.
                var enumerator = data.GetEnumerator();
                enumerator.MoveNext();
                TProgramRegistration record = enumerator.Current;

                var program = new ProgramCondition() { Id = record.ProgramId, Status = record.Status };
                // LastUpdate stays unset for rows whose UpdateDate is null.
                if (record.UpdateDate != null)
                {
                    program.setLastUpdate((DateTime)record.UpdateDate);
                }
                var subevent = new SubEventCondition { Id = record.SubeventId };
                subevent.AddProgramCondition(program);

                enumerator.Reset();
                enumerator.Dispose();
                return subevent;
            }
        }

        public void updateSubEventCondition(SQLiteConnection aConnection, string eventId, String registNumber, SubEventCondition condition)
        {
            int subeventId = condition.Id;
            // One timestamp is taken before the loop, so every program updated in this call gets
            // the same UpdateDate.
            DateTime currentDateTime = DateTime.Now;
            using (DataContext context = new DataContext(aConnection))
            {
                // The caller's connection must already be open for BeginTransaction. The context
                // then runs each SubmitChanges inside this transaction.
                context.Transaction = aConnection.BeginTransaction();
                try
                {
                    Table<TProgramRegistration> table = context.GetTable<TProgramRegistration>();
                    foreach (ProgramCondition program in condition.Programs)
                    {
                        int programId = program.Id;
                        int status = program.Status;
                        // Single throws unless exactly one row matches, which rolls back every
                        // program change made so far in this call.
                        TProgramRegistration target = table.Single(row => row.EventId == eventId && row.RegistNo == registNumber && row.SubeventId == subeventId && row.ProgramId == programId);
                        if (target != null)
                        {
                            target.Status = status;
                            target.UpdateDate = currentDateTime;
                            // Submitting per program commits nothing until the transaction commits
                            // after the loop, so the update is all or nothing.
                            context.SubmitChanges();
                        }
                    }
                    context.Transaction.Commit();
                }
                catch (Exception e)
                {
                    context.Transaction.Rollback();
                    throw e;
                }
            }
        }
    }
}
