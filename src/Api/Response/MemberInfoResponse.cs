/*
 * Carries one registration: its field labels from header and its values from data, so each label
 * lines up with the RegistrationForm property of the same name.
 */
using ConferenceER_Reception.Model;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Api.Response
{
    /// <summary>
    /// 受付番号の申し込みの応答
    /// </summary>
    [DataContract]
    class MemberInfoResponse : RestResponse
    {
        [DataMember(Name = "header")]
        public RegistrationHeader Header { get; set; }

        [DataMember(Name = "data")]
        public RegistrationForm Data { get; set; }
    }
}
