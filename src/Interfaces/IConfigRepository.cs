/*
 * Reads, adds and updates the stored settings row, looked up by its Id.
 */
using LecturasFENLELIODaldemex.Data;

namespace LecturasFENLELIODaldemex.Interfaces
{
    public interface IConfigRepository
    {
        Task<bool> UpdateConfigAsync(ConfigTable configTable);
        Task<ConfigTable> GetConfigAsync(int Id);
        Task<bool> AddConfigAsync(ConfigTable configTable);


    }
}
