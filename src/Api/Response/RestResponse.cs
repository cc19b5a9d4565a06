using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// Web サービスの応答 (共通部分 {"status", "code", "message"})
    /// </summary>
    [DataContract]
    class RestResponse
    {
        /// <summary>
        /// HTTP ステータス
        /// </summary>
        public HttpStatusCode statusCode { get; set; }

        [DataMember(Name = "status")]
        public bool status { get; set; }

        [DataMember(Name = "code")]
        public string code { get; set; }

        [DataMember(Name = "message")]
        public string message { get; set; }

        /// <summary>
        /// HTTP ステータスが 2xx で status が true
        /// </summary>
        public bool isOk()
        {
            return (int)statusCode >= 200 && (int)statusCode < 300 && status;
        }

        /// <summary>
        /// 応答の JSON を読む (JSON でない本文は HTTP ステータスのみの応答にする)
        /// </summary>
        public static T parse<T>(HttpStatusCode statusCode, Stream body) where T : RestResponse, new()
        {
            T response;
            try
            {
                response = (T)new DataContractJsonSerializer(typeof(T)).ReadObject(body);
            }
            catch (SerializationException)
            {
                response = new T();
            }
            response.statusCode = statusCode;
            return response;
        }
    }
}
