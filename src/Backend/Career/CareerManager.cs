/*
 * Keeps one user's career info (points, FTP, level reach history) and the career level ladder,
 * each behind a CacheSyncOne whose getter reads an in-memory field and whose refresher fetches
 * over HTTP and persists through CareerDao. Sessions from CreateSession hold unsaved points, which
 * are added onto the deep copies that GetCareerInfo returns. While any session is live, reads skip
 * the caches and use the fields directly. Activity send/import messages and the end of the last
 * session push cache expiry later, and a clock schedule retries an expired info refresh every few
 * seconds. Level lookups binary-search a flattened sublevel list by points and map each result
 * back to its main level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AiUnity.Common.Extensions;
using AiUnity.NLog.Core;
using Caliburn.Micro;
using fastJSON;
using Sydenor.Backend.Activity;
using Sydenor.Backend.Career.CareerInfo;
using Sydenor.Backend.Http.RequestManager;
using Sydenor.Backend.Refreshing;
using Sydenor.Backend.Settings;
using Sydenor.Backend.Storage;
using Sydenor.Backend.Utils;
using PeldaRia.Logging;
using PeldaRia.Utils;
using Sydenor.Utils;
using UnityEngine;

namespace Sydenor.Backend.Career
{
    /// <summary>
    /// Load and manage career/training program achievements
    /// </summary>
    public class CareerManager : EventAggregatorSubscriber, ICachedData, 
        IDataEditable<CareerInfoData>, IHandle<ActivitySendRefreshedMessage>, IHandle<ActivityImportRefreshedMessage>,
        IUserMandatoryDataLoader, IRefreshable
    {
        private static readonly NLogger log = SydenorLogger.GetLogger();
        
        /// <summary>
        /// The level ladder is refreshed once a day, or every minute when
        /// AppConfig.AlwaysRefreshFromApi is set.
        /// </summary>
        private static readonly TimeSpan careerLevelsRefreshSpan = AppConfig.AlwaysRefreshFromApi ? 
            TimeSpan.FromMinutes(1) : TimeSpan.FromDays(1);
        /// <summary>
        /// Career info expires after 20 minutes, or after 30 seconds when
        /// AppConfig.AlwaysRefreshFromApi is set.
        /// </summary>
        private static readonly TimeSpan careerInfoRefreshSpan = AppConfig.AlwaysRefreshFromApi ? 
            TimeSpan.FromSeconds(30) : TimeSpan.FromMinutes(20);
        /// <summary>
        /// Also used as the scheduler's clock period and as the custom delay requested after a
        /// failed refresh.
        /// </summary>
        private const int RefreshRepeatSeconds = 10; // number of seconds between refresh retries

        /// <summary>
        /// How far cache expiry is pushed out when the last session ends or an activity starts
        /// sending, and how long that activity blocks refreshing.
        /// </summary>
        public TimeSpan CacheRefreshDisabledLong { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Expiry delay applied once no activity blocks remain after an import message.
        /// </summary>
        public TimeSpan CacheRefreshDisabledShort { get; set; } = TimeSpan.FromSeconds(5);

        private readonly CareerDao careerDao;
        private readonly HttpRequestManager requestManager;
        /// <summary>
        /// Every sublevel of every main level, in tree order. Indexes into this list are the "level
        /// index" used by the lookup methods.
        /// </summary>
        private List<CareerLevelData> levels;
        /// <summary>
        /// The main-level tree as loaded or fetched. It stays null until a non-null tree is parsed.
        /// </summary>
        private List<CareerMainLevelData> mainLevels;
        /// <summary>
        /// Parallel to levels: entry i holds the main-level index of sublevel i. Example: main
        /// levels with 3 and 2 sublevels give [0,0,0,1,1].
        /// </summary>
        private List<int> mainLevelSublevelsMapping;
        /// <summary>
        /// Stored info without any live session's points. CareerInfoCacheSync's getter returns this
        /// field, and SaveInternal replaces it.
        /// </summary>
        private CareerInfoData infoInternal;
        /// <summary>
        /// Runs the periodic info refresh when IRefreshable.RefreshAsync is called.
        /// </summary>
        private readonly SchedulePolicyAsync simpleScheduler;

        internal CacheSyncOne<List<CareerLevelData>> CareerLevelsCacheSync { get; }
        
        internal CacheSyncOne<CareerInfoData> CareerInfoCacheSync { get; }

        /// <summary>
        /// Activity local id mapped to the UTC time after which that activity no longer blocks
        /// refreshing.
        /// </summary>
        private readonly Dictionary<int, DateTime> careerInfoRefreshDisabledOn = new Dictionary<int, DateTime>();

        /// <summary>
        /// Sessions whose points are folded into GetCareerInfo results until they are saved or
        /// deleted.
        /// </summary>
        private readonly HashSet<CareerTrainingSession> managedSessions = new HashSet<CareerTrainingSession>();

        public CareerManager(int userId, HttpRequestManager requestManager = null)
        {
            // Falls back to the IoC container when no request manager is passed in.
            this.requestManager = requestManager ?? IoC.Get<HttpRequestManager>();
            careerDao = new CareerDao(userId);
            // The getter reads the field and the refresher fetches from the network, so a Get only
            // goes to the network when the span has elapsed.
            CareerLevelsCacheSync = new CacheSyncOne<List<CareerLevelData>>(
                GetCareerLevelsInternal, RefreshCareerLevels, careerLevelsRefreshSpan);
            CareerInfoCacheSync = new CacheSyncOne<CareerInfoData>(
                GetCareerInfoInternal, RefreshCareerInfo, careerInfoRefreshSpan);
            // Init runs before the scheduler exists, so persisted data is already in the fields
            // when the first scheduled tick can occur.
            Init();
            simpleScheduler = SchedulePolicyFactory.ClockSchedulePolicyAsync(
                RefreshRepeatSeconds,
                async ct =>
                {
                    // Refreshes only when the info cache has expired and no session is live. In
                    // every other case the tick reports success without doing any work.
                    if (CareerInfoCacheSync.IsExpired() && !IsSessionActive)
                    {
                        try
                        {
                            await CareerInfoCacheSync.GetFreshAsync();
                            return ScheduledActionResultFactory.Successful;
                        }
                        catch (Exception)
                        {
                            // A failed fetch asks for the next attempt after RefreshRepeatSeconds
                            // instead of the normal schedule.
                            return ScheduledActionResultFactory.FailedWithCustomSchedule(RefreshRepeatSeconds);
                        }
                    }

                    return ScheduledActionResultFactory.Successful;
                });
        }

        /// <summary>
        /// Each lookup switches between cache and raw fields on this flag.
        /// </summary>
        public bool IsSessionActive => managedSessions.Count > 0;

        public CareerTrainingSession CreateSession()
        {
            // The status provider holds only a weak reference back to this manager.
            var session = new CareerTrainingSession(new CareerManagerCareerStatus(this));
            // Level changes reported by the session are written to the history and republished
            // through the messenger.
            session.CareerLevelChanged += OnCareerLevelChanged;
            managedSessions.Add(session);
            
            return session;
        }

        /// <summary>
        /// Returns false for a session that was never created here or was already saved or deleted.
        /// </summary>
        public bool SaveSession(CareerTrainingSession session)
        {
            if (!managedSessions.Contains(session))
            {
                return false;
            }
                
            // Only this session's points are stored: other live sessions are saved on their own.
            SaveInternal(CareerInfoDeepCopy(GetCareerInfoInternal(), new HashSet<CareerTrainingSession> { session }));
            // ClearSession runs after the save, so the stored info already holds the points before
            // the session stops adding them to reads.
            ClearSession(session);

            return true;
        }

        /// <summary>
        /// The session's points only ever exist in copies, so removing it drops them without
        /// touching stored info.
        /// </summary>
        public bool DeleteSession(CareerTrainingSession session)
        {
            if (!managedSessions.Contains(session))
            {
                return false;
            }
            
            ClearSession(session);

            return true;
        }

        /// <summary>
        /// Works out the main level through the flattened index and the mapping. mainLevelIndex is
        /// -1 when there is no info, the ladder is empty, or the index is outside the mapping.
        /// </summary>
        public CareerMainLevelData FindCurrentMainLevel(out int mainLevelIndex)
        {
            int sublevelIndex;
            var level = FindLevelByPoints(GetCurrentCareerPoints(), out sublevelIndex);
            mainLevelIndex = GetMainLevelIndex(sublevelIndex);
            if (level == null)
            {
                return null;
            }

            // Guards against a mapping that points past the current main-level list.
            if (mainLevelIndex == -1 || mainLevelIndex > mainLevels.Count - 1)
            {
                return null;
            }

            return mainLevels[mainLevelIndex];
        }

        /// <summary>
        /// Fetches only what is missing, checking cancellation before each step. Any failure is
        /// logged and reported as false rather than thrown.
        /// </summary>
        public async Task<bool> MandatoryDataInit(CancellationToken ct)
        {
            try
            {
                ct.ThrowIfCancellationRequested();
                if (GetCareerInfo() == null)
                {
                    await GetFreshCareerInfoAsync();
                }

                ct.ThrowIfCancellationRequested();
                // This local shadows the levels field and holds what the cache or session path
                // returns.
                var levels = GetCareerLevels();
                if (levels == null || levels.Count == 0)
                {
                    await GetFreshCareerLevelsAsync();
                }

                return true;
            }
            catch (OperationCanceledException e)
            {
                log.Info(e, "Mandatory data cannot be loaded, cause operation was canceled");
                return false;
            }
            catch (Exception e)
            {
                log.Error(e, "Mandatory data cannot be loaded, cause: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Both getters may trigger a cache refresh when no session is live.
        /// </summary>
        public bool MandatoryDataReady => GetCareerInfo() != null && GetCareerLevels() != null;

        int UserId => careerDao.UserId;

        /// <summary>
        /// During a session, infoInternal is read directly so that no cache refresh is started. The
        /// copy then has the points of all live sessions added.
        /// </summary>
        public CareerInfoData GetCareerInfo()
        {
            return CareerInfoDeepCopy(IsSessionActive ? GetCareerInfoInternal() : CareerInfoCacheSync.Get(), 
                managedSessions);
        }

        public async Task<CareerInfoData> GetFreshCareerInfoAsync()
        {
            // Expiring first forces GetFreshAsync to go to the network instead of returning the
            // cached value.
            CareerInfoCacheSync.SetExpired();
            return await CareerInfoCacheSync.GetFreshAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the stored list itself, exposed only through the read-only interface.
        /// </summary>
        public IReadOnlyList<CareerLevelData> GetCareerLevels()
        {
            return GetCareerLevelsList();
        }

        public async Task<IReadOnlyList<CareerLevelData>> GetFreshCareerLevelsAsync()
        {
            CareerLevelsCacheSync.SetExpired();
            return await CareerLevelsCacheSync.GetFreshAsync();
        }

        /// <summary>
        /// Returns main levels from API
        /// </summary>
        /// <returns>Main levels list</returns>
        public IReadOnlyList<CareerMainLevelData> GetMainLevels()
        {
            // Read straight from the field, so it can be null before any tree is loaded or
            // fetched.
            return mainLevels;
        }

        /// <summary>
        /// Calculates current career level
        /// </summary>
        /// <returns>The currently reached career level</returns>
        public CareerLevelData GetCurrentLevel()
        {
            int levelIndex;
            // Current points are -1 when there is no info, which makes the result null.
            return FindLevelByPoints(GetCurrentCareerPoints(), out levelIndex);
        }

        /// <summary>
        /// Calculates current career level
        /// </summary>
        /// <param name="levelIndex"></param>
        /// <returns>The currently reached career level</returns>
        public CareerLevelData GetCurrentLevel(out int levelIndex)
        {
            return FindLevelByPoints(GetCurrentCareerPoints(), out levelIndex);
        }

        /// <summary>
        /// Calculates current career level
        /// </summary>
        /// <param name="mainLevelIndex"></param>
        /// <param name="sublevelIndex"></param>
        /// <returns>The currently reached career level</returns>
        public CareerLevelData GetCurrentLevel(out int mainLevelIndex, out int sublevelIndex)
        {
            // sublevelIndex is the position within the main level, not in the flattened list.
            return FindLevelByPoints(GetCurrentCareerPoints(), out mainLevelIndex, out sublevelIndex);
        }

        /// <summary>
        /// Calculates career level for specified points
        /// </summary>
        /// <param name="points"></param>
        /// <returns>Career level for specified points</returns>
        public CareerLevelData GetLevelByPoints(int points)
        {
            int levelIndex;
            return FindLevelByPoints(points, out levelIndex);
        }

        /// <summary>
        /// Calculates career level for specified points 
        /// </summary>
        /// <param name="points"></param>
        /// <param name="levelIndex"></param>
        /// <returns>Career level for specified points</returns>
        public CareerLevelData GetLevelByPoints(int points, out int levelIndex)
        {
            return FindLevelByPoints(points, out levelIndex);
        }
        
        /// <summary>
        /// Calculates career level for specified points
        /// </summary>
        /// <param name="points"></param>
        /// <param name="mainLevelIndex"></param>
        /// <param name="sublevelIndex"></param>
        /// <returns>Career level for specified points</returns>
        public CareerLevelData GetLevelByPoints(int points, out int mainLevelIndex, out int sublevelIndex)
        {
            return FindLevelByPoints(points, out mainLevelIndex, out sublevelIndex);
        }

        /// <summary>
        /// Calculates current main career level
        /// </summary>
        /// <returns>The currently reached main career level</returns>
        public CareerMainLevelData GetCurrentMainLevel()
        {
            int mainLevelIndex;
            return FindCurrentMainLevel(out mainLevelIndex);
        }

        /// <summary>
        /// Calculates current main career level
        /// </summary>
        /// <param name="mainLevelIndex"></param>
        /// <returns>The currently reached main career level</returns>
        public CareerMainLevelData GetCurrentMainLevel(out int mainLevelIndex)
        {
            return FindCurrentMainLevel(out mainLevelIndex);
        }

        /// <summary>
        /// Calculates the next sublevel
        /// </summary>
        /// <returns>The next sublevel following the current reached sublevel</returns>
        public CareerLevelData GetNextLevel()
        {
            // Null when the current level is the last one or when no level is reached.
            int nextLevelIndex;
            return FindNextLevelByPoints(GetCurrentCareerPoints(), out nextLevelIndex);
        }

        /// <summary>
        /// Calculates the next sublevel
        /// </summary>
        /// <param name="nextLevelIndex"></param>
        /// <returns>The next sublevel following the current reached sublevel</returns>
        public CareerLevelData GetNextLevel(out int nextLevelIndex)
        {
            return FindNextLevelByPoints(GetCurrentCareerPoints(), out nextLevelIndex);
        }

        /// <summary>
        /// Calculates the next sublevel of supplied points
        /// </summary>
        /// <param name="points"></param>
        /// <returns>The next sublevel following the current sublevel</returns>
        public CareerLevelData GetNextLevelByPoints(int points)
        {
            int nextLevelIndex;
            return FindNextLevelByPoints(points, out nextLevelIndex);
        }

        /// <summary>
        /// Calculates the next main level
        /// </summary>
        /// <returns>The next main level following the current reached main level</returns>
        public CareerMainLevelData GetNextMainLevel()
        {
            int sublevelIndex;
            // Uses the flattened index of the current sublevel to find its main level.
            var level = FindLevelByPoints(GetCurrentCareerPoints(), out sublevelIndex);
            if (level == null)
            {
                return null;
            }
        
            var mainLevelIndex = GetMainLevelIndex(sublevelIndex);
            // At the last main level there is no next one, so null is returned.
            if (mainLevelIndex >= mainLevels.Count - 1)
            {
                return null;
            }

            return mainLevels[mainLevelIndex + 1];
        }

        public CareerLevelCompletionData GetLevelHistory(string levelId)
        {
            // Ids containing "mainlevel" (case-sensitive) are treated as main-level ids, and all
            // others as sublevel ids.
            return levelId.Contains("mainlevel")
                ? GetMainLevelHistory(levelId)
                : GetSublevelHistory(levelId);
        }

        public void UpdateCareerFtp(int ftp)
        {
            // Replaces the stored FTP with the given value and persists it.
            Save(s => s.CareerFtp = ftp);
        }

        public void Save(Action<CareerInfoData> changeAction)
        {
            // Wraps the action so that the save always happens.
            SaveIf(s =>
            {
                changeAction(s);
                return true;
            });
        }

        public void SaveIf(Func<CareerInfoData, bool> changeValuesFunc)
        {
            // The function receives the stored instance itself, not a copy. When none exists, a
            // new empty one is passed and is kept only if the function returns true.
            var info = GetCareerInfoInternal() ?? new CareerInfoData();
            if (!changeValuesFunc(info))
            {
                return;
            }
            SaveInternal(info);
        }

        public void ClearCachedData()
        {
            // Clears memory, persisted data and activity blocks, then expires both caches so the
            // next Get fetches from the network.
            infoInternal = null;
            levels = null;
            mainLevels = null;
            careerDao.RemoveAll();
            careerInfoRefreshDisabledOn.Clear();
            SetCacheExpired();
        }

        public void SetCacheExpired()
        {
            CareerLevelsCacheSync.SetExpired();
            CareerInfoCacheSync.SetExpired();
        }

        /// <summary>
        /// Added points count toward both the overall total and the spendable balance.
        /// </summary>
        internal void AddSydenorPoints(int sydenorPointsToAdd)
        {
            Save(s => 
            {
                s.SydenorPointsOverall += sydenorPointsToAdd;
                s.SydenorPointsSpendable += sydenorPointsToAdd;
            });
        }

        protected override void DoDisposeManaged()
        {
            // Unsubscribes from every remaining session so none calls back into this manager after
            // disposal.
            managedSessions.ForEach(s => s.CareerLevelChanged -= OnCareerLevelChanged);
            managedSessions.Clear();
        }

        private void Init()
        {
            // A missing persisted record leaves infoInternal unchanged.
            var info = careerDao.LoadCareerInfoData();
            if (info != null)
            {
                infoInternal = info;
            }

            List<CareerLevelData> m;
            List<CareerMainLevelData> careerLevelsTree = careerDao.LoadCareerLevelsTree();
            
            // The persisted tree is parsed without being written back to the DAO. A null tree
            // leaves the level fields null.
            ParseCareerLevelTree(careerLevelsTree, false, out m);
            
            // Both fetches are started without being awaited, so the constructor finishes with
            // persisted data only.
            GetFreshCareerInfoAsync();
            GetFreshCareerLevelsAsync();
        }

        private async Task<CareerInfoData> RefreshCareerInfo()
        {
            var info = await new CareerInfoApiGatewayOperation().SendAsync(requestManager, QueueId.ServiceRequests);
            // After disposal the result is neither stored nor published.
            if (Disposed)
            {
                return null;
            }
            
            // A failed fetch (null) keeps the previous stored info.
            if (info != null)
            {
                SaveInternal(info);
            }

            // Published even when the fetch returned null, so listeners also learn of failed
            // refreshes.
            messenger.PublishOnCurrentThread(new CareerInfoRefreshedMessage(info));
            return info;
        }

        private CareerInfoData GetCareerInfoInternal()
        {
            return infoInternal;
        }

        private async Task<List<CareerLevelData>> RefreshCareerLevels()
        {
            List<CareerMainLevelData> list = await new HttpOperationGetCareerLevels(requestManager).SendAsync();
            if (Disposed)
            {
                return null;
            }
            
            List<CareerLevelData> levelsList = null;
            if (list != null)
            {
                // Fetched trees are parsed into the fields and also saved to the DAO.
                ParseCareerLevelTree(list, true, out levelsList);
            }

            // Carries null when the fetch failed.
            messenger.PublishOnCurrentThread(new CareerLevelsRefreshedMessage(levelsList));
            return levelsList;
        }

        private List<CareerLevelData> GetCareerLevelsInternal()
        {
            return levels;
        }

        private int GetCurrentCareerPoints()
        {
            var info = GetCareerInfo();
            // -1 is the "no info" value; SearchTheLevels turns any negative points into index -1.
            return info?.SydenorPointsOverall ?? -1;
        }

        /// <summary>
        /// Example: with mapping [0,0,0,1,1], flattened index 4 gives main level 1, and IndexOf
        /// gives sublevel index 1 within it.
        /// </summary>
        private CareerLevelData FindLevelByPoints(int points, out int mainLevelIndex, out int sublevelIndex)
        {
            int levelIndex;
            var level = FindLevelByPoints(points, out levelIndex);
            mainLevelIndex = GetMainLevelIndex(levelIndex);
            
            var list = mainLevels;
            // Out of range also covers a missing level, in which case both indexes are -1 and null
            // is returned.
            if (mainLevelIndex == -1 || mainLevelIndex > list.Count - 1)
            {
                sublevelIndex = -1;
                return null;
            }

            var mainLevel = list[mainLevelIndex];
            sublevelIndex = mainLevel.Sublevels.IndexOf(level);
            return level;
        }
        
        private CareerLevelData FindLevelByPoints(int points, out int index)
        {
            var list = GetCareerLevelsList();
            index = SearchTheLevels(list, points);
            // An empty list makes SearchTheLevels return 0, which fails the Count check here and
            // yields null.
            if (index == -1 || index > list.Count -1)
            {
                return null;
            }
            return list[index];
        }
        
        /// <summary>
        /// Example: with 5 levels and current index 4 (the top), the result is null and
        /// nextLevelIndex is -1.
        /// </summary>
        private CareerLevelData FindNextLevelByPoints(int points, out int nextLevelIndex)
        {
            var list = GetCareerLevelsList();
            int index = SearchTheLevels(list, points);
            if (index == -1 || index >= list.Count -1)
            {
                nextLevelIndex = -1;
                return null;
            }
            
            nextLevelIndex = index + 1;
            return list[nextLevelIndex];
        }

        private List<CareerLevelData> GetCareerLevelsList()
        {
            // During a session the raw field is used so that no refresh can replace the ladder
            // mid-session.
            return IsSessionActive ? GetCareerLevelsInternal() : CareerLevelsCacheSync.Get();
        }
        
        /// <summary>
        /// Returns -1 for a missing index, or for one beyond the mapping built from the current
        /// tree.
        /// </summary>
        private int GetMainLevelIndex(int sublevelIndex)
        {
            if (sublevelIndex == -1 || sublevelIndex > mainLevelSublevelsMapping.Count - 1)
            {
                return -1;
            }
            return mainLevelSublevelsMapping[sublevelIndex];
        }

        /// <summary>
        /// Flattens the tree in order and rebuilds the mapping. A null tree returns an empty list
        /// and leaves the stored fields untouched.
        /// </summary>
        private void ParseCareerLevelTree(List<CareerMainLevelData> careerLevelsTree, bool saveToDao, 
            out List<CareerLevelData> levelsList)
        {
            levelsList = new List<CareerLevelData>();
            var levelsMapping = new List<int>();
            if (careerLevelsTree == null)
            {
                return;
            }
            
            for (var i = 0; i < careerLevelsTree.Count; i++)
            {
                var mainLevel = careerLevelsTree[i];
                levelsList.AddRange(mainLevel.Sublevels);
                // Repeats the main index once per sublevel so the mapping stays the same length as
                // levelsList.
                levelsMapping.AddRange(Enumerable.Repeat(i, mainLevel.Sublevels.Count));
            }

            // The list, tree and mapping are replaced together, so indexes stay consistent between
            // them.
            SaveInternal(levelsList, careerLevelsTree, levelsMapping, saveToDao);
        }

        /// <summary>
        /// Duration is the time between reaching the previous sublevel and reaching this one. It
        /// stays unset when the previous level has no history entry.
        /// </summary>
        private CareerLevelCompletionData GetSublevelHistory(string levelId)
        {
            var info = GetCareerInfo();
            var careerLevels = GetCareerLevelsList();

            if (info == null || careerLevels == null)
            {
                return null;
            }

            // Returns null when the level was never reached.
            var completionData = GetCareerLevelCompletionData(info, levelId);
            if (completionData == null)
            {
                return null;
            }

            int currentLevelIndex;
            // The index is -1 when the id is not in the ladder.
            FindLevelById(levelId, careerLevels, out currentLevelIndex);
            
            var previousLevel = careerLevels.GetPrevious(currentLevelIndex);
            DateTime previousLevelTime;
            if (previousLevel != null && info.History.TryGetValue(previousLevel.Id, out previousLevelTime))
            {
                completionData.Duration = completionData.ReachedAt - previousLevelTime;
            }
            return completionData;
        }

        /// <summary>
        /// A main level counts as reached when its first sublevel was reached, so both its time and
        /// the previous level's time come from first-sublevel entries.
        /// </summary>
        private CareerLevelCompletionData GetMainLevelHistory(string levelId)
        {
            var info = GetCareerInfo();
            if (info == null || mainLevels == null)
            {
                return null;
            }

            int currentLevelIndex;
            var currentLevel = FindLevelById(levelId, mainLevels, out currentLevelIndex);
            if (currentLevel == null)
            {
                return null;
            }

            var completionData = GetCareerLevelCompletionData(info, currentLevel.Sublevels[0].Id);
            if (completionData == null)
            {
                return null;
            }

            var previousLevel = mainLevels.GetPrevious(currentLevelIndex);
            DateTime previousLevelTime;

            if (previousLevel != null && info.History.TryGetValue(previousLevel.Sublevels[0].Id, out previousLevelTime))
            {
                completionData.Duration = completionData.ReachedAt - previousLevelTime;   
            }
            return completionData;
        }

        /// <summary>
        /// When the last session ends, refresh is held off for CacheRefreshDisabledLong so reads
        /// keep the just-saved local data for a while.
        /// </summary>
        private void ClearSession(CareerTrainingSession session)
        {
            session.CareerLevelChanged -= OnCareerLevelChanged;
            managedSessions.Remove(session);
            if (!IsSessionActive)
            {
                SetCacheExpirationAt(DateTime.UtcNow.Add(CacheRefreshDisabledLong));
            }
        }
        
        /// <summary>
        /// Ids match case-insensitively under the invariant culture. A null list or an unknown id
        /// gives index -1 and a null result.
        /// </summary>
        private static T FindLevelById<T>(string levelId, List<T> list, out int index) where T : CareerLevelBase
        {
            index = -1;
            if (list == null)
            {
                return null;
            }

            index = list.FindIndex(level => level.Id.Equals(levelId, StringComparison.InvariantCultureIgnoreCase));
            if (index == -1 || index > list.Count - 1)
            {
                return null;
            }

            return list[index];
        }
        
        /// <returns>Information about whether a level was reached ever</returns>
        private static CareerLevelCompletionData GetCareerLevelCompletionData(CareerInfoData info, string levelId)
        {
            // History is null until a level is reached, since UpdateCareerHistory creates it only
            // then.
            if (info.History == null || !info.History.TryGetValue(levelId, out DateTime reachedAt))
            {
                return null;
            }
            
            // Duration is left for the caller to fill in.
            return new CareerLevelCompletionData { LevelId = levelId, ReachedAt = reachedAt };
        }
        
        /// <summary>
        /// Iterative binary search algorithm
        /// https://en.wikipedia.org/wiki/Binary_search_algorithm
        /// </summary>
        /// <param name="careerLevels"></param>
        /// <param name="points"></param>
        /// <returns>Reached level index</returns>
        private static int SearchTheLevels(List<CareerLevelData> careerLevels, int points)
        {
            // Negative points mean no info, so no level is reached.
            if (careerLevels == null || points < 0)
            {
                return -1;
            }

            // A probe level carrying only the points is compared against the sorted ladder. The
            // lookup is only right while levels stay ordered by SydenorPoints in the order the
            // tree was flattened.
            var tmpLevel = new CareerLevelData { SydenorPoints = points };
            int index = careerLevels.BinarySearch(tmpLevel, new CareerLevelComparer());
            
            // A miss returns the complement of the insertion point, so ~index - 1 is the last
            // level below the points. Example: thresholds 0, 100, 250 and 180 points give ~2, so
            // index 1. Points below the first threshold give ~0, which is clamped to level 0.
            return index >= 0 ? index : Math.Max(~index - 1, 0);
        }
        
        /// <param name="info"></param>
        /// <param name="sessions"></param>
        /// <returns>A deep copy of the supplied data</returns>
        private static CareerInfoData CareerInfoDeepCopy(CareerInfoData info, HashSet<CareerTrainingSession> sessions)
        {
            // Copying keeps callers and session sums from changing infoInternal.
            var infoCopy = info?.DeepCopy();
            if (infoCopy == null)
            {
                return null;
            }

            // A configured coefficient (anything but NaN) overrides the stored one in every copy.
            if (!double.IsNaN(AppConfig.CareerPointsCoefficient))
            {
                infoCopy.SydenorPointsCoefficient = AppConfig.CareerPointsCoefficient;
            }

            if (sessions.IsNullOrEmpty())
            {
                return infoCopy;
            }

            // Session points are summed first and rounded once, then added to both the overall and
            // the spendable totals.
            var sessionsSydenorPoints = sessions.Sum(s => s.SydenorPoints);
            infoCopy.SydenorPointsOverall += CareerHelper.RoundSydenorPoints(sessionsSydenorPoints);
            infoCopy.SydenorPointsSpendable += CareerHelper.RoundSydenorPoints(sessionsSydenorPoints);

            // FTP becomes the higher of the stored value and the best session estimate, with the
            // estimate truncated to int.
            infoCopy.CareerFtp = Math.Max(infoCopy.CareerFtp, (int)sessions.Max(s => s.EstimatedFtp));
            
            return infoCopy;
        }

        /// <summary>
        /// The info cache takes the given expiry even when it is earlier than the current one. The
        /// levels cache is only ever pushed later.
        /// </summary>
        private void SetCacheExpirationAt(DateTime expiration)
        {
            CareerInfoCacheSync.SetExpiration(expiration);
            if (CareerLevelsCacheSync.GetExpiration() < expiration)
            {
                CareerLevelsCacheSync.SetExpiration(expiration);
            }
        }

        private void CheckCareerInfoRefreshBlockers()
        {
            // Copied with ToArray before removing, because the dictionary cannot change while it
            // is being enumerated.
            careerInfoRefreshDisabledOn.Where(b => DateTime.UtcNow > b.Value)
                .ToArray()
                .ForEach(b => careerInfoRefreshDisabledOn.Remove(b.Key));
        }
        
        private void SaveInternal(CareerInfoData info)
        {
            // Persisted before the field changes, so the cache getter and the DAO hold the same
            // instance.
            careerDao.Save(info);
            infoInternal = info;
        }

        private void SaveInternal(List<CareerLevelData> levelsList, List<CareerMainLevelData> careerLevelsTree, 
            List<int> levelsMapping, bool saveToDao)
        {
            levels = levelsList;
            mainLevelSublevelsMapping = levelsMapping;
            mainLevels = careerLevelsTree;
            
            if (saveToDao)
            {
                // Only network results are written, because data loaded from the DAO is already
                // stored.
                careerDao.Save(careerLevelsTree);
            }
        }

        /// <summary>
        /// Records the UTC time a level was reached. Reaching the same level again overwrites the
        /// earlier entry.
        /// </summary>
        private void UpdateCareerHistory(CareerLevelBase reachedLevel)
        {
            if (reachedLevel == null)
            {
                return;
            }
            
            var info = GetCareerInfoInternal();
            // Nothing is recorded before any info exists, since there is no record to attach
            // history to.
            if (info == null)
            {
                return;
            }
            
            (info.History ?? (info.History = new SortedDictionary<string, DateTime>()))[reachedLevel.Id] = DateTime.UtcNow;
            // Persists immediately, so the history entry survives even if the session is later
            // deleted.
            SaveInternal(info);
        }

        #region EventHandlers

        private void OnCareerLevelChanged(object sender, CareerLevelChange e)
        {
            // The history is written before the message goes out, so handlers already see the new
            // entry.
            UpdateCareerHistory(e.NewLevel);
            messenger.PublishOnCurrentThread(new CareerLevelChangedMessage(UserId, e));
        }

        #endregion EventHandlers

        /// <summary>
        /// Returns the fraction of the way from the current threshold to the next one. It is -1
        /// without info or level, and 0 at the top level.
        /// </summary>
        public float GetCurrentProgress()
        {
            var points = GetCurrentCareerPoints();
            if (points == -1) return -1; 
            
            var currentLevel = GetCurrentLevel();
            if (currentLevel == null) return -1;
            
            var nextLevel = GetNextLevel();
            if (nextLevel == null) return 0; // max level reached
            
            // InverseLerp clamps to 0..1. Example: thresholds 100 and 250 with 175 points give
            // 0.5.
            return Mathf.InverseLerp(currentLevel.SydenorPoints, nextLevel.SydenorPoints, points);
        }
        
        #region EventHandlers

        void IHandle<ActivitySendRefreshedMessage>.Handle(ActivitySendRefreshedMessage message)
        {
            if (message == null)
            {
                return;
            }
            
            var refreshDisabledUntil = DateTime.UtcNow.Add(CacheRefreshDisabledLong);
            // Only activities in the Sending state change anything here.
            if (message.State == ActivitySendState.Sending)
            {
                // Ids of 0 or below add no block, but still push expiry out.
                if (message.LocalId > 0)
                {
                    careerInfoRefreshDisabledOn[message.LocalId] = refreshDisabledUntil;
                }

                if (!IsSessionActive)
                {
                    // During a session, expiry is left alone because reads skip the cache anyway.
                    SetCacheExpirationAt(refreshDisabledUntil);
                }
            }
        }

        void IHandle<ActivityImportRefreshedMessage>.Handle(ActivityImportRefreshedMessage message)
        {
            // An import that has left the Importing state lifts its activity's block.
            if (message != null && message.Import.State != ActivityImportState.Importing)
            {
                careerInfoRefreshDisabledOn.Remove(message.LocalId);
            }

            // Lapsed blocks are dropped on every import message, including a null one.
            CheckCareerInfoRefreshBlockers();
            if (careerInfoRefreshDisabledOn.Count == 0 && !IsSessionActive)
            {
                // Refresh is allowed soon after the last block clears, but only when no session is
                // live.
                SetCacheExpirationAt(DateTime.UtcNow.Add(CacheRefreshDisabledShort));
            }
        }

        #endregion EventHandlers

        async Task IRefreshable.RefreshAsync()
        {
            // The scheduler decides whether the clock period has elapsed before running the
            // refresh action.
            await simpleScheduler.RunIfScheduled(CancellationToken.None);
        }
    }

    /// <summary>
    /// Fetches the user's career status with a GET to the user-status path.
    /// </summary>
    public class CareerInfoApiGatewayOperation : BaseAuthApiGatewayOperation<CareerInfoData>
    {
        private const string FeatureUriPath = "/career/user-status";

        public CareerInfoApiGatewayOperation(CancellationToken cancellationToken = default)
            : base(HttpMethod.Get, FeatureUriPath, cancellationToken: cancellationToken)
        {
            // Requests are cut off after ten seconds.
            Timeout = TimeSpan.FromSeconds(10);
        }
    }

    public class HttpOperationGetCareerLevels
    {
        private readonly HttpRequestManager manager;

        /// <summary>
        /// Built from AppConfig.CdnUrl on each access, so a changed CDN setting is picked up by the
        /// next request.
        /// </summary>
        private static string RequestUri => AppConfig.CdnUrl + "/career/career.json";

        public HttpOperationGetCareerLevels(HttpRequestManager reqManager = null)
        {
            manager = reqManager ?? IoC.Get<HttpRequestManager>();
        }

        public async Task<List<CareerMainLevelData>> SendAsync()
        {
            // Queued on the service-request queue, the same one the career info request uses.
            var operation = new HttpRequestOperation(new HttpRequestMessage(HttpMethod.Get, RequestUri));
            var response = await manager.AddOperation(operation, QueueId.ServiceRequests).ConfigureAwait(false);
            // No response yields null, which RefreshCareerLevels treats as a failed fetch.
            if (response == null)
            {
                return null;
            }

            var jsonContent = response.Content != null 
                ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
            // Disposed only after the body has been read into a string.
            response.Dispose();
            
            // fastJSON deserializes the body into the main-level tree. A missing body gives null.
            return jsonContent != null ? JSON.ToObject<List<CareerMainLevelData>>(jsonContent) : null;
        }
    }

    /// <summary>
    /// Immutable encapsulation of a previous and a new points of SydenorPoints value
    /// </summary>
    public readonly struct SydenorPointsChange
    {
        /// <summary>
        /// Create a structure with supplied values (and a calculated difference between them) 
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValues"></param>
        public SydenorPointsChange(double oldValue, double newValues)
        {
            OldValue = oldValue;
            NewValue = newValues;
            // Computed once at construction. Example: 120 → 150 gives 30.
            ValueDiff = NewValue - OldValue;
        }

        /// <summary>
        /// Value before the change
        /// </summary>
        public double OldValue { get; }

        /// <summary>
        /// Value after the change
        /// </summary>
        public double NewValue { get; }

        /// <summary>
        /// Value difference between old and new (calculated as NewValue - OldValue)
        /// </summary>
        public double ValueDiff { get; }
    }

    /// <summary>
    /// Published by the manager whenever a session reports a level change, tagged with the user's
    /// id.
    /// </summary>
    public class CareerLevelChangedMessage
    {
        public int UserId { get; }
        
        public CareerLevelChange LevelChangeInfo { get; }

        public CareerLevelChangedMessage(int userId, CareerLevelChange levelChange)
        {
            UserId = userId;
            LevelChangeInfo = levelChange;
        }
    }

    /// <summary>
    /// Gives sessions read access to the manager without keeping it reachable. Once the manager is
    /// collected, every call returns null and -1.
    /// </summary>
    public class CareerManagerCareerStatus : ICareerStatusProvider
    {
        private readonly WeakReference<CareerManager> weakManager;

        public CareerManagerCareerStatus(CareerManager manager)
        {
            if (manager == null)
            {
                throw new ArgumentNullException(nameof(manager));
            }
        
            weakManager = new WeakReference<CareerManager>(manager);
        }

        public CareerInfoData GetCareerInfo()
        {
            // Returns the deep copy that includes the points of all live sessions.
            return Manager?.GetCareerInfo();
        }

        public CareerLevelData GetCurrentLevel(out int currentLevelIndex)
        {
            var manager = Manager;
            if (manager == null)
            {
                currentLevelIndex = -1;
                return null;
            }
            
            return manager.GetCurrentLevel(out currentLevelIndex);
        }

        public CareerLevelData GetNextLevel(out int nextLevelIndex)
        {
            var manager = Manager;
            if (manager == null)
            {
                nextLevelIndex = -1;
                return null;
            }
            
            return manager.GetNextLevel(out nextLevelIndex);
        }

        /// <summary>
        /// Null once the target has been collected.
        /// </summary>
        private CareerManager Manager => weakManager.TryGetTarget(out var manager) ? manager : null;
    }
}
