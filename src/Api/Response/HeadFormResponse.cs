/*
 * Carries only the form's field labels, read from the header member of the JSON body next to the
 * common status fields.
 */
using ConferenceER_Reception.Model;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// 申し込みフォームの項目名の応答
    /// </summary>
    [DataContract]
    class HeadFormResponse : RestResponse
    {
        [DataMember(Name = "header")]
        public RegistrationHeader Header { get; set; }
    }
}
