/*
 * Fetches sub-events with a GET to api/subevents that has no parameters, so the server decides
 * which event they belong to.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// 選択中イベントのサブイベントを取得する
    /// </summary>
    class SubEvent : RestApi
    {
        public SubEventResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.GET);
            return send<SubEventResponse>(request, "api/subevents");
        }
    }
}
