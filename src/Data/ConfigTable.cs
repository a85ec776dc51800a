/*
 * SQLite settings row. ApiService reads the row with Id 1 and sends its Codigo as idAcueducto.
 */
using SQLite;

namespace LecturasFENLELIODaldemex.Data
{
    public class ConfigTable
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int Codigo { get; set; }
        public string Usuario { get; set; }
        public string Clave { get; set; }

    }
}
