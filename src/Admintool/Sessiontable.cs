using System;

namespace Admintool
{
    /// <summary>
    /// Eine Spielsitzung; ihr Name erscheint in den Ansichten als Gamesession.
    /// </summary>
    public class Sessiontable
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Fk_Spieltyp { get; set; }

        public DateTime Created { get; set; }
    }
}
