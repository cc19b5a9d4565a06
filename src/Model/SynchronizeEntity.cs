/*
 * Defines data-contract shapes for event and synchronization payloads, mapping each property to a
 * serialized member name such as "regist" or "expireDate". SynchronizeEntity pairs an event ID
 * with its subscriptions. It can also render the whole nested tree of subscriptions, sub-events
 * and program states as indented text for inspection.
 */
using System.Runtime.Serialization;
using System.Text;

namespace ConferenceER_Reception.Model
{
    /// <summary>
    /// Every member is a string, so dates and counts arrive as text and any parsing is left to the
    /// code that reads them.
    /// </summary>
    [DataContract]
    class EventInfoHeader
    {
        [DataMember(Name = "eventId")]
        public string EventId { get; set; }

        [DataMember(Name = "eventName")]
        public string EventName { get; set; }

        [DataMember(Name = "startDate")]
        public string StartDate { get; set; }

        /// <summary>
        /// The serialized name differs from the property name: "expireDate" in the payload fills
        /// EndDate.
        /// </summary>
        [DataMember(Name = "expireDate")]
        public string EndDate { get; set; }

        [DataMember(Name = "maxMembers")]
        public string MaxMembers { get; set; }

        [DataMember(Name = "available")]
        public string available { get; set; }

        [DataMember(Name = "registeredPerson")]
        public string Registered { get; set; }

        [DataMember(Name = "userid")]
        public string UserId { get; set; }
    }

    [DataContract]
    class SynchronizeEntity
    {
        [DataMember(Name = "id")]
        public string EventId { get; set; }

        [DataMember(Name = "regist")]
        public Subscription[] Subscriptions { get; set; }

        /// <summary>
        /// Builds one bracketed block per subscription, a tab-indented block per sub-event inside
        /// it and one line per program. Each level that is null or empty prints a "なし" line instead
        /// of a block. For one subscription holding one sub-event with two programs, the output is
        /// the event line, "[", the subscription line, "\t[", the sub-event ID line, "\t\t[", two
        /// program lines, "\t\t]", "\t]" and "]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("イベントID = " + EventId).AppendLine();
            if (Subscriptions != null && Subscriptions.Length != 0)
            {
                foreach (Subscription subscription in Subscriptions)
                {
                    sb.Append("[").AppendLine().Append("\t受付番号 = " + subscription.RegistNumber).Append(", ステータス = " + subscription.Status).Append(", 最終更新日時 = " + subscription.LastUpdate).AppendLine();
                    if (subscription.SubEvents != null && subscription.SubEvents.Length != 0)
                    {
                        foreach (SubEventCondition subevent in subscription.SubEvents)
                        {
                            // A null entry prints an empty ID and the "なし" line below.
                            sb.Append("\t[").AppendLine().Append("\t\tサブイベントID = " + subevent?.Id).AppendLine();
                            if (subevent != null && subevent.Programs != null && subevent.Programs.Length != 0)
                            {
                                sb.Append("\t\t[").AppendLine();
                                foreach (ProgramCondition program in subevent.Programs)
                                {
                                    sb.Append("\t\tプログラムID = " + program.Id).Append(", ステータス = " + program.Status).Append(", 最終更新日時 = " + program.LastUpdate).AppendLine();
                                }
                                sb.Append("\t\t]");
                            }
                            else
                            {
                                sb.Append("\t\tプログラム申し込みデータ = なし");
                            }
                            sb.AppendLine().Append("\t]");
                        }
                    }
                    else
                    {
                        sb.Append("\tサブイベント申し込みテータ = なし");
                    }
                    sb.AppendLine().Append("]");
                }
            }
            else
            {
                sb.Append("申し込みデータ = なし");
            }
            return sb.ToString();
        }
    }
}
