/*
 * SQLite row for one meter reading, keyed by IdDetalle, which holds the server's codDetalle.
 * ApiService fills it from downloads, and LecturaService stores it and queries it by sector and by
 * EstadoLectura.
 */
using SQLite;

namespace LecturasFENLELIODaldemex.Data
{
    public class LecturaTable
    {
        [PrimaryKey]
        public int IdDetalle { get; set; }
        public int IdSector { get; set; }
        public int IdPaja { get; set; }
        public string Nombre { get; set; }
        public string Medidor { get; set; }
        public int Posicion { get; set; }
        public int Anterior { get; set; }
        public int Actual { get; set; }
        public int Consumo { get; set; }
        public DateTime Fecha { get; set; }
        public int Promedio { get; set; }
        public string Latitud { get; set; }
        public string Longitud { get; set; }
        public string EstadoMedidor { get; set; }
        /// <summary>
        /// LecturaService.GetLecturasbySectorEstadoAsync leaves out rows whose value here is 1.
        /// </summary>
        public int EstadoLectura { get; set; }
    }
}
