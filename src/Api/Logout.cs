/*
 * Posts to api/logout and clears the request's Cookies in a finally block, so the session cookies
 * are dropped even when send throws because no response arrived.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// ログアウト (保存したセッション Cookie を破棄する)
    /// </summary>
    class Logout : RestApi
    {
        public RestResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.POST);
            try
            {
                return send<RestResponse>(request, "api/logout");
            }
            finally
            {
                request.Cookies = null;
            }
        }
    }
}
