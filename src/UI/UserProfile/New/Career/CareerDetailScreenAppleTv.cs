/*
 * Desktop career screen variant whose more-info button gets no navigation node.
 */
using Sydenor.UI.Common.Navigation;

namespace Sydenor.UI.UserProfile.New.Career
{
    public class CareerDetailScreenAppleTv : CareerDetailScreenDesktop
    {
        protected override Node GetMoreInfoNode() => null;
    }
}
