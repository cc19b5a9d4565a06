using System;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// Web サービスがエラーを返した
    /// </summary>
    class WebApiException : Exception
    {
        /// <summary>
        /// Web サービスのエラーコード
        /// </summary>
        public string Code { get; private set; }

        public WebApiException(string code, string message) : base(message)
        {
            Code = code;
        }
    }
}
