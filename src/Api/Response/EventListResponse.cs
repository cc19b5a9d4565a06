/*
 * Deserializes the data array into private EventInfoHeader items and, once deserialization
 * finishes, maps each one to an EventInfo in the public Data array.
 */
using ConferenceER_Reception.Model;
using System;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// イベント一覧の応答
    /// </summary>
    [DataContract]
    class EventListResponse : RestResponse
    {
        [DataMember(Name = "data")]
        private EventInfoHeader[] headers { get; set; }

        public EventInfo[] Data { get; private set; }

        [OnDeserialized]
        private void toEventInfo(StreamingContext context)
        {
            // Order and count are kept, so three headers give three EventInfo objects; a missing
            // array gives null, not an empty array.
            Data = headers == null ? null : Array.ConvertAll(headers, item => new EventInfo(item));
        }
    }
}
