using UnityEngine;

namespace Sydenor.UI.Login.SignUp
{
    /// <summary>
    /// AppleTV view implementation
    /// </summary>
    public class SignupScreenAppleTV : SignupScreenDesktop
    {
    }
}
