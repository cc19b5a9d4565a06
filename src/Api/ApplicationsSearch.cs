/*
 * Searches registrations through GET api/applications, sending the chosen search item key and the
 * entered text as query parameters unless a full listing is requested.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// 申し込みを検索する (全件取得では条件なし)
    /// </summary>
    class ApplicationsSearch : RestApi
    {
        public ApplicationsSearchResponse processApi(SearchCondition condition, bool all)
        {
            RestRequest request = new RestRequest(METHOD.GET);
            // Parameters are sent whenever all is false or a condition is given; the string cast
            // expects a key such as "Name", like those produced by
            // RegistrationHeader.getSearchHeader.
            if (!all || condition != null)
            {
                request.addParam("item", (string)condition.Item.Key);
                request.addParam("text", condition.Text);
            }
            return send<ApplicationsSearchResponse>(request, "api/applications");
        }
    }
}
