using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sydenor.Backend.Activity
{
    /// <summary>
    /// The logged user's activities.
    /// </summary>
    public interface IActivityManager
    {
        /// <summary>
        /// Saves the activity in the user's storage (a new one gets its LocalId before this returns)
        /// and uploads it. The progress is published by LocalId: ActivitySendRefreshedMessage (Sending,
        /// then Sent or Error) and ActivityImportRefreshedMessage (Importing, then Success with the
        /// server's id, or Error). Called again for an activity whose upload failed.
        /// </summary>
        Task StartImport(ActivityData activity);

        /// <summary>
        /// The activities saved in the user's storage, newest first.
        /// </summary>
        IReadOnlyList<ActivityData> GetActivities();
    }
}
