/*
 * Carries one registration's sub-event subscriptions: the hasSubevent flag and, for each
 * sub-event, the program conditions with their statuses.
 */
using ConferenceER_Reception.Model;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// 受付番号のサブイベント申し込みの応答
    /// </summary>
    [DataContract]
    class SubscriptionResponse : RestResponse
    {
        [DataMember(Name = "hasSubevent")]
        public bool HasSubevent { get; set; }

        [DataMember(Name = "subevents")]
        public SubEventCondition[] SubEvents { get; set; }
    }
}
