/*
 * Checks that LinqUtils creates each offline table type in an in-memory SQLite database in a form
 * LINQ to SQL can write and read back, and that DeleteTable drops it again.
 */
using System;
using System.Collections;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;
using ConferenceER_Reception.Utils;
using Xunit;

namespace ConferenceER_Reception.Tests
{
    public class LinqUtilsTests
    {
        [Theory]
        [InlineData(typeof(OfflineDataTable.TEventInfo))]
        [InlineData(typeof(OfflineDataTable.TRegistration))]
        [InlineData(typeof(OfflineDataTable.TSubevent))]
        [InlineData(typeof(OfflineDataTable.TProgram))]
        [InlineData(typeof(OfflineDataTable.TProgramRegistration))]
        [InlineData(typeof(OfflineDataTable.THeader))]
        public void TableRoundTrips(Type type)
        {
            // A :memory: database lives only while this connection stays open, so every step
            // shares the one connection.
            using (var connection = new SQLiteConnection("Data Source=:memory:").OpenAndReturn())
            using (var cmd = new SQLiteCommand(connection))
            {
                LinqUtils.CreateTable(cmd, type, null);
                // 2 回目も失敗しない (起動のたびに作成する)
                LinqUtils.CreateTable(cmd, type, null);

                using (var context = new DataContext(connection))
                {
                    context.GetTable(type).InsertOnSubmit(Activator.CreateInstance(type));
                    context.SubmitChanges();
                }
                // A second DataContext has none of the first one's tracked objects, so the row it
                // finds comes from the database.
                using (var context = new DataContext(connection))
                {
                    Assert.Single(((IEnumerable)context.GetTable(type)).Cast<object>());
                }

                LinqUtils.DeleteTable(cmd, type);
                // With the only table dropped, sqlite_master lists no tables; COUNT(*) comes back
                // as a long, hence 0L.
                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                Assert.Equal(0L, cmd.ExecuteScalar());
            }
        }
    }
}
