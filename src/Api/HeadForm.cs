/*
 * Fetches the registration form's field labels with a GET to api/form/header that has no
 * parameters; the reply's RegistrationHeader holds the labels read by getHeader and
 * getSearchHeader.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// 申し込みフォームの項目名を取得する
    /// </summary>
    class HeadForm : RestApi
    {
        public HeadFormResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.GET);
            return send<HeadFormResponse>(request, "api/form/header");
        }
    }
}
