/*
 * Holds the display label of each registration field under the same property names as the form.
 * From these labels it builds the ordered label list, the searchable subset and the list of
 * visible field names. A field counts as present only when the server sent a label for it, and
 * absent labels are dropped from every derived list. SearchCondition carries one chosen search
 * entry together with the entered text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;

namespace ConferenceER_Reception.Model
{
    /// <summary>
    /// 申し込みフォームの項目名 (プロパティ名はフォームと同じ、値は表示名)
    /// </summary>
    [DataContract]
    class RegistrationHeader
    {
        // 検索できる項目 (文字列の項目)
        private static readonly string[] SEARCH_ITEMS = { "RegistNumber", "Name", "Kana", "Company", "Email" };

        [DataMember(Name = "eventId")]
        public string EventId { get; set; }

        [DataMember(Name = "registNumber")]
        public string RegistNumber { get; set; }

        /// <summary>
        /// Status and CreateDate hold labels here, so they are strings even though the form stores
        /// a number and a raw value.
        /// </summary>
        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "createDate")]
        public string CreateDate { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "kana")]
        public string Kana { get; set; }

        [DataMember(Name = "company")]
        public string Company { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        /// <summary>
        /// 表示名のある項目を [キー：プロパティ名、値：表示名] で宣言順に返す
        /// </summary>
        public OrderedDictionary getHeader()
        {
            OrderedDictionary header = new OrderedDictionary();
            // Reflection reads every public instance property; all of them are strings, so the
            // as-cast only filters out null labels.
            foreach (var property in typeof(RegistrationHeader).GetProperties())
            {
                string label = property.GetValue(this) as string;
                // For example, with Name set to a label and Kana null, the result holds a Name
                // entry but no Kana entry.
                if (label != null)
                {
                    header.Add(property.Name, label);
                }
            }
            return header;
        }

        /// <summary>
        /// 検索項目を [キー：プロパティ名、値：表示名] で返す
        /// </summary>
        public OrderedDictionary getSearchHeader()
        {
            // Checking against getHeader keeps only items the server labelled, in SEARCH_ITEMS
            // order; EventId, Status and CreateDate can never be searched.
            OrderedDictionary header = getHeader();
            OrderedDictionary search = new OrderedDictionary();
            foreach (string key in SEARCH_ITEMS)
            {
                if (header.Contains(key))
                {
                    search.Add(key, header[key]);
                }
            }
            return search;
        }

        /// <summary>
        /// 表示する項目のプロパティ名を返す
        /// </summary>
        public List<string> getDisplayItems()
        {
            List<string> items = new List<string>();
            // Keeps the order of getHeader and returns only its keys.
            foreach (DictionaryEntry entry in getHeader())
            {
                items.Add((string)entry.Key);
            }
            return items;
        }
    }

    /// <summary>
    /// 検索条件 (検索項目と検索文字列)
    /// </summary>
    class SearchCondition
    {
        /// <summary>
        /// Key must be a string, because ApplicationsSearch casts it when it sends the item
        /// parameter.
        /// </summary>
        public DictionaryEntry Item { get; private set; }
        public string Text { get; private set; }

        public SearchCondition(DictionaryEntry item, string text)
        {
            Item = item;
            Text = text;
        }
    }
}
