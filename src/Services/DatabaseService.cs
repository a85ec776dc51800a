using LecturasFENLELIODaldemex.Data;
using SQLite;

namespace LecturasFENLELIODaldemex.Services
{
    /// <summary>
    /// Holds the single SQLite connection that every repository shares.
    /// </summary>
    public class DatabaseService
    {
        public SQLiteAsyncConnection database;
        private string _dbPath;

        public DatabaseService(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// Runs only once; later calls return right away while the connection is set.
        /// </summary>
        public async Task Setupdb()
        {
            if (database != null)
                return;            
            // The second argument makes SQLite-net store DateTime values as ticks.
            database = new SQLiteAsyncConnection(_dbPath, true);
                       
            // CreateTableAsync also adds missing columns to tables that already exist.
            await database.CreateTableAsync<ConfigTable>();
            await database.CreateTableAsync<SectorTable>();
            await database.CreateTableAsync<LecturaTable>();
        }
    }
}
