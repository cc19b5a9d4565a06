/*
 * Reads the event under the data member into a private EventInfoHeader and, once deserialization
 * ends, converts it into the public EventInfo exposed as Data.
 */
using ConferenceER_Reception.Model;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// イベント詳細の応答
    /// </summary>
    [DataContract]
    class EventDetailResponse : RestResponse
    {
        [DataMember(Name = "data")]
        private EventInfoHeader header { get; set; }

        public EventInfo Data { get; private set; }

        [OnDeserialized]
        private void toEventInfo(StreamingContext context)
        {
            // A missing data member leaves Data null instead of throwing.
            Data = header == null ? null : new EventInfo(header);
        }
    }
}
