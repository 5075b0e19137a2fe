using System.Linq;
using System.Text.Json.Nodes;
using MPCommon;
using MPCommon.Messages;
using Sydenor.Tests.Dashboard;
using Sydenor.Tests.Start;
using Sydenor.UI.Common;
using Sydenor.UI.Training;
using Sydenor.UI.Training.NearbyRiders;
using UnityEngine;
using Xunit;

namespace Sydenor.Tests.Training
{
    public class AvatarTests
    {
        [Fact]
        public void AnotherRidersAvatarComesFromTheCdnWhereTheUserHasAPicture()
        {
            var dashboard = DashboardScene.Start(RuntimePlatform.Android);
            lock (TestApp.Server.Lock)
                TestApp.Server.Array("users").Add(new JsonObject { ["Id"] = 77, ["AvatarUrl"] = "picture" });
            var others = new[] { 77, 78 }.Select(id => new Client(TestApp.ServerUrl + "/mp", "Android//1.0", new JoinMessage { RouteId = 78174, Sport = "Cycling", Room = RoomType.Ride })
            {
                RiderState = new RiderStateMessage { UserId = id, Name = "Rider" + id, Distance = 1000, Speed = 10, Power = 200 }
            }).ToList();
            TrainingScene.Press(dashboard, "WatchButton");
            var screen = StartScene.WaitFor<WatchScreen>();

            UICachedRawImageView Avatar(int id) => screen.NearbyRidersView.GetComponentsInChildren<RiderView>()
                .FirstOrDefault(r => DashboardScene.Label(r, "riderNameLabel") == "Rider" + id)?.AvatarView.GetComponentInChildren<UICachedRawImageView>();
            Assert.True(EngineLoop.RunUntil(() =>
            {
                others.ForEach(o => o.Update());
                return Avatar(77)?.IsLoaded == true && Avatar(78) != null;
            }));
            Assert.Equal(TestApp.ServerUrl + "/cdn/useravatar/78/avatar_mobile.jpg", Avatar(78).Url);
            others.ForEach(o => o.Disconnect());
        }
    }
}
