/*
 * Adds JSON object saving and loading to any storage manager by serializing with fastJSON and
 * passing the strings through SaveString and LoadString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using AiUnity.NLog.Core;
using fastJSON;
using Sydenor.Backend.Settings;
using PeldaRia;
using PeldaRia.Logging;

namespace Sydenor.Backend.Storage
{
    [SuppressMessage("ReSharper", "MergeSequentialChecksWithOrPattern")]
    [SuppressMessage("ReSharper", "MergeConditionalExpression")]
    public static class StorageManagerExtension
    {
        private static NLogger log = SydenorLogger.GetLogger();

        /// <summary>
        /// Read once when the class is first used, so later configuration changes do not alter the
        /// JSON layout.
        /// </summary>
        private static bool niceJson = AppConfig.StorageNiceJson;

        public static void SaveJson<T>(this IStorageManager storage, string key, T obj, bool saveType = false)
        {
            // A default value is passed on as null, which StorageManager treats as a delete;
            // LoadJson returns default(T) for an absent key, so saving 0 for an int reads back as
            // 0.
            if (EqualityComparer<T>.Default.Equals(obj, default(T)))
            {
                storage.SaveString(key, null);
                return;
            }

            string json;
            try
            {
                var parameters = fastJSONConfigurer.GetParameters(saveType);
                json = niceJson ? JSON.ToNiceJSON(obj, parameters) : JSON.ToJSON(obj, parameters);
            }
            catch (Exception e)
            {
                // On a serialization error nothing is written, so the previously stored value
                // stays.
                log.Error(e, $"Error serializing {typeof(T)} key: {key}");
                return;
            }

            storage.SaveString(key, json);
        }

        public static T LoadJson<T>(this IStorageManager storage, string key)
        {
            var json = storage.LoadString(key);
            if (string.IsNullOrEmpty(json)) return default(T);

            try
            {
                return JSON.ToObject<T>(json);
            }
            catch (Exception e)
            {
                log.Error(e, $"Error deserializing {typeof(T)} key: {key}");
                // Text that cannot be deserialized is handed to MoveError before the default is
                // returned.
                storage.MoveError(key);
            }

            return default(T);
        }
    }
}
