#if LORVAVO_APP
using System.Linq;
using Caliburn.Micro;
using PeldaRia.UI;
using Sydenor.Backend.Login;
using Sydenor.Backend.User;
using Sydenor.UI.Dialog;
using Sydenor.UI.Login.SignUp;
using UnityEngine;
using Xunit;

namespace Sydenor.Tests.Start
{
    /// <summary>
    /// The Lorvavo build (-p:LorvavoApp=true; .ci/run runs it apart): the subscription check refuses everyone.
    /// </summary>
    public class LorvavoStartTests
    {
        [Fact]
        public void TheGdprScreenRefusesEvenARememberedUserWithoutASubscriptionAndQuits()
        {
            StartScene.Start();
            StartScene.WaitFor<GdprScreenLorvavo>();
            var id = TestApp.Await(IoC.Get<ILoginManager>().SignUpAsync("ann@example.com", "secret1", true)).Data.Id;
            Assert.True(EngineLoop.RunUntil(() => IoC.Get<UserDao>().LoadSettings(id).RememberMe != null));

            StartScene.Restart();
            StartScene.WaitFor<GdprScreenLorvavo>();
            EmptyInfoDialog dialog = null;
            Assert.True(EngineLoop.RunUntil(() => (dialog = Object.FindObjectOfType<EmptyInfoDialog>()) != null));
            Assert.Contains("No valid subscription", dialog.GetComponentsInChildren<UILabel>().Select(l => l.Text));
            Assert.True(IoC.Get<ILoginManager>().IsLogged);

            dialog.MainButton.OnClick.Invoke();
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}
#endif
