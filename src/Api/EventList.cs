/*
 * Fetches the event list with a GET to api/events that has no parameters, and returns it parsed
 * into EventListResponse, whose Data holds EventInfo objects.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// ログインユーザーのイベント一覧を取得する
    /// </summary>
    class EventList : RestApi
    {
        public EventListResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.GET);
            return send<EventListResponse>(request, "api/events");
        }
    }
}
