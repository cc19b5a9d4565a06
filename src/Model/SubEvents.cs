/*
 * Maps sub-events and their programs from JSON. Dates are exposed as nullable DateTime, while the
 * serializer reads and writes them through private string properties in the JsonDate format.
 * SubEventInfo groups an event id, a sub-event flag and the sub-event array, and has no
 * serialization attributes.
 */
using System;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Model
{
    /// <summary>
    /// サブイベント (プログラムを含む)
    /// </summary>
    [DataContract]
    class SubEvents
    {
        [DataMember(Name = "subeventId")]
        public int SubEventId { get; set; }

        [DataMember(Name = "subeventName")]
        public string SubEventName { get; set; }

        /// <summary>
        /// Not a data member itself; it is filled through subeventDateText.
        /// </summary>
        public DateTime? SubeventDate { get; set; }

        /// <summary>
        /// Private members still take part in data contract serialization; text that does not parse
        /// sets SubeventDate to null.
        /// </summary>
        [DataMember(Name = "subeventDate")]
        private string subeventDateText
        {
            get { return JsonDate.format(SubeventDate); }
            set { SubeventDate = JsonDate.parse(value); }
        }

        [DataMember(Name = "programs")]
        public SubEventProgram[] ProgramsData { get; set; }
    }

    /// <summary>
    /// サブイベントのプログラム
    /// </summary>
    [DataContract]
    class SubEventProgram
    {
        [DataMember(Name = "programId")]
        public int ProgramId { get; set; }

        [DataMember(Name = "programName")]
        public string ProgramName { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Uses the same string bridge as subeventDateText, so start and end parse separately and
        /// either one can be null.
        /// </summary>
        [DataMember(Name = "startTime")]
        private string startTimeText
        {
            get { return JsonDate.format(StartTime); }
            set { StartTime = JsonDate.parse(value); }
        }

        [DataMember(Name = "endTime")]
        private string endTimeText
        {
            get { return JsonDate.format(EndTime); }
            set { EndTime = JsonDate.parse(value); }
        }
    }

    /// <summary>
    /// イベントのサブイベント情報
    /// </summary>
    class SubEventInfo
    {
        public string EventId { get; set; }

        public bool SubEvent { get; set; }

        public SubEvents[] SubeventsData { get; set; }
    }
}
