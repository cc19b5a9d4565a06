/*
 * Fetches the subscription state of every registration at once with a GET to api/subscriptions
 * that has no parameters, parsed into an array of Subscription objects.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// 全登録の申し込み状態を取得する
    /// </summary>
    class Subscriptions : RestApi
    {
        public SubscriptionsResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.GET);
            return send<SubscriptionsResponse>(request, "api/subscriptions");
        }
    }
}
