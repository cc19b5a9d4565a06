/*
 * Carries the subscriptions array read from the JSON body; each Subscription includes its
 * sub-event and program conditions.
 */
using ConferenceER_Reception.Model;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// 全登録の申し込み状態の応答 (登録ごとに 1 件)
    /// </summary>
    [DataContract]
    class SubscriptionsResponse : RestResponse
    {
        [DataMember(Name = "subscriptions")]
        public Subscription[] Subscriptions { get; set; }
    }
}
