using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace Admintool
{
    /// <summary>
    /// The database enforces this unique index, so a duplicate nickname fails only when SaveChanges
    /// runs, not when the value is assigned.
    /// </summary>
    [Index(nameof(Nickname), IsUnique = true)] // Hier wird der Index für den Nickname definiert
    public class Spieler
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(255)]
        public string Nickname { get; set; }

        public string Vorname { get; set; }

        public string Name { get; set; }

        public int Fk_Spielgruppe { get; set; }

        public DateTime Created { get; set; }

        /// <summary>
        /// This stays null until UpdateSpieler runs for the first time.
        /// </summary>
        public DateTime? Updated { get; set; } // Verwende ein nullable DateTime Typ

        public bool Deleted { get; set; }
    }
}
