/*
 * Local reading store: insert or update, lookup by IdDetalle, lists filtered by sector or
 * EstadoLectura, a count per EstadoLectura, and clearing every row.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LecturasFENLELIODaldemex.Data;

namespace LecturasFENLELIODaldemex.Interfaces
{
    public interface ILecturaService
    {
        Task<bool> AddUpdateLecturaAsync(LecturaTable lecturaTable);
        Task<bool> AddLecturaAsync(LecturaTable lecturaTable);
        Task<LecturaTable> GetLecturaAsync(int IdDetalle);
        Task<IEnumerable<LecturaTable>> GetAllLecturasAsync();
        Task<IEnumerable<LecturaTable>> GetAllLecturasbyEstadoAsync(int estadoLectura);
        Task<IEnumerable<LecturaTable>> GetLecturasbySectorAsync(int IdSector);
        /// <summary>
        /// There is no state parameter; the implementation leaves out rows whose EstadoLectura is
        /// 1.
        /// </summary>
        Task<IEnumerable<LecturaTable>> GetLecturasbySectorEstadoAsync(int IdSector);
        Task<int> GetCountLecturasbyEstado(int estadoLectura);
        Task<int> DeleteLecturasAsync();

    }
}
