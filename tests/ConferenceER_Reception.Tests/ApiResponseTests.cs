/*
 * Checks how RestResponse.parse turns an HTTP status and a UTF-8 body into typed response objects.
 * Each test writes the body as a string, passes it through the parse helper and asserts the fields
 * that come out: the error envelope, a body that is not JSON, the isOk rule, and the data of
 * event, subscription and search answers.
 */
using ConferenceER_Reception.Api.Response;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace ConferenceER_Reception.Tests
{
    /// <summary>
    /// Web サービスの応答 JSON の読み取り (RestResponse.parse)
    /// </summary>
    public class ApiResponseTests
    {
        /// <summary>
        /// Encodes the body as UTF-8 bytes in a MemoryStream, the stream form parse reads, so each
        /// test can state its JSON as plain text.
        /// </summary>
        private static T parse<T>(HttpStatusCode statusCode, string body) where T : RestResponse, new()
        {
            return RestResponse.parse<T>(statusCode, new MemoryStream(Encoding.UTF8.GetBytes(body)));
        }

        [Fact]
        public void ErrorEnvelopeKeepsHttpStatusAndServerCode()
        {
            // A 404 with status false keeps the HTTP status beside the server's own code and
            // message, and Data stays null because the body has no data field.
            MemberInfoResponse response = parse<MemberInfoResponse>(HttpStatusCode.NotFound,
                "{\"status\":false,\"code\":\"NOT_FOUND\",\"message\":\"該当するデータがありません。\"}");

            Assert.Equal(HttpStatusCode.NotFound, response.statusCode);
            Assert.False(response.status);
            Assert.Equal("NOT_FOUND", response.code);
            Assert.Equal("該当するデータがありません。", response.message);
            Assert.Null(response.Data);
        }

        [Fact]
        public void BodyThatIsNotJsonGivesStatusOnlyResponse()
        {
            // An HTML body is not JSON, yet parse still returns an object carrying the 502 status,
            // and isOk is false.
            RestResponse response = parse<RestResponse>(HttpStatusCode.BadGateway, "<html>Bad Gateway</html>");

            Assert.Equal(HttpStatusCode.BadGateway, response.statusCode);
            Assert.False(response.isOk());
        }

        /// <summary>
        /// OK with true gives true, OK with false gives false, and 500 with true gives false, so
        /// both the HTTP status and the flag count.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.OK, "true", true)]
        [InlineData(HttpStatusCode.OK, "false", false)]
        [InlineData(HttpStatusCode.InternalServerError, "true", false)]
        public void IsOkNeedsSuccessStatusAndTrueFlag(HttpStatusCode statusCode, string status, bool ok)
        {
            Assert.Equal(ok, parse<RestResponse>(statusCode, "{\"status\":" + status + "}").isOk());
        }

        [Fact]
        public void EventListBecomesEventInfoWithDates()
        {
            // Dates arrive as "yyyy-MM-dd HH:mm:ss" strings and become DateTime values; expireDate
            // lands in EndDate and registeredPerson in Registered, which stays a string.
            EventListResponse response = parse<EventListResponse>(HttpStatusCode.OK,
                "{\"status\":true,\"code\":\"OK\",\"message\":\"\",\"data\":[{\"eventId\":\"E001\",\"eventName\":\"技術カンファレンス\"," +
                "\"startDate\":\"2025-11-20 10:00:00\",\"expireDate\":\"2025-11-20 18:00:00\",\"maxMembers\":\"200\"," +
                "\"available\":\"1\",\"registeredPerson\":\"4\",\"userid\":\"staff\"}]}");

            Assert.Equal("E001", response.Data[0].EventId);
            Assert.Equal(new DateTime(2025, 11, 20, 10, 0, 0), response.Data[0].StartDate);
            Assert.Equal(new DateTime(2025, 11, 20, 18, 0, 0), response.Data[0].EndDate);
            Assert.Equal("4", response.Data[0].Registered);
        }

        [Fact]
        public void SubscriptionProgramsMapToIdAndStatus()
        {
            // Each program's id and status become one KeyValuePair in order, here 11→1 and 12→3,
            // and a null lastUpdate does not drop the second pair.
            SubscriptionResponse response = parse<SubscriptionResponse>(HttpStatusCode.OK,
                "{\"status\":true,\"hasSubevent\":true,\"subevents\":[{\"id\":1,\"programs\":[" +
                "{\"id\":11,\"status\":1,\"lastUpdate\":\"2025-10-02 14:30:00\"},{\"id\":12,\"status\":3,\"lastUpdate\":null}]}]}");

            Assert.True(response.HasSubevent);
            Assert.Equal(new[] { new KeyValuePair<int, int>(11, 1), new KeyValuePair<int, int>(12, 3) },
                response.SubEvents[0].getProgramConditions());
        }

        [Fact]
        public void SearchAnswerGivesHeaderAndCollection()
        {
            // The header maps field names to labels, and getCollection yields the single data row.
            ApplicationsSearchResponse response = parse<ApplicationsSearchResponse>(HttpStatusCode.OK,
                "{\"status\":true,\"header\":{\"registNumber\":\"受付番号\",\"name\":\"氏名\"}," +
                "\"data\":[{\"registNumber\":\"R0001\",\"status\":1,\"name\":\"山田 太郎\",\"createDate\":\"2025-10-01 09:12:00\"}]}");

            Assert.Equal("氏名", response.Header.Name);
            Assert.Equal("R0001", Assert.Single(response.getCollection()).RegistNumber);
            Assert.Equal(1, response.Data[0].Status);
        }
    }
}
