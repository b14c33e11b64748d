namespace Admintool
{
    /// <summary>
    /// Die Art des Spiels, auf die eine Sitzung über Fk_Spieltyp verweist.
    /// </summary>
    public class Spieltyp
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }
    }
}
