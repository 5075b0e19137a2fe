/*
 * Key-value store of strings held in an in-memory dictionary, optionally backed by a JSON file.
 * The file is read once in the constructor and written only by Save, so SetString and DeleteKey
 * change memory alone until Save runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AiUnity.NLog.Core;
using fastJSON;
using PeldaRia.Logging;

namespace Sydenor.Backend.Storage.KeyValueStorage
{
    public class DictionaryValueStorage : IKeyValueStorage
    {
        private static readonly NLogger log = SydenorLogger.GetLogger();

        protected Dictionary<string, string> keyValues = new Dictionary<string, string>();
        private string filePath;

        public DictionaryValueStorage(string filePath = null)
        {
            this.filePath = filePath;
            // A null, empty or nonexistent path leaves the dictionary empty; a file that cannot be
            // read or parsed is logged and also leaves it empty, since the assignment is skipped
            // when parsing throws.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    string json = File.ReadAllText(filePath);
                    keyValues = JSON.ToObject<Dictionary<string, string>>(json);
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "cannot read user setting data from keyvalue json file");
                }
            }
        }

        public void DeleteKey(string key)
        {
            if (this.keyValues.ContainsKey(key))
            {
                this.keyValues.Remove(key);
            }
        }

        /// <summary>
        /// Returns null for an absent key, the same as for a key stored with a null value.
        /// </summary>
        public string GetString(string key)
        {
            if (this.keyValues.ContainsKey(key))
            {
                return this.keyValues[key];
            }
            return null;
        }

        public bool HasKey(string key) => this.keyValues.ContainsKey(key);

        public virtual void Save()
        {
            // Without a file path this does nothing, so the data lasts only as long as the object.
            if (!string.IsNullOrEmpty(this.filePath))
            {
                string json = JSON.ToJSON(this.keyValues);
                File.WriteAllText(this.filePath, json);
            }
        }

        public void SetString(string key, string value) => this.keyValues[key] = value;
    }
}
