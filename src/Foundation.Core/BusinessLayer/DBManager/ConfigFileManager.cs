/*
 * Holds at most one ConfigFile, stored as JSON under the single key "ConfigFile" in the shared
 * foundation store. Saving overwrites the previous one and deleting removes it.
 */
using Foundation.Core.BusinessLayer.DataStructures;

namespace Foundation.Core.BusinessLayer.DBManager
{
    public interface IConfigFileManager
    {
        ConfigFile GetConfigFile();
        void SaveConfigFile(ConfigFile configFile);
        void DeleteConfigFile();
    }

    /// <summary>
    /// The configuration last read from the paired hearing aids, kept in the foundation store.
    /// </summary>
    public class ConfigFileManager : IConfigFileManager
    {
        private const string Key = "ConfigFile";
        private readonly FoundationDataBase _dataBase;

        public ConfigFileManager(FoundationDataBase dataBase)
        {
            _dataBase = dataBase;
        }

        public ConfigFile GetConfigFile()
        {
            // Returns null when nothing has been saved yet, or after DeleteConfigFile.
            return _dataBase.Get<ConfigFile>(Key);
        }

        public void SaveConfigFile(ConfigFile configFile)
        {
            _dataBase.Set(Key, configFile);
        }

        public void DeleteConfigFile()
        {
            // Deleting when nothing is stored changes nothing.
            _dataBase.Remove(Key);
        }
    }
}
