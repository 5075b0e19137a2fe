/*
 * Mobile career screen that uses the shared layout with no navigation.
 */
namespace Sydenor.UI.UserProfile.New.Career
{
    public class CareerDetailScreenMobile : CareerDetailScreenBase
    {
    }
}
