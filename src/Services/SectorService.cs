/*
 * Local SQLite store for sectors. The add and list methods call Setupdb first, so either can be
 * the first database access; lookup and delete assume Setupdb has already run.
 */
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;

namespace LecturasFENLELIODaldemex.Services
{
    public class SectorService : ISectorService
    {
        private DatabaseService _dbService;

        public SectorService(DatabaseService DatabaseService)
        {
            _dbService = DatabaseService;
        }
        /// <summary>
        /// Always inserts. SectorTable declares no primary key, so adding the same sector twice
        /// stores two rows unless DeleteSectoresAsync clears the table before a new download.
        /// </summary>
        public async Task<bool> AddUpdateSectorAsync(SectorTable sectorTable)
        {
            await _dbService.Setupdb();
            await _dbService.database.InsertAsync(sectorTable);

            return true;
        }
        /// <summary>
        /// Sorted by Pos, which holds the server's posicion.
        /// </summary>
        public async Task<IEnumerable<SectorTable>> GetAllSectoresAsync()
        {
            await _dbService.Setupdb();
            return await _dbService.database.Table<SectorTable>()
                .OrderBy(x=>x.Pos).ToListAsync();
        }

        public async Task<SectorTable> GetSectorAsync(int Idsector)
        {
            return await _dbService.database.Table<SectorTable>().
                Where(x => x.IdSector == Idsector).FirstOrDefaultAsync();
        }

        public async Task<int> DeleteSectoresAsync()
        {
            return await _dbService.database.DeleteAllAsync<SectorTable>();
        }
    }
}
