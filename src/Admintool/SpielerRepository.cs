/*
 * Wraps one GamestatsDbContext that lives as long as the repository and serves every read and
 * write the window makes. Reads load whole tables or views with ToList. Writes go through
 * SaveChanges, which flushes all tracked changes at once, not only the entity passed in.
 * AddSpieler and SaveChanges catch failed saves and undo them there, so a rejected change is not
 * sent again with the next save.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace Admintool
{
    public class SpielerRepository
    {
        private readonly GamestatsDbContext _context;

        public event EventHandler SpielerListeGeaendert;

        public SpielerRepository()
        {
            _context = new GamestatsDbContext();
            // Creates the database and its tables when the file does not exist yet; an existing
            // database is left as it is.
            _context.Database.EnsureCreated(); // Hier wird sichergestellt, dass die Datenbank und Tabellen existieren
        }

        public void AddSpieler(Spieler spieler)
        {
            // Set in memory before the insert, so the stored timestamp is the machine's local
            // time.
            spieler.Created = DateTime.Now;
            _context.Spieler.Add(spieler);
            try
            {
                _context.SaveChanges();
            }
            catch (Exception)
            {
                // Detaching drops the rejected insert from tracking; without it, every later
                // SaveChanges would retry the same row and fail again.
                _context.Entry(spieler).State = EntityState.Detached;
                MessageBox.Show("Beim Speichern der Spielerliste ist ein Fehler aufgetreten. Bitte erneuern Sie die Ansicht der Tabelle 'Spieler' und versuchen es noch einmal.");
            }
            // Raised after failures too, so the grid is rebound and no longer shows the detached
            // player.
            OnSpielerListeGeaendert();
        }

        public List<Spieler> GetAlleSpieler()
        {
            return _context.Spieler.ToList();
        }

        public Spieler GetSpielerById(int playerId)
        {
            return _context.Spieler.FirstOrDefault(s => s.Id == playerId);
        }

        public void UpdateSpieler(Spieler spieler)
        {
            spieler.Updated = DateTime.Now;
            // Update marks every property as modified, so the full row is written, not only the
            // changed columns.
            _context.Spieler.Update(spieler);
            _context.SaveChanges();
        }

        public void DeleteSpieler(int playerId)
        {
            var spieler = _context.Spieler.FirstOrDefault(s => s.Id == playerId);
            // An unknown id is ignored, with no save and no error.
            if (spieler != null)
            {
                _context.Spieler.Remove(spieler);
                _context.SaveChanges();
            }
        }

        public void SaveChanges()
        {
            try
            {
                _context.SaveChanges();
            }
            catch (DbUpdateException ex)
            {
                // Die abgelehnten Änderungen werden verworfen, sonst gingen sie mit dem nächsten
                // Speichern (auch beim Löschen) erneut hinaus.
                foreach (var entry in ex.Entries)
                {
                    entry.Reload();
                }
                if (ex.InnerException is SqliteException sqliteEx)
                {
                    if (sqliteEx.SqliteErrorCode == 19) // Fehlercode für Unique-Constraint-Verletzung
                    {
                        Console.WriteLine("Eintrag mit diesem Nickname existiert bereits.");
                        MessageBox.Show("Bitte ändern Sie den Nickname. Er existiert bereits. \nDie Änderungen werden nicht gespeichert");
                    }
                    else
                    {
                        Console.WriteLine("SQLite Fehler: " + sqliteEx.Message);
                        MessageBox.Show("SQLite Fehler: " + sqliteEx.Message + "\nDie Änderungen werden nicht gespeichert");
                    }
                }
                else
                {
                    Console.WriteLine("DbUpdateException: " + ex.Message);
                    MessageBox.Show("DbUpdateException: " + ex.Message + "\nDie Änderungen werden nicht gespeichert");
                }
            }
        }

        protected virtual void OnSpielerListeGeaendert()
        {
            // The null check lets the event be raised before any window has subscribed.
            SpielerListeGeaendert?.Invoke(this, EventArgs.Empty);
        }

        // Methode zur Abfrage aller Sessions
        public List<Sessiontable> GetAlleSessions()
        {
            return _context.Sessiontable.ToList();
        }

        // Methode zur Abfrage aller Spieltypen
        public List<Spieltyp> GetAlleSpieltyp()
        {
            return _context.Spieltyp.ToList();
        }

        /// <summary>
        /// The view types are keyless, so their rows can only be read and cannot be saved through
        /// the context.
        /// </summary>
        public List<HeaderResultView> GetAlleHeaderResultView()
        {
            return _context.HeaderResultView.ToList();
        }

        public List<SoloResultView> GetAlleSoloResultView()
        {
            return _context.SoloResultView.ToList();
        }
    }

    /// <summary>
    /// Holds rows of the HeaderResult view; Result is nullable, so a missing value maps to null
    /// instead of failing.
    /// </summary>
    public class HeaderResultView
    {
        public string Gamesession { get; set; }
        public string Spieler { get; set; }
        public int? Result { get; set; }
    }

    public class SoloResultView
    {
        public string Gamesession { get; set; }
        public int? Ergebnis { get; set; }
        public string Spielnummer { get; set; }
        public string Playername { get; set; }
    }
}
