/*
 * Tests the offline path against a real SQLite database in a temporary folder. Before each test
 * the constructor deletes the database files, resets OfflineManager and stores one event, its
 * sub-events and programs, a header, three registrations and their subscriptions through the same
 * DAOs a download uses. The tests then look up, search, check in and build the sync payload
 * through OfflineManager and DataSynchronizer. The collection fixture creates the folder once for
 * all these tests, and xUnit runs the tests of one collection one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ConferenceER_Reception.Model;
using ConferenceER_Reception.Offline;
using ConferenceER_Reception.Offline.Db;
using Xunit;

namespace ConferenceER_Reception.Tests
{
    /// <summary>
    /// オフラインデータの保存先 (Mono: $XDG_CONFIG_HOME) を一時フォルダにする
    /// </summary>
    public class OfflineFolder : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "offline-tests-" + Guid.NewGuid().ToString("N"));

        public OfflineFolder()
        {
            // On Mono, ApplicationData follows XDG_CONFIG_HOME, so the variable must be set before
            // DatabaseManager looks up its folder; the next check stops the tests if that folder
            // lies elsewhere, since the tests delete files there.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            // 実際のユーザーのフォルダを消さないように確認する
            if (!DatabaseManager.getDirectory().StartsWith(dir)) throw new InvalidOperationException("ApplicationData が一時フォルダになりません");
        }

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Every class in the offline collection shares one OfflineFolder, created before the first
    /// test and disposed after the last.
    /// </summary>
    [CollectionDefinition("offline")]
    public class OfflineCollection : ICollectionFixture<OfflineFolder> { }

    /// <summary>
    /// ダウンロードしたイベント (fetchData と同じ DAO で保存) に対するオフライン処理
    /// </summary>
    [Collection("offline")]
    public class OfflineTests
    {
        private const string E = "E001";
        private readonly OfflineManager offline = OfflineManager.GetInstance();
        private readonly RegistrationHeader header = new RegistrationHeader
        {
            EventId = "イベントID", RegistNumber = "受付番号", Status = "ステータス", CreateDate = "申込日時", Name = "氏名", Kana = "フリガナ", Company = "会社名", Email = "メールアドレス"
        };

        /// <summary>
        /// xUnit makes a new instance for each test, so this constructor reruns and every test
        /// starts from the same stored data.
        /// </summary>
        public OfflineTests()
        {
            // 前のテストのデータとバックアップを消してから作り直す (アプリの削除と同じ手順)
            DatabaseManager.deleteDatabaseFiles();
            offline.reset();

            // Sub-event 10 has a timed program 100 and an untimed 101; sub-event 20 has no date
            // and one program, 200.
            var subevents = new[]
            {
                new SubEvents { SubEventId = 10, SubEventName = "午前", SubeventDate = new DateTime(2025, 11, 20), ProgramsData = new[]
                {
                    new SubEventProgram { ProgramId = 100, ProgramName = "基調講演", StartTime = new DateTime(2025, 11, 20, 10, 0, 0), EndTime = new DateTime(2025, 11, 20, 11, 0, 0) },
                    new SubEventProgram { ProgramId = 101, ProgramName = "分科会" },
                } },
                new SubEvents { SubEventId = 20, SubEventName = "午後", ProgramsData = new[] { new SubEventProgram { ProgramId = 200, ProgramName = "懇親会" } } },
            };
            // Only R0001 has sub-event conditions, all at status 1; R0002 has a subscription
            // without sub-events, and R0003 has no subscription.
            var subscriptions = new[]
            {
                new Subscription { RegistNumber = "R0001", Status = 1, HasSubevent = true, SubEvents = new[]
                {
                    new SubEventCondition { Id = 10, Programs = new[] { new ProgramCondition { Id = 100, Status = 1 }, new ProgramCondition { Id = 101, Status = 1 } } },
                    new SubEventCondition { Id = 20, Programs = new[] { new ProgramCondition { Id = 200, Status = 1 } } },
                } },
                new Subscription { RegistNumber = "R0002", Status = 1 },
            };

            using (SQLiteConnection connection = new DatabaseManager().createDatabaseConnection())
            {
                new EventInfoDAO().saveInfo(connection, new EventInfo { EventId = E, EventName = "技術カンファレンス", StartDate = new DateTime(2025, 11, 20, 10, 0, 0), MaxMembers = "200" });
                new SubEventInfoDAO().saveInfo(connection, new SubEventInfo { EventId = E, SubEvent = true, SubeventsData = subevents });
                new HeaderDAO(E).saveInfo(connection, header);
                new RegistrationsDAO(header).saveInfo(connection, new[]
                {
                    form("R0001", "山田 太郎"), form("R0002", "山田 花子"), form("R0003", "佐藤 次郎"),
                });
                new SubscriptionsDAO(E).saveInfo(connection, subscriptions);
            }
        }

        /// <summary>
        /// Every registration starts at status 1 with its dates as text, which reading back turns
        /// into DateTime.
        /// </summary>
        private static RegistrationForm form(string registNumber, string name)
        {
            return new RegistrationForm
            {
                EventId = E, RegistNumber = registNumber, Status = 1, Name = name, Company = "商事",
                CreateDate = "2025-10-01 09:12:00", UpdateDate = "2025-10-02 14:30:00"
            };
        }

        [Fact]
        public void LookupByRegistNumber()
        {
            RegistrationForm found = offline.getRegistration(E, "R0002");
            Assert.Equal("山田 花子", found.Name);
            Assert.Equal(new DateTime(2025, 10, 1, 9, 12, 0), found.CreateDate);
            // An unknown registration number gives null rather than an exception.
            Assert.Null(offline.getRegistration(E, "R9999"));
        }

        [Fact]
        public void SearchByName()
        {
            DictionaryEntry item = header.getSearchHeader().Cast<DictionaryEntry>().Single(entry => (string)entry.Key == "Name");
            // "山田" matches R0001 and R0002 but not 佐藤 次郎; the numbers are sorted so result order
            // does not matter.
            RegistrationFormCollection found = offline.searchRegistration(E, header, new SearchCondition(item, "山田"));
            Assert.Equal(new[] { "R0001", "R0002" }, found.Select(f => f.RegistNumber).OrderBy(n => n));
        }

        [Fact]
        public void CheckIn()
        {
            // Checking in moves R0001 from status 1 to 3 and sets UpdateDate to a DateTime, while
            // R0002 keeps 1.
            offline.checkIn(E, "R0001");
            RegistrationForm checkedIn = offline.getRegistration(E, "R0001");
            Assert.Equal(3, checkedIn.Status);
            Assert.IsType<DateTime>(checkedIn.UpdateDate);
            Assert.Equal(1, offline.getRegistration(E, "R0002").Status);
        }

        [Fact]
        public void CheckIntoProgram()
        {
            // The condition returned holds only program 100 of sub-event 10, so Programs[0] is
            // that program; after saving, program 101 and the registration's own status stay at 1,
            // and R0002, without sub-events, gives null.
            SubEventCondition condition = offline.getSubEventConditionForUpdate(E, "R0001", 10, 100);
            condition.Programs[0].Status = 3;
            offline.checkIntoProgram(E, "R0001", condition);

            ProgramCondition program = offline.getSubEventConditionForUpdate(E, "R0001", 10, 100).Programs.Single();
            Assert.Equal(3, program.Status);
            Assert.NotNull(program.LastUpdate);
            Assert.Equal(1, offline.getSubEventConditionForUpdate(E, "R0001", 10, 101).Programs[0].Status);
            Assert.Equal(1, offline.getRegistration(E, "R0001").Status);
            Assert.Null(offline.getSubEventConditionForUpdate(E, "R0002", 10, 100));
        }

        [Fact]
        public void StoredEventReadsBack()
        {
            // Reads back what the constructor stored: the event, the header entries in the same
            // order, three registrations, sub-events 10 and 20 in order, and program times, where
            // 101's missing StartTime stays null.
            Assert.True(offline.existOfflineData(false));
            Assert.Equal("技術カンファレンス", offline.getEventInfo(false).EventName);
            Assert.Equal("200", offline.getEventInfo().MaxMembers);
            Assert.Equal(header.getHeader().Cast<DictionaryEntry>(), offline.getHeader(E, false).getHeader().Cast<DictionaryEntry>());
            Assert.Equal(3, offline.getRegistrations(E, false).Count);

            SubEventInfo info = offline.getSubEventInfo(E, false);
            Assert.Equal(new[] { 10, 20 }, info.SubeventsData.Select(s => s.SubEventId));
            SubEventProgram keynote = info.SubeventsData[0].ProgramsData.Single(p => p.ProgramId == 100);
            Assert.Equal(new DateTime(2025, 11, 20, 10, 0, 0), keynote.StartTime);
            Assert.Null(info.SubeventsData[0].ProgramsData.Single(p => p.ProgramId == 101).StartTime);
        }

        [Fact]
        public void SynchronizePayload()
        {
            // R0002 is checked in first so the payload carries its new status 3 and a LastUpdate.
            offline.checkIn(E, "R0002");
            // synchronize() は Web API に送るため、送信データを作る private メソッドを直接呼ぶ
            var entity = (SynchronizeEntity)typeof(DataSynchronizer).GetMethod("generateRequestEntity", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new DataSynchronizer(), new object[] { E });

            // The payload has one Subscription per registration, R0003 included though it had no
            // stored subscription; R0001 keeps sub-events 10 and 20, and R0003 has no LastUpdate.
            Assert.Equal(E, entity.EventId);
            Dictionary<string, Subscription> sent = entity.Subscriptions.ToDictionary(s => s.RegistNumber);
            Assert.Equal(new[] { "R0001", "R0002", "R0003" }, sent.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 10, 20 }, sent["R0001"].SubEvents.Select(s => s.Id));
            Assert.Equal(3, sent["R0002"].Status);
            Assert.NotNull(sent["R0002"].LastUpdate);
            Assert.Null(sent["R0003"].LastUpdate);
        }

        [Fact]
        public void SubscriptionsMergePerRegistration()
        {
            using (SQLiteConnection connection = new DatabaseManager().createDatabaseConnection())
            {
                // Only R0001 appears, as one entry merging its rows: programs 100 and 101 under
                // sub-event 10 and 200 under 20.
                Dictionary<string, Subscription> subscriptions = new SubscriptionsDAO(E).getSubscriptions(connection);
                Subscription subscription = Assert.Single(subscriptions.Values);
                Assert.Equal(new[] { 100, 101 }, subscription.getSubEventCondition(10).Programs.Select(p => p.Id));
                Assert.Equal(200, subscription.getSubEventCondition(20).Programs.Single().Id);
            }
        }

        [Fact]
        public void DeleteOfflineData()
        {
            // The constructor has just written the files; after deleting them and resetting, no
            // offline data and no matching database file remain.
            Assert.True(DatabaseManager.existDatabaseFiles());
            // ログイン画面の削除と同じ手順
            DatabaseManager.deleteDatabaseFiles();
            offline.reset();

            Assert.False(offline.existOfflineData(true));
            Assert.Empty(Directory.GetFiles(DatabaseManager.getDirectory(), "ConferenceER_Reception_*.db"));
        }
    }
}
