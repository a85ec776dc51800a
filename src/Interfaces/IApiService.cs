/*
 * Web service calls: downloading sectors and readings, and uploading either one reading or a
 * batch.
 */
using LecturasFENLELIODaldemex.Data;

namespace LecturasFENLELIODaldemex.Interfaces
{
    public interface IApiService 
    {
        Task<bool> SubirLectura(LecturaTable lectura);   
        Task<bool> SubirLecturas(IEnumerable<LecturaTable> listaLecturas);
        Task<IEnumerable<SectorTable>> GetSectores();
        Task<IEnumerable<LecturaTable>> GetLecturas();

    }
}
