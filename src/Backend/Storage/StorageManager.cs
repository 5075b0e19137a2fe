/*
 * Stores each string value in its own file named by its slash-separated key plus ".json" under a
 * base directory, so key segments become subdirectories. SaveString writes the text followed by a
 * newline and a hash; LoadString strips and checks that hash and passes failing files to MoveError
 * unless checking is turned off in the configuration. Access to one file goes through a lock
 * chosen by its lowercased path within each instance. A key can have both a file and a same-named
 * folder of children.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using AiUnity.NLog.Core;
using JetBrains.Annotations;
using Sydenor.Backend.Settings;
using Sydenor.Backend.Utils;
using Sydenor.Backend.Utils.IO;
using PeldaRia.Logging;
using PeldaRia.Utils;

namespace Sydenor.Backend.Storage
{
    [UsedImplicitly]
    [SuppressMessage("ReSharper", "ConvertPropertyToExpressionBody",
        Justification = "Easier to debug not as expressionbodied members")]
    public class StorageManager : IStorageManager
    {
        private static NLogger log = SydenorLogger.GetLogger();

        private const string fileExt = ".json";

        const char HashSep = '\n';

        private readonly bool noCheckHash;

        protected string dir;

        private readonly ConcurrentDictionary<string, object> pathLocks = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// InitDir is virtual and runs first so a subclass can pick the directory; CheckDir then
        /// throws InvalidOperationException when that directory is empty or blank.
        /// </summary>
        public StorageManager(string dir = null)
        {
            InitDir();
            CheckDir();
            noCheckHash = AppConfig.StorageNoCheckHash;
        }

        public string Dir => dir;

        public string LoadString(string key)
        {
            var fileName = GetFileName(key);
            try
            {
                string saved = null;
                lock (GetPathLock(fileName))
                {
                    saved = File.ReadAllText(fileName);
                }

                if (string.IsNullOrEmpty(saved)) return null;

                var (hash, value) = GetHash(saved);

                // With checking off, the value is returned with its hash removed if one was found,
                // or as read if not.
                if (noCheckHash) return value;

                // A file that lacks a hash or whose hash does not match is passed to MoveError and
                // reported as absent.
                if (hash == null)
                {
                    log.Warn("File without hash: " + fileName);
                    MoveError(key);
                    return null;
                }

                if (!SimpleHasher.CheckHashUtf8(value, hash))
                {
                    log.Warn("File check failed: " + fileName);
                    MoveError(key);
                    return null;
                }

                return value;
            }
            catch (FileNotFoundException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (Exception e)
            {
                log.Warn(e, "Error loading file: " + fileName);
            }

            // Reached for a missing file or directory without logging, and after any other error
            // once it has been logged.
            return null;
        }

        public void SaveString(string key, string str)
        {
            // Saving null or an empty string removes the key, which is also how SaveJson stores a
            // default value.
            if (string.IsNullOrEmpty(str))
            {
                Delete(key);
                return;
            }


            var fileName = GetFileName(key);
            try
            {
                FilesystemUtils.EnsureDirsForFile(fileName);
                var hash = SimpleHasher.HashUtf8(str);
                // The hash covers the text alone, and both writes hold the lock so LoadString in
                // this instance cannot read between them; Environment.NewLine may be "\r\n", which
                // GetHash allows for.
                lock (GetPathLock(fileName))
                {
                    File.WriteAllText(fileName, str);
                    File.AppendAllText(fileName, Environment.NewLine + hash);
                }
            }
            catch (Exception e)
            {
                log.Warn(e, "Error saving file: " + fileName);
            }
        }

        public void Delete(string key)
        {
            var fileName = GetFileName(key);
            try
            {
                lock (GetPathLock(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception e)
            {
                log.Warn(e, "Error deleting file: " + fileName);
            }
        }

        /// <summary>
        /// For key "users/5" this removes the folder users/5 with everything below it, then the
        /// file users/5.json.
        /// </summary>
        public void DeleteAll(string key)
        {
            // key => dirName
            var dirPath = GetDirName(key);
            FileUtils.DeleteDirectory(dirPath, true);
            Delete(key);
        }

        public void MoveError(string key)
        {
            var fileName = GetFileName(key);
            lock (GetPathLock(fileName))
            {
                FilesystemUtils.MoveErrorFileToBak(fileName);
            }
        }

        public IEnumerable<string> GetSubKeys(string key, bool searchLeaves = true)
        {
            var dirPath = GetDirName(key);
            try
            {
                // With searchLeaves the result is the direct child files with folder prefix and
                // ".json" removed, otherwise the direct child folders; deeper levels are not
                // listed, and names are produced lazily as the result is enumerated.
                string prefix = $"{dirPath}{Path.DirectorySeparatorChar}";
                var res = (searchLeaves
                        ? Directory.EnumerateFiles(dirPath)
                        : Directory.EnumerateDirectories(dirPath))
                    .Select(f =>
                    {
                        f = StringUtils.RemoveLeft(f, prefix);
                        f = StringUtils.RemoveRight(f, fileExt);
                        return f;
                    });
                return res;
            }
            catch (DirectoryNotFoundException)
            {
                //do nothing
            }
            catch (Exception ex)
            {
                log.Error(ex, $"GetSubKeys failed for: {key}, {searchLeaves}");
            }

            // A missing folder gives an empty list without logging; other errors are logged first.
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Returns the first number from 1 upward whose key has no file, such as 3 when files for 1
        /// and 2 exist; it takes no lock, so the number is free only at the moment of the check.
        /// </summary>
        public int FindNewKey(Func<int, string> format)
        {
            var i = 0;
            string fileName = null;
            do
            {
                i++;
                var key = format(i);
                fileName = GetFileName(key);
            } while (File.Exists(fileName));

            return i;
        }

        protected virtual void InitDir()
        {
            dir = AppConfig.DataDir;
        }

        private void CheckDir()
        {
            if (string.IsNullOrWhiteSpace(dir))
                throw new InvalidOperationException("dir empty");
        }

        public static string CreateKey(params object[] parts)
        {
            return string.Join("/", parts);
        }

        public static string CreateUserKey(int id, params object[] parts)
        {
            return string.Join("/", (new object[] { "users", id }).Concat(parts));
        }

        public static string CreateUserKey()
        {
            return string.Join("/", new[] { "users" });
        }

        /// <summary>
        /// Empty segments are dropped, so "users//5/" parses to "users" and "5".
        /// </summary>
        public static string[] ParseKey(string key)
        {
            return key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private string GetDirName(string key)
        {
            return Path.Combine(Dir, key);
        }

        private string GetFileName(string key)
        {
            return Path.Combine(Dir, key + fileExt);
        }

        private object GetPathLock(string path)
        {
            // Lowercasing makes paths that differ only in letter case share one lock.
            path = path.ToLowerInvariant();
            return pathLocks.GetOrAdd(path, p => new object());
        }

        private static (string hash, string value) GetHash(string str)
        {
            // The stored tail is a separator plus a 32-character hash, so the separator must sit
            // 33 characters from the end.
            var sepStartPos = 33;

            if (str == null || str.Length < sepStartPos)
                return (null, str);

            if (str[str.Length - sepStartPos] != HashSep)
                return (null, str);

            // Only a tail of 32 letters or digits counts as a hash; otherwise the whole text is
            // treated as unhashed.
            var hash = str.Substring(str.Length - 32, 32);
            if (hash.Any(c => !char.IsLetterOrDigit(c)))
                return (null, str);

            // For "abc\r\n" plus a hash, length 37, the '\n' is at index 4 and the '\r' at index
            // 3, so 34 characters are cut and "abc" remains; with only '\n' (length 36) 33 are
            // cut, also leaving "abc".
            if (str.Length > sepStartPos && str[str.Length - sepStartPos - 1] == '\r')
            {
                sepStartPos++;
            }

            str = str.Substring(0, str.Length - sepStartPos);
            return (hash, str);
        }
    }
}
