/*
 * Shapes of the GetSectores response: SectorRootModel wraps the status fields and the SectorModel
 * rows that ApiService turns into SectorTable.
 */
using System.Collections.Generic;

namespace LecturasFENLELIODaldemex.Data.ApiModels
{
    public class SectorModel
    {
        public int codSector { get; set; }
        public string nombre { get; set; }
        public int posicion { get; set; }
    
    }
    public class SectorRootModel
    {
        public bool success { get; set; }
        public string message { get; set; }
        public List<object> errors { get; set; }
        public List<SectorModel> data { get; set; }
    }
}
