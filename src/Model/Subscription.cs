/*
 * Models a registration's subscription state as exchanged with the API: the registration status, a
 * last-update time and, for each sub-event, the status of each program. The helpers find a
 * sub-event condition by id and append conditions or programs by rebuilding the arrays, starting
 * from empty when an array is null. Dates cross the JSON boundary as text in the JsonDate format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Model
{
    /// <summary>
    /// 申し込み状態 (受付番号ごと、サブイベントのプログラム申し込みを含む)
    /// </summary>
    [DataContract]
    class Subscription
    {
        [DataMember(Name = "registNumber")]
        public string RegistNumber { get; set; }

        /// <summary>1:申込済 3:受付済 (0 は登録の状態を変更しない)</summary>
        [DataMember(Name = "status")]
        public int Status { get; set; }

        /// <summary>
        /// Serialized through lastUpdateText; text in another format is read as null and written
        /// back as null.
        /// </summary>
        public DateTime? LastUpdate { get; set; }

        [DataMember(Name = "lastUpdate")]
        private string lastUpdateText
        {
            get { return JsonDate.format(LastUpdate); }
            set { LastUpdate = JsonDate.parse(value); }
        }

        [DataMember(Name = "hasSubevent")]
        public bool HasSubevent { get; set; }

        [DataMember(Name = "subevents")]
        public SubEventCondition[] SubEvents { get; set; }

        /// <summary>
        /// サブイベントIDが一致する申し込みを返す (無い場合は null)
        /// </summary>
        public SubEventCondition getSubEventCondition(int subeventId)
        {
            // A null array means there are no sub-events yet, so the lookup returns null instead
            // of throwing.
            if (SubEvents == null) return null;
            // When ids repeat, the first matching entry is returned.
            return SubEvents.FirstOrDefault(subevent => subevent.Id == subeventId);
        }

        public void AddSubEventCondition(SubEventCondition condition)
        {
            // Each call copies the items into a new array one element longer, so two conditions
            // plus one give three; the old array object is not modified.
            SubEvents = (SubEvents ?? new SubEventCondition[0]).Concat(new[] { condition }).ToArray();
        }
    }

    /// <summary>
    /// サブイベントへの申し込み (プログラムごとの状態)
    /// </summary>
    [DataContract]
    class SubEventCondition
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "programs")]
        public ProgramCondition[] Programs { get; set; }

        public void AddProgramCondition(ProgramCondition program)
        {
            // Follows the same append pattern as AddSubEventCondition; a repeated program id is
            // appended like any other.
            Programs = (Programs ?? new ProgramCondition[0]).Concat(new[] { program }).ToArray();
        }

        /// <summary>
        /// [キー：プログラムID、値：ステータス] の一覧を返す
        /// </summary>
        public List<KeyValuePair<int, int>> getProgramConditions()
        {
            List<KeyValuePair<int, int>> conditions = new List<KeyValuePair<int, int>>();
            if (Programs != null)
            {
                foreach (ProgramCondition program in Programs)
                {
                    // Pairs keep the array order and any repeats; a null Programs array gives an
                    // empty list.
                    conditions.Add(new KeyValuePair<int, int>(program.Id, program.Status));
                }
            }
            return conditions;
        }
    }

    /// <summary>
    /// プログラムへの申し込み状態
    /// </summary>
    [DataContract]
    class ProgramCondition
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "status")]
        public int Status { get; set; }

        /// <summary>
        /// Kept as text, unlike Subscription.LastUpdate; setLastUpdate writes it in the JsonDate
        /// format.
        /// </summary>
        [DataMember(Name = "lastUpdate")]
        public string LastUpdate { get; set; }

        public void setLastUpdate(DateTime date)
        {
            LastUpdate = JsonDate.format(date);
        }
    }
}
