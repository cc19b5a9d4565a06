/*
 * Fetches one registration by its registration number with GET api/member; RegistNumber must be
 * set first and is sent as the registNumber query parameter.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// 受付番号の申し込みを取得する
    /// </summary>
    class MemberInfo : RestApi
    {
        public string RegistNumber { get; set; }

        public MemberInfoResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.GET);
            request.addParam("registNumber", RegistNumber);
            return send<MemberInfoResponse>(request, "api/member");
        }
    }
}
