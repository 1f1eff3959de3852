/*
 * Gives each test its own SQLite file and points the process-wide database path at it, which is
 * why tests run one at a time. Create also clears AppMode and AppServiceMode state and builds the
 * schema. Dispose clears pooled connections before deleting the file.
 */
using System;
using System.IO;
using Telrilor.Caisse.Desktop.Common;
using Telrilor.Caisse.Desktop.Infrastructure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telrilor.Caisse.Tests
{
    /// <summary>A fresh SQLite file for one test: SqliteBootstrap points at it until disposed.</summary>
    public sealed class TestDb : IDisposable
    {
        public string Path { get; private set; }

        public static TestDb Create()
        {
            var db = new TestDb { Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "caisse-test-" + Guid.NewGuid().ToString("N") + ".db") };
            SqliteBootstrap.DatabasePath = db.Path;
            AppMode.Invalidate();
            AppServiceMode.Invalidate();
            var r = SqliteBootstrap.EnsureCreated();
            Assert.True(r.Success, r.Message);
            return db;
        }

        public void Dispose()
        {
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            try { File.Delete(Path); } catch { }
        }
    }
}
