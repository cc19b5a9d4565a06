/*
 * Reads the programs of one sub-event from the local TProgram table into SubEventProgram objects,
 * using a DataContext supplied and disposed by the caller.
 */
using ConferenceER_Reception.Model;
using OfflineDataTable;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Globalization;
using System.Linq;

namespace ConferenceER_Reception.Offline.Db
{
    class SubEventProgramDAO
    {
        public List<SubEventProgram> getSubEventPrograms(DataContext aContext, int subeventId)
        {
            Table<TProgram> table = aContext.GetTable<TProgram>();
            // Null is returned when the table is empty or has no rows for this sub-event, so
            // callers must treat null as no programs.
            if (table.Count() >= 1)
            {
                var queryResult = table.Where(row => row.SubEventId == subeventId);
                if (queryResult != null && queryResult.Count<TProgram>() > 0)
                {
                    List<SubEventProgram> result = new List<SubEventProgram>();
                    foreach (TProgram row in queryResult)
                    {
                        var program = new SubEventProgram();
                        program.ProgramId = row.ProgramId;
                        program.ProgramName = row.Name;
                        // Times are copied only when present, so a null column keeps the
                        // SubEventProgram default.
                        if (row.StartTime != null)
                            program.StartTime = row.StartTime;
                        if (row.EndTime != null)
                            program.EndTime = row.EndTime;

                        result.Add(program);
                    }
                    return result;
                }
            }
            return null;
        }
    }
}
