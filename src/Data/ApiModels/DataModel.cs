/*
 * Shapes of the readings web service's JSON. RootModel wraps a status flag, a message, an error
 * list and the DataModel rows; ApiService maps each row to and from LecturaTable.
 */
namespace LecturasFENLELIODaldemex.Data.ApiModels
{
    /// <summary>
    /// System.Text.Json matches JSON keys to these lowercase property names case-sensitively by
    /// default, so renaming a property stops that key from being read.
    /// </summary>
    public class DataModel
    {
        public int idAcueducto { get; set; }
        public int codDetalle { get; set; }
        public int codSector { get; set; }
        public int codPersona { get; set; }
        public int posicion { get; set; }
        public string medidor { get; set; }
        public DateTime fecLectura { get; set; }
        public int lectAnterior { get; set; }
        public int lectActual { get; set; }
        public string nombre { get; set; }
        public int paja { get; set; }
        public int promedio { get; set; }

    }
    public class RootModel
    {
        public bool success { get; set; }
        public string message { get; set; }
        public List<object> errors { get; set; }
        public List<DataModel> data { get; set; }
    }

}
