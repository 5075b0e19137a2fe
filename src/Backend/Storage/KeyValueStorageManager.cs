/*
 * Emulates a hierarchy of slash-separated keys on top of a flat key-value store. Besides each
 * value, a parent path gets an entry named parent plus "_items" listing its direct children
 * separated by spaces, which SaveString extends, Delete trims and GetSubKeys reads. Every public
 * operation takes one static lock shared by all instances; C# locks are reentrant, so the methods
 * can call each other while holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fastJSON;
using JetBrains.Annotations;
using Caliburn.Micro;
using Sydenor.Backend.Storage.KeyValueStorage;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace Sydenor.Backend.Storage
{
    public class KeyValueStorageManager : IStorageManager
    {
        static object keyLockObject = new object();

        private IKeyValueStorage keyStorage;

        public KeyValueStorageManager(IKeyValueStorage keyValueStorage = null)
        {
            if (keyValueStorage == null)
            {
                keyStorage = IoC.Get<IKeyValueStorage>();
            }
            else
            {
                keyStorage = keyValueStorage;
            }
        }

        public string Dir => null;

        public void Delete(string key)
        {
            lock (keyLockObject)
            {
                // For "users/5/profile" the parent is "users/5", and "profile" is taken out of its
                // "_items" list; lists further up are left as they are.
                var keys = key.Split('/');
                if (keys.Length > 1)
                {
                    var parentKey = string.Join("/", keys, 0, keys.Length - 1);
                    var subs = new List<string>(GetSubKeys(parentKey, searchLeaves: false));
                    subs.Remove(keys[keys.Length - 1]);
                    keyStorage.SetString(parentKey + "_items", string.Join(" ", subs));
                }

                keyStorage.DeleteKey(key);
                keyStorage.DeleteKey(key + "_items");
                keyStorage.Save();
            }
        }

        public void DeleteAll(string key)
        {
            lock (keyLockObject)
            {
                // ToArray takes a snapshot of the names before the recursive deletes edit the
                // lists being read.
                foreach (var sub in GetSubKeys(key).ToArray())
                {
                    DeleteAll($"{key}/{sub}");
                }

                Delete(key);
            }
        }

        /// <summary>
        /// Tries 1, 2, 3 and so on and returns the first number whose formatted key is absent; with
        /// a format of i =&gt; "item/" + i and items 1 and 2 stored, it returns 3. The number is
        /// not reserved once the lock is released.
        /// </summary>
        public int FindNewKey(Func<int, string> format)
        {
            lock (keyLockObject)
            {
                var i = 0;
                string key = null;
                do
                {
                    i++;
                    key = format(i);
                } while (keyStorage.HasKey(key));

                return i;
            }
        }

        public IEnumerable<string> GetSubKeys(string key, bool searchLeaves = true)
        {
            lock (keyLockObject)
            {
                // A key with no child list yields an empty array. With searchLeaves set, names
                // from deeper levels are appended after the direct children, each relative to its
                // own parent rather than to key.
                if (keyStorage.HasKey(key + "_items"))
                {
                    // RemoveEmptyEntries keeps a list emptied by Delete from producing a blank
                    // name; a segment that itself contains a space would come back as two names.
                    var array = keyStorage.GetString(key + "_items").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var list = new List<string>(array);
                    if (searchLeaves)
                    {
                        foreach (var child in array)
                        {
                            list.AddRange(GetSubKeys($"{key}/{child}", searchLeaves));
                        }
                    }

                    return list;
                }

                return new string[0];
            }
        }

        public string LoadString(string key)
        {
            lock (keyLockObject)
            {
                if (keyStorage.HasKey(key))
                {
                    return keyStorage.GetString(key);
                }

                return null;
            }
        }

        public void MoveError(string key)
        {
            Delete(key);
        }

        public void SaveString(string key, string str)
        {
            lock (keyLockObject)
            {
                var keys = key.Split('/');
                // Walks from the deepest parent up: for "users/5/profile" it adds "profile" to
                // "users/5_items", then "5" to "users_items", skipping names already listed, so
                // saving the same key twice leaves the lists unchanged.
                for (var i = keys.Length - 1; i > 0; i--)
                {
                    var parentKey = string.Join("/", keys, 0, i);

                    var subs = new List<string>(GetSubKeys(parentKey, searchLeaves: false));
                    if (!subs.Contains(keys[i]))
                    {
                        subs.Add(keys[i]);
                        keyStorage.SetString(parentKey + "_items", string.Join(" ", subs));
                    }
                }

                keyStorage.SetString(key, str);
                keyStorage.Save();
            }
        }
    }
}
