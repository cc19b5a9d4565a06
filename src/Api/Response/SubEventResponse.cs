/*
 * Carries the selected event's sub-events, each with its programs, together with an available flag
 * read from the JSON body.
 */
using ConferenceER_Reception.Model;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// サブイベントの応答
    /// </summary>
    [DataContract]
    class SubEventResponse : RestResponse
    {
        /// <summary>
        /// サブイベントの有無
        /// </summary>
        [DataMember(Name = "available")]
        public bool Available { get; set; }

        /// <summary>
        /// Null when the body has no subevents member.
        /// </summary>
        [DataMember(Name = "subevents")]
        public SubEvents[] SubEvents { get; set; }
    }
}
