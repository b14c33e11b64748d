using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;
using System.IO;

namespace Admintool
{
    public class GamestatsDbContext : DbContext
    {
        public DbSet<Spieler> Spieler { get; set; }
        public DbSet<Sessiontable> Sessiontable { get; set; }
        public DbSet<Spieltyp> Spieltyp { get; set; }
        public DbSet<HeaderResultView> HeaderResultView { get; set; }
        public DbSet<SoloResultView> SoloResultView { get; set; }

        /// <summary>
        /// The database file lives in the user's profile under gamestats/gamestats.sqlite, so each
        /// Windows user works on their own copy.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Hole das Benutzerverzeichnis und konstruiere den Pfad zur SQLite-Datenbank
            string databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "gamestats", "gamestats.sqlite");

            // Registriere den SQLite-Provider und setze den Verbindungsstring
            optionsBuilder.UseSqlite("Data Source=" + databasePath);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Konfiguriere die Ansicht als schlüssellos
            modelBuilder.Entity<HeaderResultView>(entity =>
            {
                // Keyless entities are never tracked, so rows from this view are read-only and
                // SaveChanges never writes them.
                entity.HasNoKey();
                // ToView maps onto an existing view, so EnsureCreated does not create it and the
                // view must already be in the database file.
                entity.ToView("HeaderResult"); // Gib den tatsächlichen Namen der Ansicht an
            });

            modelBuilder.Entity<SoloResultView>(entity =>
            {
                entity.HasNoKey();
                entity.ToView("SoloResults"); // Gib den tatsächlichen Namen der Ansicht an
            });

            base.OnModelCreating(modelBuilder);
        }
    }
}
