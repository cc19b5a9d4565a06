/*
 * Describes one registration record as read from JSON, with its status as an integer code and its
 * timestamps kept as raw objects, and wraps arrays of records in an observable collection for data
 * binding. RegistrationForm adds no members, so it shares the definition's data contract.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Model
{
    /// <summary>
    /// 申し込みフォームの項目定義
    /// </summary>
    [DataContract]
    class RegistrationFormDefinition
    {
        [DataMember(Name = "eventId")]
        public string EventId { get; set; }

        [DataMember(Name = "registNumber")]
        public string RegistNumber { get; set; }

        /// <summary>1:申込済 3:受付済</summary>
        [DataMember(Name = "status")]
        public int Status { get; set; }

        /// <summary>
        /// Typed as object, so no date parsing happens here; the deserializer keeps whatever JSON
        /// value arrives.
        /// </summary>
        [DataMember(Name = "createDate")]
        public object CreateDate { get; set; }

        [DataMember(Name = "updateDate")]
        public object UpdateDate { get; set; }

        /// <summary>
        /// These property names match RegistrationHeader's, so a label and a value can be paired by
        /// name.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "kana")]
        public string Kana { get; set; }

        [DataMember(Name = "company")]
        public string Company { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }
    }

    /// <summary>
    /// 申し込みデータ
    /// </summary>
    [DataContract]
    class RegistrationForm : RegistrationFormDefinition
    {
    }

    /// <summary>
    /// 申し込みデータの一覧 (画面のバインド用)
    /// </summary>
    class RegistrationFormCollection : ObservableCollection<RegistrationForm>
    {
        /// <summary>
        /// Copies the array in order; a null array gives an empty collection instead of an
        /// exception, so a response without data can still be bound.
        /// </summary>
        public RegistrationFormCollection(RegistrationForm[] forms) : base()
        {
            if (forms != null)
            {
                foreach (RegistrationForm form in forms)
                {
                    Add(form);
                }
            }
        }
    }
}
