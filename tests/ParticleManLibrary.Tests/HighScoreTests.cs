using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ParticleManLibrary.Entities;
using Xunit;

namespace ParticleManLibrary.Tests
{
    /// <summary>
    /// The high-score server stand-in, on the port that the game's settings name, for as long as the tests run
    /// (when a server already answers there, this one stops at once and the tests use that one)
    /// </summary>
    public class HighScoreServer : IDisposable
    {
        private readonly Process process;

        public HighScoreServer()
        {
            string folder = AppContext.BaseDirectory;
            // Walks up from the build output to the folder that holds the stubs; when no folder
            // does, the walk reaches the root and Path.Combine throws on the null it gets.
            while (!File.Exists(Path.Combine(folder, "stubs", "HighScoreServer", "server.py")))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            process = Process.Start(new ProcessStartInfo("python3") { ArgumentList = { Path.Combine(folder, "stubs", "HighScoreServer", "server.py"), "5110" } });
            // Waits up to 10 seconds for anything to accept a connection on the port, trying about
            // every 50 milliseconds; it need not be the process just started.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try { using (new TcpClient("127.0.0.1", 5110)) return true; }
                catch (SocketException) { Thread.Sleep(50); return false; }
            }, 10000), "The high-score server did not start");
        }

        public void Dispose()
        {
            // A server started while another already answers stops on its own, so it is killed
            // only while it is still running.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }

    [Collection("Game")]
    public class HighScoreTests : IClassFixture<HighScoreServer>
    {
        private const int EntryScreen = 868;
        private const int ScoreboardScreen = 869;

        private readonly GameHost host;

        public HighScoreTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Loads the table from the server, as the game does before the title
        /// </summary>
        private static HighScoreManager LoadTable(TestGame game)
        {
            HighScoreManager scores = TestGame.Get<HighScoreManager>(game.Manager, "highScoreManager");
            scores.LoadHighScores();
            // Loading runs in the background; IsReady tells when the table is there.
            Assert.True(SpinWait.SpinUntil(() => scores.IsReady, 10000));
            return scores;
        }

        /// <summary>
        /// Enters the initials screen with the given points on the scoreboard
        /// </summary>
        private static void EnterWithPoints(TestGame game, int points)
        {
            game.Load(ScoreboardScreen);
            // The points are set while the scoreboard screen is loaded, before the entry screen
            // is.
            game.Messages.SendBroadcast(MessageType.SetPoints, points);
            game.Load(EntryScreen);
            // A further frame lets the entry screen act on the points: with too few for the table
            // it has already moved on to the scoreboard.
            game.Step(1);
        }

        [Fact]
        public void ANewHighScoresInitialsAreEnteredAndSaved()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                HighScoreManager scores = LoadTable(game);
                // 500 over the best score puts the new one first in the table.
                int points = scores.GetHighScore(0) + 500;
                EnterWithPoints(game, points);
                Assert.Equal(EntryScreen, game.ScreenNumber);

                // Each letter as the entry's input picks it: moves through the letters, then takes one
                foreach (int[] moves in new[] { new[] { 1 }, new[] { -1, -1 }, new[] { 1 } })
                {
                    foreach (int move in moves)
                        game.Messages.SendBroadcast(MessageType.NameEntryMove, move);
                    game.Messages.SendBroadcast(MessageType.NameEntrySelect, null);
                }
                // The score is saved to the server in the background; the test waits for that
                // before stepping the frame that leaves the screen.
                Assert.True(SpinWait.SpinUntil(() => scores.IsReady, 10000));
                game.Step(1);
                Assert.Equal(ScoreboardScreen, game.ScreenNumber);

                // Loading again checks that the score reached the server, not only the local
                // table.
                scores.LoadHighScores();
                Assert.True(SpinWait.SpinUntil(() => scores.IsReady, 10000));
                Assert.Equal("BZA", scores.GetHighScoreName(0));
                Assert.Equal(points, scores.GetHighScore(0));
            });
        }

        [Fact]
        public void AScoreBelowTheTableMovesOnWithoutEntry()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                LoadTable(game);
                EnterWithPoints(game, 0);
                Assert.Equal(ScoreboardScreen, game.ScreenNumber);
            });
        }

        [Fact]
        public void WithTheServerDownTheTableStaysEmptyAndTheLeaderboardGoesOn()
        {
            host.Run(() =>
            {
                TestGame game = host.Game;
                GameSettings settings = TestGame.Get<GameSettings>(game.Manager, "gameSettings");
                string uri = settings.NetworkScoresUri;
                // Nothing here starts a server on this port, so loading fails.
                settings.NetworkScoresUri = "http://localhost:5119/";
                try
                {
                    // Ready with no score: the leaderboard shows its error text instead of waiting
                    HighScoreManager scores = LoadTable(game);
                    Assert.Equal(0, scores.GetHighScore(0));
                    game.Load(6);
                    game.Step(1);
                    Assert.Equal(6, game.ScreenNumber);
                }
                finally
                {
                    // Put back so that later tests on the shared game reach the server again.
                    settings.NetworkScoresUri = uri;
                }
            });
        }

        [Fact]
        public void TheHashIsTheMd5OfTheStringBuiltFromTheCleanedTime()
        {
            // The milliseconds are cleaned away; the time is a Friday
            Assert.Equal("f6da18e261e8e9f3c334c0bfe0f08d0d",
                HighScore.GetHash("ms-particle-man-web", "BZA", 7000, new DateTime(2024, 3, 15, 13, 45, 30, 250)));

            // The time sent to the server and hashed is the same on a machine whose dates are written otherwise
            CultureInfo culture = CultureInfo.CurrentCulture;
            // This culture writes dates day first with dots, yet the expected string is month
            // first with slashes, so the format must not follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("03/15/2024 13:45:30", HighScore.GetCleanTimeString(new DateTime(2024, 3, 15, 13, 45, 30, 250)));
                Assert.Equal("f6da18e261e8e9f3c334c0bfe0f08d0d",
                    HighScore.GetHash("ms-particle-man-web", "BZA", 7000, new DateTime(2024, 3, 15, 13, 45, 30, 250)));
            }
            finally
            {
                // This test runs on the test thread, not the game's, and restores the culture so
                // that later tests on that thread are unaffected.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
