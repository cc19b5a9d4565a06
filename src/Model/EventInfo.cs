/*
 * Holds an event for display, built from the API's EventInfoHeader with its date strings parsed
 * into nullable DateTime values. JsonDate converts between DateTime and the API's fixed date text.
 * Parsing uses the invariant culture, and any text that does not match the format becomes null
 * instead of throwing.
 */
using System;
using System.Globalization;

namespace ConferenceER_Reception.Model
{
    /// <summary>
    /// イベント情報 (API の EventInfoHeader から作成する)
    /// </summary>
    class EventInfo
    {
        public string EventId { get; set; }
        public string EventName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string MaxMembers { get; set; }
        public string Registered { get; set; }
        public string Available { get; set; }
        public string UserId { get; set; }
        public string OpenStatusCode { get; set; }
        public string OpenStatusMessage { get; set; }

        /// <summary>
        /// Leaves every property null, for code that fills the fields itself.
        /// </summary>
        public EventInfo()
        {
        }

        /// <summary>
        /// API のイベント情報から作成する
        /// </summary>
        public EventInfo(EventInfoHeader header)
        {
            EventId = header.EventId;
            EventName = header.EventName;
            // A missing or malformed date becomes null instead of failing the whole conversion.
            StartDate = JsonDate.parse(header.StartDate);
            EndDate = JsonDate.parse(header.EndDate);
            MaxMembers = header.MaxMembers;
            Registered = header.Registered;
            Available = header.available;
            // OpenStatusCode and OpenStatusMessage are not copied and stay null.
            UserId = header.UserId;
        }
    }

    /// <summary>
    /// API の日時文字列 ("yyyy-MM-dd HH:mm:ss") との変換
    /// </summary>
    static class JsonDate
    {
        public const string FORMAT = "yyyy-MM-dd HH:mm:ss";

        public static DateTime? parse(string value)
        {
            DateTime date;
            // The match must be exact under the invariant culture, so text with a T separator or
            // without seconds returns null, and so does null input.
            if (DateTime.TryParseExact(value, FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        public static string format(DateTime? value)
        {
            // Null maps back to null, so a date that failed to parse is written as null instead of
            // as a made-up value.
            return value == null ? null : ((DateTime)value).ToString(FORMAT, CultureInfo.InvariantCulture);
        }
    }
}
