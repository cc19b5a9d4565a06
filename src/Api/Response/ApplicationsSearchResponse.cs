/*
 * Holds a search result: the form labels from the header member and the matching registrations
 * from the data member, both filled by the JSON deserializer.
 */
using ConferenceER_Reception.Model;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// 申し込み検索の応答
    /// </summary>
    [DataContract]
    class ApplicationsSearchResponse : RestResponse
    {
        [DataMember(Name = "header")]
        public RegistrationHeader Header { get; set; }

        [DataMember(Name = "data")]
        public RegistrationForm[] Data { get; set; }

        /// <summary>
        /// 画面のバインド用の一覧を返す
        /// </summary>
        public RegistrationFormCollection getCollection()
        {
            // Data is null when the body had no data member or was not JSON; the collection
            // constructor turns that into an empty list.
            return new RegistrationFormCollection(Data);
        }
    }
}
