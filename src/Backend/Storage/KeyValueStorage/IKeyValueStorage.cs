/*
 * Flat string key-value store whose writes, in the shown implementations, become persistent only
 * through Save.
 */
namespace Sydenor.Backend.Storage.KeyValueStorage
{
    public interface IKeyValueStorage
    {
        void DeleteKey(string key);
        string GetString(string key);
        bool HasKey(string key);
        void Save();
        void SetString(string key, string value);
    }
}
