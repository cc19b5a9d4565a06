using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// イベント選択の応答
    /// </summary>
    [DataContract]
    class SelectEventResponse : RestResponse
    {
        /// <summary>
        /// 選択したイベントID
        /// </summary>
        [DataMember(Name = "eventId")]
        public string EventId { get; set; }
    }
}
