/*
 * Serves as the base for each API class. send builds an HttpWebRequest from the configured base
 * URL, puts the parameters in the query string for GET or in a form body for other methods, and
 * parses the reply into the requested response type. An error HTTP status still gives a parsed
 * response; only a missing response raises an exception. Each call overwrites receivedCookies with
 * the cookies from its own reply.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Properties;
using System.IO;
using System.Net;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// Web サービス API 呼び出しの基底
    /// </summary>
    abstract class RestApi
    {
        /// <summary>
        /// 直前の応答で受け取った Cookie
        /// </summary>
        protected CookieCollection receivedCookies;

        /// <summary>
        /// 設定の URL + パスへ送信し、応答 (4xx/5xx も) を返す。応答が無い場合のみ WebException
        /// </summary>
        protected T send<T>(RestRequest request, string path) where T : RestResponse, new()
        {
            // path is appended with no separator, so Url must end exactly where the path begins.
            string url = Settings.Default.Url + path;
            // Only GET carries its parameters in the URL; every other method sends them in the
            // body.
            bool isGet = request.getMethod() == METHOD.GET.toString();
            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(isGet ? url + request.getParamAsQuery() : url);
            http.Method = request.getMethod();
            http.CookieContainer = request.getCookieContainer();
            if (!isGet)
            {
                // ContentLength must be set before GetRequestStream; the empty array keeps it at
                // zero when there are no parameters.
                byte[] body = request.getParamsAsBytes() ?? new byte[0];
                http.ContentType = "application/x-www-form-urlencoded";
                http.ContentLength = body.Length;
                using (Stream stream = http.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            // Disposing closes the stream, so parse must read it fully before the block exits,
            // which it does because it returns the built object.
            using (response)
            {
                receivedCookies = response.Cookies;
                return RestResponse.parse<T>(response.StatusCode, response.GetResponseStream());
            }
        }
    }
}
