/*
 * Tests game behaviour that runs through messages, timed jobs, particles and the continue screen.
 * Each test hands its body to host.Run, so it runs on the game's own thread. It loads a screen
 * into the one game that every class in the "Game" collection shares, attaches Recorders, steps
 * frames and then asserts on the recorded messages or on body and screen state. Every test loads
 * its screen first because the game carries over from whichever test ran before.
 */
using System;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ParticleManLibrary.Entities;
using ParticleManLibrary.Entities.Components.Spatial.Graphics;
using ParticleManLibrary.Entities.Components.Spatial.Physics;
using Xunit;

namespace ParticleManLibrary.Tests
{
    [Collection("Game")]
    public class MessageJobTests
    {
        /// <summary>
        /// The collection fixture shared with the other "Game" test classes; xUnit passes the same
        /// instance to each of them.
        /// </summary>
        private readonly GameHost host;

        public MessageJobTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void ABosssLastHitBreaksThePlayerIntoParticlesThatReformIt()
        {
            // Run blocks until the lambda ends on the game thread, and an assertion that fails
            // inside it comes back wrapped in an AggregateException.
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(867);
                // ListenTo registers message listeners on the player's entity, so it hears Hide
                // and Show passed between that entity's components, not broadcasts.
                Recorder shown = game.ListenTo<PlayerPhysicsComponent>(MessageType.Hide, MessageType.Show);
                // Listening starts after Load, so nothing sent while the screen loaded is counted.
                Recorder merge = game.Listen(MessageType.ParticlesMerging, MessageType.ParticlesMerged);
                // StepUntil checks the condition before each step and once more at the end, so
                // this fails if both merge broadcasts have not arrived within 600 frames.
                Assert.True(game.StepUntil(() => merge.Received.Count == 2, 600));
                Assert.Equal(new[] { MessageType.ParticlesMerging, MessageType.ParticlesMerged }, merge.Received.Select(r => r.Key));
                // Exactly one Hide while broken and one Show on reforming; any extra message would
                // fail the comparison.
                Assert.Equal(new[] { MessageType.Hide, MessageType.Show }, shown.Received.Select(r => r.Key));
            });
        }

        [Fact]
        public void ASecondBreakWhileTheFirstGoesInReformsThePlayerStill()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(867);
                Recorder merge = game.Listen(MessageType.ParticlesMerging, MessageType.ParticlesMerged);
                // Waits only for the first ParticlesMerging, so the second break lands while the
                // particles are still going in.
                Assert.True(game.StepUntil(() => merge.Received.Count == 1, 600));
                game.Messages.SendBroadcast(MessageType.BossCollisionFinal, null);
                Assert.True(game.StepUntil(() => merge.Received.Count == 3, 600));
                // Two merges start but only one finishes, and the player is still reformed once at
                // the end.
                Assert.Equal(new[] { MessageType.ParticlesMerging, MessageType.ParticlesMerging, MessageType.ParticlesMerged }, merge.Received.Select(r => r.Key));
            });
        }

        [Fact]
        public void AParticleFadesAsItAges()
        {
            host.Run(() =>
            {
                GraphicsDevice device = host.Game.GraphicsDevice;
                Texture2D white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });
                SpriteBatch spriteBatch = new SpriteBatch(device);
                // A fixed 1000 ms life and a fixed size make the fade at a given age a known
                // value.
                ParticleSettings settings = new ParticleSettings(Vector2.Zero) { IsPositionCenter = false, SizeMin = 14, SizeMax = 14, UseManualVelocity = true,
                    LifeSpanMin = TimeSpan.FromMilliseconds(1000), LifeSpanMax = TimeSpan.FromMilliseconds(1000) };
                Particle particle = new Particle(spriteBatch, white, Color.White, settings);
                // Ages the particle by 500 ms, half of its 1000 ms life.
                particle.Update(new SimpleGameTime(false) { ElapsedGameTime = TimeSpan.FromMilliseconds(500) });
                particle.Update(new SimpleGameTime { ElapsedGameTime = TimeSpan.Zero });

                // Half its life gone, it is drawn at three quarters of its opacity
                using (RenderTarget2D target = new RenderTarget2D(device, 1, 1))
                {
                    // A 1x1 target cleared to black makes the red channel of its single pixel
                    // measure the particle's opacity.
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    spriteBatch.Begin();
                    particle.Draw(new SimpleGameTime());
                    spriteBatch.End();
                    device.SetRenderTarget(null);
                    Color[] pixel = new Color[1];
                    target.GetData(pixel);
                    // Three quarters of 255 is 191.25, and the range allows for rounding in
                    // blending.
                    Assert.InRange(pixel[0].R, 189, 193);
                }
            });
        }

        [Fact]
        public void ABoostPadPushesThePlayerAlongItsBoost()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(870);
                // The body is read by reflection from the player physics component's body field.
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
                // Screen 871 gains 1200 points and loses a life; screen 872 then gains 300 more
                // and loses another before 873 is loaded.
                game.Load(871);
                game.Messages.SendBroadcast(MessageType.Points, new Points(1200));
                game.Messages.SendBroadcast(MessageType.SubtractLife, null);
                game.Load(872);
                game.Messages.SendBroadcast(MessageType.Points, new Points(300));
                game.Messages.SendBroadcast(MessageType.SubtractLife, null);
                game.Load(873);
                game.Step(1);
                // The continue went back to 872, the last screen played.
                Assert.Equal(872, game.ScreenNumber);

                // No frame is stepped before the assertion, so the responses must arrive during
                // SendBroadcast itself.
                Recorder answers = game.Listen(MessageType.PointsResponse, MessageType.LivesResponse);
                game.Messages.SendBroadcast(MessageType.PointsRequest, null);
                game.Messages.SendBroadcast(MessageType.LivesRequest, null);
                // These are the values held on arriving at 872: 1200 points and the lives left
                // after the first loss. The 300 points and the life lost on 872 are undone.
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
                // Waits up to 400 frames for the Kill to take a life.
                Assert.True(game.StepUntil(() => died.Received.Count == 1, 400));
                game.Step(1);
                game.Load(873);
                game.Step(1);
                Assert.Equal(3, game.ScreenNumber);

                Recorder answers = game.Listen(MessageType.LivesResponse);
                game.Messages.SendBroadcast(MessageType.LivesRequest, null);
                // The continue restores the lives saved on arriving at screen 3, not the count
                // left after the death.
                Assert.Equal(new object[] { 3 }, answers.Received.Select(r => r.Value));
            });
        }
    }
}
