/*
 * Saves an event's sub-events with their programs into the local TSubevent and TProgram tables and
 * reads them back as one SubEventInfo. Reading looks up sub-events by event ID. It then fetches
 * each sub-event's programs by sub-event ID alone, through SubEventProgramDAO on the same
 * DataContext. Both directions use the caller's connection. Nothing is stored when the sub-event
 * flag is off, and null is returned when no rows exist.
 */
using ConferenceER_Reception.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Data.Linq;
using OfflineDataTable;

namespace ConferenceER_Reception.Offline.Db
{
    class SubEventInfoDAO
    {
        /// <summary>
        /// サブイベントの情報を保存する。
        /// </summary>
        /// <param name="aConnection">ローカルDB</param>
        /// <param name="subEventInfo">新規サブイベント情報</param>
        public void saveInfo(SQLiteConnection aConnection, SubEventInfo subEventInfo)
        {
            // Nothing is written unless the info says the event has sub-events.
            if (subEventInfo == null || !subEventInfo.SubEvent) return;
            using (DataContext context = new DataContext(aConnection))
            {
                insertTableData(context, subEventInfo);
            }
        }

        /// <summary>
        /// ローカルDBからサブイベント情報を取得する。
        /// </summary>
        /// <param name="aConnection">ローカルDB</param>
        /// <param name="eventId">イベントID</param>
        /// <returns>サブイベント情報</returns>
        public SubEventInfo getSubEventInfo(SQLiteConnection aConnection, string eventId)
        {
            using (DataContext context = new DataContext(aConnection))
            {
                try
                {
                    Table<TSubevent> table = context.GetTable<TSubevent>();
                    if (table.Count() >= 1)
                    {
                        // TSubevent rows store the owning event ID in their Id column, which is
                        // why the match is on Id and not SubEventId.
                        var queryResult = table.Where(row => row.Id == eventId);
                        if (queryResult != null && queryResult.Count<TSubevent>() > 0)
                        {
                            var result = new SubEventInfo();
                            result.EventId = eventId;
                            // The flag is set to true because rows were found, matching the check
                            // saveInfo makes before storing.
                            result.SubEvent = true;

                            List<SubEvents> subevents = new List<SubEvents>();
                            SubEventProgramDAO programDAO = new SubEventProgramDAO();

                            foreach (TSubevent tSubevent in queryResult)
                            {
                                SubEvents subevent = createInstanceFromTSubevent(tSubevent);
                                // Passing the open context lets the program query share it. A
                                // sub-event with no programs is still added, with ProgramsData
                                // left as SubEvents creates it.
                                List<SubEventProgram> programs = programDAO.getSubEventPrograms(context, subevent.SubEventId);
                                if (programs != null)
                                {
                                    subevent.ProgramsData = programs.ToArray();
                                }
                                subevents.Add(subevent);
                            }

                            result.SubeventsData = subevents.ToArray();
                            return result;
                        }
                    }
                }
                catch (Exception e)
                {
                }
                // Reached when the table is empty, when no row has this event ID, or when any
                // exception occurred in the block above.
                return null;
            }
        }

        private SubEvents createInstanceFromTSubevent(TSubevent tSubevent)
        {
            var subevent = new SubEvents();
            subevent.SubEventId = tSubevent.SubEventId;
            subevent.SubEventName = tSubevent.Name;
            // The date is copied only when the row has one, so a missing date keeps the SubEvents
            // default.
            if (tSubevent.SubEventDate.HasValue)
            {
                subevent.SubeventDate = tSubevent.SubEventDate;
            }

            return subevent;
        }

        private void insertTableData(DataContext aContext, SubEventInfo subEventInfo)
        {
            var subevents = subEventInfo.SubeventsData;
            // Info with a null or empty sub-event array adds no rows.
            if (subevents == null || subevents.Length < 1) return;

            // One timestamp marks every sub-event and program row created in this call.
            DateTime currentTime = DateTime.Now;
            Table<TSubevent> subeventTable = aContext.GetTable<TSubevent>();
            Table<TProgram> programTable = aContext.GetTable<TProgram>();

            foreach (SubEvents subevent in subevents)
            {
                var tSubevent = new TSubevent();
                tSubevent.Id = subEventInfo.EventId;
                tSubevent.SubEventId = subevent.SubEventId;
                tSubevent.Name = subevent.SubEventName;
                if (subevent.SubeventDate != null)
                    tSubevent.SubEventDate = (DateTime)subevent.SubeventDate;
                tSubevent.CreateDate = currentTime;

                // サブイベントを挿入する。
                subeventTable.InsertOnSubmit(tSubevent);
                var programs = subevent.ProgramsData;
                if (programs != null && programs.Length >= 1)
                {
                    foreach (SubEventProgram program in programs)
                    {
                        TProgram tProgram = new TProgram();
                        // Program rows carry only the sub-event ID, not the event ID, so reads
                        // find them by sub-event ID alone.
                        tProgram.SubEventId = subevent.SubEventId;
                        tProgram.ProgramId = program.ProgramId;
                        tProgram.Name = program.ProgramName;
                        // Null start or end times are not cast, leaving those columns at the
                        // record's default.
                        if (program.StartTime != null)
                            tProgram.StartTime = (DateTime)program.StartTime;
                        if (program.EndTime != null)
                            tProgram.EndTime = (DateTime)program.EndTime;
                        tProgram.CreateDate = currentTime;

                        // プログラムを挿入する。
                        programTable.InsertOnSubmit(tProgram);
                    }
                }
            }

            // 変更を確定する。
            aContext.SubmitChanges();
        }
    }
}
