/*
 * Carries the update info that is published when a newer, optional app version is found.
 */
namespace Sydenor.Backend.Updater
{
    public class UpdateAvailableMessage
    {
        public VersionUpdateInfo UpdateInfo {get;}

        public UpdateAvailableMessage(VersionUpdateInfo info)
        {
            this.UpdateInfo = info;
        }
    }
}
