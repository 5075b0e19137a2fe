/*
 * Base for data access classes that read and write records through a storage manager, taken from
 * the caller or from the IoC container.
 */
using AiUnity.NLog.Core;
using Caliburn.Micro;
using JetBrains.Annotations;
using PeldaRia.Logging;

namespace Sydenor.Backend.Storage
{
    public abstract class BaseDao
    {
        private static readonly NLogger log = SydenorLogger.GetLogger();

        protected readonly IStorageManager storage;

        protected BaseDao(IStorageManager storage = null)
        {
            this.storage = storage ?? IoC.Get<IStorageManager>();
        }

        /// <summary>
        /// Returns true when nothing was loaded or the record's Id matches the id its key was built
        /// from; on a mismatch it logs the key and hands it to the storage's MoveError before
        /// returning false.
        /// </summary>
        protected bool CheckId(BaseData data, int id, string key)
        {
            if (data == null || data.Id == id) return true;

            log.Error("Wrong Id, key: " + key);
            storage.MoveError(key);
            return false;
        }
        public abstract void RemoveAll();
    }
}
