/*
 * Local sector store: add a sector, look one up by id, list all sectors and delete all of them.
 */
using LecturasFENLELIODaldemex.Data;

namespace LecturasFENLELIODaldemex.Interfaces
{
    public interface ISectorService
    {
        Task<bool> AddUpdateSectorAsync(SectorTable sectorTable);
        Task<SectorTable> GetSectorAsync(int Idsector);
        Task<IEnumerable<SectorTable>> GetAllSectoresAsync();
        Task<int> DeleteSectoresAsync();
    }
}
