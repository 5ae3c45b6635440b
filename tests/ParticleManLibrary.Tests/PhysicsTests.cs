/*
 * Tests how the player's physics body meets walls, pellets, paralyzers, lifts, breakables, dark
 * matter and a boss. Each test loads its own screen into the shared game and reads the Farseer
 * bodies through TestGame.Body. It then steps a fixed or bounded number of frames and asserts on
 * velocities and positions, and on the messages its Recorders caught.
 */
using System;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using ParticleManLibrary.Entities;
using ParticleManLibrary.Entities.Components.Spatial.Physics;
using Xunit;

namespace ParticleManLibrary.Tests
{
    /// <summary>
    /// The player against each kind of object, each on a screen of its own where the player rolls at it
    /// </summary>
    [Collection("Game")]
    public class PhysicsTests
    {
        private readonly GameHost host;

        public PhysicsTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void ThePlayerBouncesOffAWall()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(860);
                Body player = game.Body<PlayerPhysicsComponent>();
                Recorder directions = game.ListenTo<PlayerPhysicsComponent>(MessageType.DirectionXChanged, MessageType.DirectionYChanged);
                // The player starts rolling right, so a negative X later can only come from the
                // bounce.
                Assert.True(player.LinearVelocity.X > 0);
                Assert.True(game.StepUntil(() => player.LinearVelocity.X < 0, 60));

                // It rolled into a corner, so it turned both ways in the same step
                Assert.True(player.LinearVelocity.Y < 0);
                // Each direction change is reported once, X first and then Y.
                Assert.Equal(new[] { MessageType.DirectionXChanged, MessageType.DirectionYChanged }, directions.Received.Select(r => r.Key));
            });
        }

        [Fact]
        public void ThePlayerEatsAPelletOnceAndRollsThrough()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(861);
                Body pellet = game.Body<PelletPhysicsComponent>();
                Recorder eaten = game.Listen(MessageType.Pellet);
                game.Step(60);
                // A single Pellet broadcast over 60 frames: the pellet is not counted again while
                // the player overlaps it.
                Assert.Single(eaten.Received);
                // The player ends past the pellet's x, so the pellet did not stop it.
                Assert.True(game.Body<PlayerPhysicsComponent>().Position.X > pellet.Position.X);
            });
        }

        [Fact]
        public void AParalyzerHoldsThePlayerAgainstItsInput()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(862);
                Body player = game.Body<PlayerPhysicsComponent>();
                Recorder paralyzed = game.ListenTo<PlayerPhysicsComponent>(MessageType.Paralyzed);
                // The input is sent before every one of 120 frames.
                for (int i = 0; i < 120; i++)
                {
                    // The right key held down, as the player's input sends it
                    game.Messages.SendBroadcast(MessageType.PlayerMove, new Vector2(22, 0));
                    game.Step(1);
                }
                // Exactly one Paralyzed message was sent, and it carried true.
                Assert.Equal(new object[] { true }, paralyzed.Data(MessageType.Paralyzed));
                // The speed stays below 0.01 despite the constant input.
                Assert.True(player.LinearVelocity.Length() < 0.01f);
            });
        }

        [Fact]
        public void ALiftCarriesThePlayerUpAtItsOwnSpeed()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(863);
                Body player = game.Body<PlayerPhysicsComponent>();
                float start = player.Position.Y;
                game.Step(90);
                // Negative Y is upward here; the player must have risen more than half a unit.
                Assert.True(player.Position.Y < start - 0.5f);
                // The vertical velocity matches -1 to three decimals, the lift's speed, whatever
                // the player's own motion.
                Assert.Equal(-1, player.LinearVelocity.Y, 3);
            });
        }

        [Fact]
        public void ABreakableBreaksAndLetsThePlayerThrough()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(864);
                Body player = game.Body<PlayerPhysicsComponent>();
                Recorder killed = game.ListenTo<BreakablePhysicsComponent>(MessageType.Kill);
                Recorder points = game.Listen(MessageType.Points);
                game.Step(40);
                Assert.Single(killed.Received);
                // There is exactly one Points broadcast, worth exactly Points.Breakable.
                Assert.Equal(Points.Breakable, ((Points)points.Data(MessageType.Points).Single()).PointValue);
                // Still moving right after the break, so the breakable no longer blocks it.
                Assert.True(player.LinearVelocity.X > 0);
            });
        }

        [Fact]
        public void DarkMatterIsTakenForItsMultipliedPoints()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                game.Load(865);
                Body player = game.Body<PlayerPhysicsComponent>();
                Recorder killed = game.ListenTo<DarkMatterPhysicsComponent>(MessageType.Kill);
                Recorder points = game.Listen(MessageType.Points);
                game.Step(40);
                Assert.Single(killed.Received);
                // The dark matter's value arrives doubled, in a single Points broadcast.
                Assert.Equal(2 * Points.DarkMatter, ((Points)points.Data(MessageType.Points).Single()).PointValue);
                Assert.True(player.LinearVelocity.X > 0);
            });
        }

        [Fact]
        public void ABossCountsOnlyAHitAtItsCollisionImpulse()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;

                // The boss does not move, so a hit at a speed bounces back at it: an impulse of twice the speed
                Func<float, int> hits = speed =>
                {
                    // Each trial reloads the screen, so the two speeds do not affect each other.
                    game.Load(866);
                    Recorder collisions = game.ListenTo<Boss1PhysicsComponent>(MessageType.Collision);
                    game.Messages.SendBroadcast(MessageType.PlayerMove, new Vector2(150 * speed, 0));
                    game.Step(90);
                    return collisions.Received.Count;
                };

                // The impulses are 4.8 and 5.2, so the boss's threshold lies between them.
                Assert.Equal(0, hits(2.4f));
                Assert.Equal(1, hits(2.6f));
            });
        }
    }
}
