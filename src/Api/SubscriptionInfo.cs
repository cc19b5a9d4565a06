/*
 * Fetches one registration's sub-event subscriptions with GET api/subscription, sending the
 * RegistNumber property, which must be set first, as the registNumber parameter.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// 受付番号のサブイベント申し込みを取得する
    /// </summary>
    class SubscriptionInfo : RestApi
    {
        public string RegistNumber { get; set; }

        public SubscriptionResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.GET);
            request.addParam("registNumber", RegistNumber);
            return send<SubscriptionResponse>(request, "api/subscription");
        }
    }
}
