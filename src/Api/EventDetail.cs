/*
 * Fetches one event's details with GET api/event, sending the EventId property as the eventId
 * query parameter, so EventId must be set before processApi is called.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// イベント詳細を取得する
    /// </summary>
    class EventDetail : RestApi
    {
        public string EventId { get; set; }

        public EventDetailResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.GET);
            request.addParam("eventId", EventId);
            return send<EventDetailResponse>(request, "api/event");
        }
    }
}
