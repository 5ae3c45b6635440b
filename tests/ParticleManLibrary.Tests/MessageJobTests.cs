using System.Linq;
using FarseerPhysics.Dynamics;
using ParticleManLibrary.Entities;
using ParticleManLibrary.Entities.Components.Spatial.Physics;
using Xunit;

namespace ParticleManLibrary.Tests
{
    [Collection("Game")]
    public class MessageJobTests
    {
        private readonly GameHost host;

        public MessageJobTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void ABosssLastHitBreaksThePlayerIntoParticlesThatReformIt()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(867);
                Recorder shown = game.ListenTo<PlayerPhysicsComponent>(MessageType.Hide, MessageType.Show);
                Recorder merge = game.Listen(MessageType.ParticlesMerging, MessageType.ParticlesMerged);
                Assert.True(game.StepUntil(() => merge.Received.Count == 2, 600));
                Assert.Equal(new[] { MessageType.ParticlesMerging, MessageType.ParticlesMerged }, merge.Received.Select(r => r.Key));
                Assert.Equal(new[] { MessageType.Hide, MessageType.Show }, shown.Received.Select(r => r.Key));
            });
        }

        [Fact]
        public void ABoostPadPushesThePlayerAlongItsBoost()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(870);
                Body player = game.Body<PlayerPhysicsComponent>();

                // The pad boosts upwards while the player rolls right
                Assert.True(game.StepUntil(() => player.LinearVelocity.Y < -3, 60));
            });
        }

        [Fact]
        public void AContinueBringsBackTheSavedScreenPointsAndLives()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(871);
                game.Messages.SendBroadcast(MessageType.Points, new Points(1200));
                game.Messages.SendBroadcast(MessageType.SubtractLife, null);
                game.Load(872);
                game.Messages.SendBroadcast(MessageType.Points, new Points(300));
                game.Messages.SendBroadcast(MessageType.SubtractLife, null);
                game.Load(873);
                game.Step(1);
                Assert.Equal(872, game.ScreenNumber);

                Recorder answers = game.Listen(MessageType.PointsResponse, MessageType.LivesResponse);
                game.Messages.SendBroadcast(MessageType.PointsRequest, null);
                game.Messages.SendBroadcast(MessageType.LivesRequest, null);
                Assert.Equal(new object[] { 1200, 2 }, answers.Received.Select(r => r.Value));
            });
        }

        [Fact]
        public void ADeathOnALevelLeavesTheContinueSavedOnArrivingThere()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(871);
                game.Load(3);
                Recorder died = game.Listen(MessageType.SubtractLife);
                game.Messages.SendBroadcast(MessageType.Kill, null);
                Assert.True(game.StepUntil(() => died.Received.Count == 1, 400));
                game.Step(1);
                game.Load(873);
                game.Step(1);
                Assert.Equal(3, game.ScreenNumber);

                Recorder answers = game.Listen(MessageType.LivesResponse);
                game.Messages.SendBroadcast(MessageType.LivesRequest, null);
                Assert.Equal(new object[] { 3 }, answers.Received.Select(r => r.Value));
            });
        }
    }
}
