/*
 * Variant of the dictionary store that keeps the whole dictionary as one JSON string under a
 * single Unity PlayerPrefs entry instead of a file. It loads that entry once when constructed and
 * rewrites it on each Save.
 */
using System;
using System.Collections.Generic;
using AiUnity.NLog.Core;
using Caliburn.Micro;
using fastJSON;
using PeldaRia.Logging;
using UnityEngine;

namespace Sydenor.Backend.Storage.KeyValueStorage
{
    public class PlayPrefsValueStorage : DictionaryValueStorage
    {
        private const string DataRootName = "data_root";

        private static readonly NLogger log = SydenorLogger.GetLogger();

        public PlayPrefsValueStorage() : base()
        {
            if (PlayerPrefs.HasKey(DataRootName))
            {
                try
                {
                    string json = PlayerPrefs.GetString(DataRootName);
                    this.keyValues = JSON.ToObject<Dictionary<string, string>>(json);
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "cannot read storage data from playperfs");
                }
            }
        }

        private void SaveDataOnUIThread(string data)
        {
            PlayerPrefs.SetString(DataRootName, data);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Serializes here, so the queued write holds the contents as of this call, then does the
        /// PlayerPrefs write on the UI thread, where Unity's PlayerPrefs API is meant to be used;
        /// the write finishes some time after Save returns.
        /// </summary>
        public override void Save()
        {
            string data = JSON.ToJSON(this.keyValues);
            Execute.BeginOnUIThread(() => { SaveDataOnUIThread(data); });
        }
    }
}
