/*
 * Local SQLite store for meter readings. None of these methods calls Setupdb. They rely on an
 * earlier Setupdb call, for example through ConfigService or SectorService, having created
 * DatabaseService.database; until then database is null and each call throws, except the count,
 * which returns 0. Every list comes back sorted by ascending Posicion.
 */
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;
using SQLite;

namespace LecturasFENLELIODaldemex.Services
{
    public class LecturaService : ILecturaService
    {
        private DatabaseService _dbService;

        public LecturaService(DatabaseService DatabaseService)
        {
            _dbService = DatabaseService;
        }
        public async Task<IEnumerable<LecturaTable>> GetAllLecturasAsync()
        {

            return await _dbService.database.Table<LecturaTable>()
                .OrderBy(p => p.Posicion).ToListAsync();
        }
        public async Task<IEnumerable<LecturaTable>> GetAllLecturasbyEstadoAsync(int estadoLectura)
        {

            return await _dbService.database.Table<LecturaTable>()
                .Where(e=>e.EstadoLectura == estadoLectura).OrderBy(p => p.Posicion).ToListAsync();
        }

        public async Task<IEnumerable<LecturaTable>> GetLecturasbySectorAsync(int IdSector)
        {

            return await _dbService.database.Table<LecturaTable>()
                .Where(s => s.IdSector == IdSector).OrderBy(p => p.Posicion).ToListAsync();
        }
        /// <summary>
        /// Keeps the sector's readings whose EstadoLectura is anything other than 1, so freshly
        /// downloaded rows, which have state 0, are included.
        /// </summary>
        public async Task<IEnumerable<LecturaTable>> GetLecturasbySectorEstadoAsync(int IdSector)
        {

            return await _dbService.database.Table<LecturaTable>()
                .Where(s => s.IdSector == IdSector && s.EstadoLectura != 1)
                .OrderBy(p => p.Posicion).ToListAsync();
        }
        /// <summary>
        /// Any exception, including a database that is not yet set up, is logged and reported as a
        /// count of 0.
        /// </summary>
        public async Task<int> GetCountLecturasbyEstado(int estadoLectura)
        {
            try
            {
                return await _dbService.database.Table<LecturaTable>().Where(e => e.EstadoLectura == estadoLectura).CountAsync();
            }
            catch (Exception)
            {

                Console.WriteLine("Error en GetCountLecturasbyEstado");
                return 0;
            }
            
        }

        /// <summary>
        /// Returns null when no row has this IdDetalle.
        /// </summary>
        public async Task<LecturaTable> GetLecturaAsync(int IdDetalle)
        {
            return await _dbService.database.Table<LecturaTable>().
                Where(x => x.IdDetalle == IdDetalle).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Chooses the action by key value: an IdDetalle above 0 updates, and 0 or below inserts.
        /// An update matching no row changes nothing, so a reading with IdDetalle 5 that was never
        /// stored is not added by this call.
        /// </summary>
        public async Task<bool> AddUpdateLecturaAsync(LecturaTable lecturaTable)
        {

            if (lecturaTable.IdDetalle>0)
            {
                await _dbService.database.UpdateAsync(lecturaTable);
            }
            else
            {
                await _dbService.database.InsertAsync(lecturaTable);
            }
            
            return true;
        }

        /// <summary>
        /// Always inserts, so a duplicate IdDetalle breaks the primary key and the exception
        /// reaches the caller.
        /// </summary>
        public async Task<bool> AddLecturaAsync(LecturaTable lecturaTable)
        {

           
                await _dbService.database.InsertAsync(lecturaTable);
            

            return true;
        }

        /// <summary>
        /// Removes every reading and returns the number of rows deleted.
        /// </summary>
        public async Task<int> DeleteLecturasAsync()
        {
            return await _dbService.database.DeleteAllAsync<LecturaTable>();
        }
    }
}
