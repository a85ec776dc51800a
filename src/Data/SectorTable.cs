/*
 * SQLite row for one sector, which SectorService lists by ascending Pos.
 */
using SQLite;

namespace LecturasFENLELIODaldemex.Data
{
    public class SectorTable
    {
        public int IdSector { get; set; }
        public string Nombre { get; set; }

        public int Pos { get; set; }
    }
}
