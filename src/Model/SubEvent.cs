/*
 * Wraps model arrays in observable collections for binding. A null array yields an empty
 * collection, and the sub-event collection keeps only sub-events that carry at least one program.
 */
using System.Collections.ObjectModel;

namespace ConferenceER_Reception.Model
{
    class SubEventsCollection : ObservableCollection<SubEvents>
    {
        public SubEventsCollection(SubEvents[] subevents) : base()
        {
            if (subevents != null)
            {
                foreach (SubEvents subevent in subevents)
                {
                    // A sub-event whose program array is null or empty is dropped, so every kept
                    // entry has at least one program to show.
                    if (subevent.ProgramsData == null || subevent.ProgramsData.Length < 1) continue;
                    Add(subevent);
                }
            }
        }
    }

    class ProgramCollection : ObservableCollection<SubEventProgram>
    {
        public ProgramCollection(SubEventProgram[] programs) : base()
        {
            if (programs != null)
            {
                foreach (SubEventProgram program in programs)
                {
                    Add(program);
                }
            }
        }
    }
}
