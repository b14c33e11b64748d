/*
 * Tests the SpielerRepository queries against a small SQLite database that each test builds anew
 * from gamestats.sql. The constructor points HOME at a fresh temporary folder, creates the schema
 * and inserts one game type, two sessions, two players and four results, and Dispose undoes all of
 * it. The helpers Sql and Wert each open their own unpooled connection per statement, so seeding
 * and checks go straight to the file and not through the repository. Every expected value in the
 * tests follows from that seed data.
 */
using Microsoft.Data.Sqlite;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Admintool.Tests
{
    /// <summary>
    /// Jeder Test legt unter einem eigenen HOME die Datei gamestats/gamestats.sqlite aus
    /// gamestats.sql an. Da HOME prozessweit gilt, laufen alle Tests in einer Collection.
    /// </summary>
    [Collection("HOME")]
    public class SpielerRepositoryTests : IDisposable
    {
        /// <summary>
        /// Saved so that Dispose can put HOME back for the tests that run later in the same
        /// process.
        /// </summary>
        private readonly string _altesHome = Environment.GetEnvironmentVariable("HOME");
        /// <summary>
        /// A GUID folder per instance; xUnit builds a new instance for each test, so no two tests
        /// share a database file.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "admintool-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _datenbank;

        public SpielerRepositoryTests()
        {
            _datenbank = Path.Combine(_home, "gamestats", "gamestats.sqlite");
            Directory.CreateDirectory(Path.GetDirectoryName(_datenbank));
            // HOME is set after the folder exists and before the schema is loaded or any test
            // creates a repository.
            Environment.SetEnvironmentVariable("HOME", _home);

            // Datenbank aus der Schemadatei anlegen, die neben den Tests liegt
            Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gamestats.sql")));

            // Game type 1 is the value Sitzung writes into Fk_Spieltyp for both sessions.
            Sql("INSERT INTO Spieltyp (Id, Bezeichnung) VALUES (@id, @b)", ("@id", 1), ("@b", "Doppelkopf"));
            Sitzung(1, "Abend 1");
            Sitzung(2, "Abend 2");
            Spieler(1, "Anna");
            Spieler(2, "Bert");
            // Rows are session, player, game number and points: session 1 gives Anna 10 + 5 = 15
            // and Bert -3, and session 2 gives Bert 7, which are the sums the header view test
            // expects.
            Ergebnis(1, 1, 1, 10);
            Ergebnis(1, 1, 2, 5);
            Ergebnis(1, 2, 1, -3);
            Ergebnis(2, 2, 1, 7);
        }

        public void Dispose()
        {
            // The test's own connections skip the pool, so this releases pooled connections opened
            // by other code, which could otherwise keep the file open while Directory.Delete runs.
            SqliteConnection.ClearAllPools();
            // HOME is restored before the delete, so it is back even if deleting the folder
            // throws.
            Environment.SetEnvironmentVariable("HOME", _altesHome);
            Directory.Delete(_home, true);
        }

        [Fact]
        public void GetAlleSpieler_liefert_die_eingefuegten_Spieler()
        {
            var spieler = new SpielerRepository().GetAlleSpieler();

            // Sorted because the test does not rely on the order the repository returns.
            Assert.Equal(new[] { "Anna", "Bert" }, spieler.Select(s => s.Nickname).OrderBy(n => n));
        }

        [Fact]
        public void DeleteSpieler_loescht_bekannte_Id_und_ignoriert_unbekannte()
        {
            var repository = new SpielerRepository();

            // An unknown id must neither throw nor remove anything, so the count stays at the two
            // seeded players.
            repository.DeleteSpieler(99);
            Assert.Equal(2L, Wert("SELECT COUNT(*) FROM Spieler"));

            repository.DeleteSpieler(1);
            // The row itself must be gone, not merely flagged through the Deleted column.
            Assert.Equal(0L, Wert("SELECT COUNT(*) FROM Spieler WHERE Id = 1"));
            Assert.Equal(1L, Wert("SELECT COUNT(*) FROM Spieler"));
        }

        [Fact]
        public void GetAlleSessions_liefert_die_Sitzungen()
        {
            // Ordered by Id, so sessions[1] is session 2, whose Created value Sitzung derived from
            // id 2.
            var sessions = new SpielerRepository().GetAlleSessions().OrderBy(s => s.Id).ToList();

            Assert.Equal(new[] { "Abend 1", "Abend 2" }, sessions.Select(s => s.Name));
            Assert.All(sessions, s => Assert.Equal(1, s.Fk_Spieltyp));
            Assert.Equal(new DateTime(2024, 1, 2, 20, 0, 0), sessions[1].Created);
        }

        [Fact]
        public void GetAlleSpieltyp_liefert_die_Spieltypen()
        {
            var spieltyp = Assert.Single(new SpielerRepository().GetAlleSpieltyp());

            Assert.Equal("Doppelkopf", spieltyp.Bezeichnung);
        }

        [Fact]
        public void GetAlleHeaderResultView_summiert_je_Sitzung_und_Spieler()
        {
            var zeilen = new SpielerRepository().GetAlleHeaderResultView()
                .Select(z => $"{z.Gamesession}|{z.Spieler}|{z.Result}").OrderBy(z => z);

            // There is one row per session and player with the points summed, so Anna's two games
            // in session 1 appear as a single row.
            Assert.Equal(new[] { "Abend 1|Anna|15", "Abend 1|Bert|-3", "Abend 2|Bert|7" }, zeilen);
        }

        [Fact]
        public void GetAlleSoloResultView_liefert_eine_Zeile_je_Ergebnis()
        {
            var zeilen = new SpielerRepository().GetAlleSoloResultView()
                .Select(z => $"{z.Gamesession}|{z.Playername}|{z.Spielnummer}|{z.Ergebnis}").OrderBy(z => z);

            // Unlike the header view, each Ergebnis row stays separate, so Anna has two rows for
            // session 1.
            Assert.Equal(new[] { "Abend 1|Anna|1|10", "Abend 1|Anna|2|5", "Abend 1|Bert|1|-3", "Abend 2|Bert|1|7" }, zeilen);
        }

        [Fact]
        public void UpdateSpieler_setzt_Updated_und_speichert()
        {
            var repository = new SpielerRepository();
            var spieler = repository.GetSpielerById(2);
            spieler.Vorname = "Berta";
            var vorher = DateTime.Now;

            repository.UpdateSpieler(spieler);

            // Updated must be set on the passed object as well as in the row, to a time between
            // the two clock readings.
            Assert.InRange(spieler.Updated.Value, vorher, DateTime.Now);
            Assert.Equal("Berta", Wert("SELECT Vorname FROM Spieler WHERE Id = 2"));
            Assert.NotNull(Wert("SELECT Updated FROM Spieler WHERE Id = 2"));
        }

        [Fact]
        public void Nickname_ist_eindeutig()
        {
            // A second player named Anna must be refused by SQLite itself; 19 is SQLite's
            // constraint error code.
            var fehler = Assert.Throws<SqliteException>(() => Spieler(3, "Anna"));

            Assert.Equal(19, fehler.SqliteErrorCode);
        }

        private void Sitzung(int id, string name)
        {
            // The day of Created is built from id as a single digit, so this helper gives valid
            // values only for ids 1 to 9.
            Sql("INSERT INTO Sessiontable (Id, Name, Fk_Spieltyp, Created) VALUES (@id, @name, 1, @created)",
                ("@id", id), ("@name", name), ("@created", $"2024-01-0{id} 20:00:00"));
        }

        private void Spieler(int id, string nickname)
        {
            // Every seeded player belongs to group 1 and starts with Deleted set to 0.
            Sql("INSERT INTO Spieler (Id, Nickname, Fk_Spielgruppe, Created, Deleted) VALUES (@id, @nick, 1, @created, 0)",
                ("@id", id), ("@nick", nickname), ("@created", "2024-01-01 18:00:00"));
        }

        private void Ergebnis(int session, int spieler, int spielnummer, int punkte)
        {
            Sql("INSERT INTO Ergebnis (Fk_Session, Fk_Spieler, Spielnummer, Punkte) VALUES (@session, @spieler, @nr, @punkte)",
                ("@session", session), ("@spieler", spieler), ("@nr", spielnummer), ("@punkte", punkte));
        }

        /// <summary>
        /// Opens a fresh connection for each statement and binds the name and value pairs with
        /// AddWithValue.
        /// </summary>
        private void Sql(string sql, params (string Name, object Wert)[] parameter)
        {
            using var verbindung = Verbindung();
            using var befehl = verbindung.CreateCommand();
            befehl.CommandText = sql;
            foreach (var (name, wert) in parameter)
            {
                befehl.Parameters.AddWithValue(name, wert);
            }
            befehl.ExecuteNonQuery();
        }

        private object Wert(string sql)
        {
            using var verbindung = Verbindung();
            using var befehl = verbindung.CreateCommand();
            befehl.CommandText = sql;
            var wert = befehl.ExecuteScalar();
            // SQL NULL arrives as DBNull and is turned into null so that Assert.NotNull applies;
            // COUNT results arrive as long, which is why the tests compare with 2L and 0L.
            return wert is DBNull ? null : wert;
        }

        private SqliteConnection Verbindung()
        {
            // Ohne Pool, damit keine Verbindung die Datei nach dem Test offen hält
            var verbindung = new SqliteConnection("Data Source=" + _datenbank + ";Pooling=False");
            verbindung.Open();
            return verbindung;
        }
    }
}
