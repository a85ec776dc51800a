/*
 * Keeps the app settings in the SQLite ConfigTable. GetConfigAsync first makes sure the database
 * is set up, then returns the row for the given Id, creating a default row when none exists. The
 * add and update methods write straight through and return true once the write completes.
 */
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;

namespace LecturasFENLELIODaldemex.Services
{
    public class ConfigService : IConfigRepository
    {
        private DatabaseService _dbService;

        public ConfigService(DatabaseService DatabaseService)
        {
            _dbService = DatabaseService;
        }
        public async Task<ConfigTable> GetConfigAsync(int Id)
        {

            await _dbService.Setupdb();
            var config = await _dbService.database.Table<ConfigTable>().
                Where(x => x.Id == Id).FirstOrDefaultAsync();

            // A missing row is created with Codigo 0 and an empty Usuario and Clave, then read
            // back, so the first call on a fresh install yields that default.
            if (config == null)
            {
                var newConfig = new ConfigTable();
                newConfig.Id = 1;
                newConfig.Codigo = 0;
                newConfig.Usuario = "";
                newConfig.Clave = "";
                await AddConfigAsync(newConfig);
                
                config = await _dbService.database.Table<ConfigTable>().
                    Where(x => x.Id == Id).FirstOrDefaultAsync();
            }


            return config;
        }
        /// <summary>
        /// Matches the row by its Id primary key. Only GetConfigAsync calls Setupdb, so it must
        /// have run before this method.
        /// </summary>
        public async Task<bool> UpdateConfigAsync(ConfigTable configTable)
        {
            await _dbService.database.UpdateAsync(configTable);

            return true;
        }

        public async Task<bool> AddConfigAsync(ConfigTable configTable)
        {
            await _dbService.database.InsertAsync(configTable);

            return true;
        }
    }
}
