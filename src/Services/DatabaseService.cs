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
        private readonly SemaphoreSlim _setup = new SemaphoreSlim(1, 1);

        public DatabaseService(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// Runs only once; a call made while it runs waits until the tables exist, and later calls
        /// return right away.
        /// </summary>
        public async Task Setupdb()
        {
            await _setup.WaitAsync();
            try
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
            finally
            {
                _setup.Release();
            }
        }
    }
}
