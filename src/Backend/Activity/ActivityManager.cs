using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AiUnity.NLog.Core;
using Caliburn.Micro;
using PeldaRia.Logging;
using Sydenor.Backend.Storage;

namespace Sydenor.Backend.Activity
{
    /// <summary>
    /// The logged user's activities, each kept in the user's storage under
    /// users/&lt;user id&gt;/activities/&lt;LocalId&gt; and uploaded to the API, which imports it at once.
    /// </summary>
    public class ActivityManager : IActivityManager
    {
        private static readonly NLogger log = SydenorLogger.GetLogger();

        private readonly int userId;
        private readonly IStorageManager storage;
        private readonly IEventAggregator messenger;

        public ActivityManager(int userId)
        {
            this.userId = userId;
            storage = IoC.Get<IStorageManager>();
            messenger = IoC.Get<IEventAggregator>();
        }

        public async Task StartImport(ActivityData activity)
        {
            if (activity.LocalId == 0)
                activity.LocalId = storage.FindNewKey(Key);
            storage.SaveJson(Key(activity.LocalId), activity);
            Publish(activity, ActivitySendState.Sending, ActivityImportState.Importing);
            // Sent from the next frame on, so that a screen shown for the activity in this one hears
            // how the upload ends however fast the answer comes.
            await Task.Yield();

            try
            {
                activity.Id = await new ApiOperationUploadActivity(activity).SendAsync();
                storage.SaveJson(Key(activity.LocalId), activity);
                Publish(activity, ActivitySendState.Sent, ActivityImportState.Success);
            }
            catch (Exception e)
            {
                log.Warn($"Upload of activity {activity.LocalId} failed: {e.Message}");
                Publish(activity, ActivitySendState.Error, ActivityImportState.Error);
            }
        }

        public IReadOnlyList<ActivityData> GetActivities() =>
            storage.GetSubKeys(StorageManager.CreateUserKey(userId, "activities"))
                .Select(localId => storage.LoadJson<ActivityData>(StorageManager.CreateUserKey(userId, "activities", localId)))
                .Where(activity => activity != null)
                .OrderByDescending(activity => activity.StartTimeUtc)
                .ToList();

        private void Publish(ActivityData activity, ActivitySendState sendState, ActivityImportState importState)
        {
            messenger.PublishOnUIThread(new ActivitySendRefreshedMessage(activity.LocalId, sendState));
            messenger.PublishOnUIThread(new ActivityImportRefreshedMessage(activity.LocalId, activity.Id, new ActivityImport { State = importState }));
        }

        private string Key(int localId) => StorageManager.CreateUserKey(userId, "activities", localId);
    }
}
