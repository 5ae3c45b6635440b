/*
 * Checks through the shared host that focus changes drive pausing: after a screen loads, losing
 * focus sets IsPaused and regaining it clears it again.
 */
using ParticleManLibrary.Entities;
using Xunit;

namespace ParticleManLibrary.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameHost host;

        public StartTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void LosingFocusPausesAndRegainingItResumes()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                // Screen 800 lies in the range that the screen tests skip.
                game.Load(800);
                game.OnFocusChanged(false);
                Assert.True(game.IsPaused);
                game.OnFocusChanged(true);
                Assert.False(game.IsPaused);
            });
        }
    }
}
