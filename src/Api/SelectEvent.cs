/*
 * Posts the EventId property as eventId to api/event/select, and the reply echoes the selected id
 * in SelectEventResponse.EventId; set EventId before calling processApi.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// イベントを選択する (以降の呼び出しの対象になる)
    /// </summary>
    class SelectEvent : RestApi
    {
        public string EventId { get; set; }

        public SelectEventResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.POST);
            request.addParam("eventId", EventId);
            return send<SelectEventResponse>(request, "api/event/select");
        }
    }
}
