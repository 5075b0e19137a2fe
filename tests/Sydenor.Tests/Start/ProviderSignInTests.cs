using System.IO;
using System.Text;
using AppleAuth;
using AppleAuth.Interfaces;
using Sydenor.UI.Login;
using Sydenor.UI.LoginFacebookWebBrowser;
using UnityEngine;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Sydenor.Tests.Start
{
    /// <summary>
    /// The login screen's Facebook and Apple buttons; the sign-in services' answers are played by the test.
    /// </summary>
    public class ProviderSignInTests
    {
        [Fact]
        public void OnWindowsTheFacebookButtonSignsInWithTheBrowserDialogsToken()
        {
            StartScene.Start("FacebookAppId = 1234\nFacebookOAuthRedirectUrl = localGame://facebook/login_success.html");
            var login = StartScene.WaitFor<LoginScreenBase>();
            Assert.Null(login.AppleButton);

            login.FacebookButton.OnClick.Invoke();
            StartScene.WaitFor<FacebookOAuthProviderWebScreen>().GetComponentInChildren<Browser>().Url =
                "localGame://facebook/login_success.html#access_token=fb-token&expires_in=5183999";
            StartScene.WaitFor<WelcomeScreenBase>();
        }

        [Fact]
        public void OnIPhoneAFailedAppleSignInIsToldAndAGoodOneSignsIn()
        {
            TestApp.Start();
            EngineLoop.Init(TestApp.PersistentDataPath, TestApp.StreamingAssetsPath, Path.Combine(TestApp.Root, "resources"), RuntimePlatform.IPhonePlayer);
            Player.BuildScene();
            var login = StartScene.WaitFor<LoginScreenBase>();
            AppleAuthManager.IsCurrentPlatformSupported = true;

            AppleAuthManager.NextLogin = _ => new NoAppleId();
            login.AppleButton.OnClick.Invoke();
            Assert.True(StartScene.ShowsFlash("Sign-in failed. Please try again."));

            AppleAuthManager.NextLogin = args => new AppleId { IdentityToken = Encoding.UTF8.GetBytes("apple-" + args.Nonce) };
            login.AppleButton.OnClick.Invoke();
            StartScene.WaitFor<WelcomeScreenBase>();
            AppleAuthManager.IsCurrentPlatformSupported = false;
        }

        private class NoAppleId : ICredential
        {
        }

        private class AppleId : IAppleIDCredential
        {
            public byte[] IdentityToken { get; set; }
            public byte[] AuthorizationCode { get; } = new byte[0];
        }
    }
}
