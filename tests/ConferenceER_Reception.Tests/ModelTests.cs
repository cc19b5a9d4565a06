/*
 * Checks two model rules: which RegistrationHeader fields count as display and search items, and
 * that SubEventsCollection keeps only sub-events that have programs.
 */
using System.Collections;
using System.Linq;
using ConferenceER_Reception.Model;
using Xunit;

namespace ConferenceER_Reception.Tests
{
    public class ModelTests
    {
        [Fact]
        public void HeaderListsLabelledItems()
        {
            var header = new RegistrationHeader { RegistNumber = "受付番号", Status = "ステータス", Name = "氏名", Email = "メール" };

            // Display items follow field order and include Status; the search header maps each
            // field name to its label, such as Name to 氏名.
            Assert.Equal(new[] { "RegistNumber", "Status", "Name", "Email" }, header.getDisplayItems());
            // 検索項目は表示名のある文字列の項目のみ (Status は含まない)
            Assert.Equal(new object[] { "RegistNumber", "Name", "Email" }, header.getSearchHeader().Keys.Cast<object>());
            Assert.Equal("氏名", header.getSearchHeader()["Name"]);
        }

        [Fact]
        public void SubEventsWithoutProgramsAreDropped()
        {
            // Sub-event 2 has an empty program array and 3 has none at all, so only 1 remains.
            var collection = new SubEventsCollection(new[]
            {
                new SubEvents { SubEventId = 1, ProgramsData = new[] { new SubEventProgram { ProgramId = 10 } } },
                new SubEvents { SubEventId = 2, ProgramsData = new SubEventProgram[0] },
                new SubEvents { SubEventId = 3 },
            });

            Assert.Equal(new[] { 1 }, collection.Select(s => s.SubEventId));
        }
    }
}
