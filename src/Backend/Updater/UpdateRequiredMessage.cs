/*
 * Carries the update info that is published when the app is below the minimal required version.
 */
namespace Sydenor.Backend.Updater
{
    public class UpdateRequiredMessage
    {
        public VersionUpdateInfo UpdateInfo {get;}

        public UpdateRequiredMessage(VersionUpdateInfo info)
        {
            this.UpdateInfo = info;
        }
    }
}
