/*
 * Posts loginId and password as form fields to api/login and reduces the outcome to an ApiStatus.
 * Exceptions raised inside send, including a WebException when no response arrives, are caught and
 * returned as a failed status with a connection-error message, so they do not reach the caller.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;
using System;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// ログイン (成功時はセッション Cookie を以降の呼び出し用に保存する)
    /// </summary>
    class Login : RestApi
    {
        public ApiStatus processApi(string id, string pass)
        {
            RestRequest request = new RestRequest(METHOD.POST);
            request.addParam("loginId", id);
            request.addParam("password", pass);
            try
            {
                RestResponse response = send<RestResponse>(request, "api/login");
                if (response.isOk())
                {
                    // receivedCookies holds the cookies that send took from this login response;
                    // they are copied only on success, so a rejected login leaves Cookies
                    // untouched.
                    request.Cookies = receivedCookies;
                }
                // Status repeats the isOk check, which needs both a 2xx status and status true;
                // code and message are null when the body was not JSON.
                return new ApiStatus { Status = response.isOk(), ErrorCode = response.code, ErrorMessage = response.message };
            }
            catch (Exception e)
            {
                // ErrorCode stays null because no server reply was parsed.
                return new ApiStatus { Status = false, ErrorMessage = "サーバーに接続できませんでした。" + Environment.NewLine + e.Message };
            }
        }
    }

    /// <summary>
    /// ログイン結果
    /// </summary>
    class ApiStatus
    {
        public bool Status { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
