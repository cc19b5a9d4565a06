/*
 * Serializes updateData to JSON and posts it as the single form field data to api/synchronize,
 * returning only the common status fields of the reply.
 */
using ConferenceER_Reception.Api.Request;
using ConferenceER_Reception.Api.Response;
using ConferenceER_Reception.Model;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ConferenceER_Reception.Api
{
    /// <summary>
    /// 受付状態を Web サービスへ同期する
    /// </summary>
    class Synchronize : RestApi
    {
        public SynchronizeEntity updateData { get; set; }

        public RestResponse processApi()
        {
            RestRequest request = new RestRequest(METHOD.POST);
            using (MemoryStream json = new MemoryStream())
            {
                // The serializer writes UTF-8 bytes, which GetString turns back into the text
                // placed in the form field.
                new DataContractJsonSerializer(typeof(SynchronizeEntity)).WriteObject(json, updateData);
                request.addParam("data", Encoding.UTF8.GetString(json.ToArray()));
            }
            return send<RestResponse>(request, "api/synchronize");
        }
    }
}
