/*
 * Checks the game against the screen XML files in the build output, plus one expression calculator
 * case. GameScreens supplies the screen numbers that both screen tests use: one loads and steps
 * each screen through the shared host, the other matches component types against the screens'
 * Component elements.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ParticleManLibrary.Entities;
using Xunit;

namespace ParticleManLibrary.Tests
{
    [Collection("Game")]
    public class ScreenTests
    {
        private static readonly string screensFolder = Path.Combine(AppContext.BaseDirectory, "Content", "Xml", "Screens");

        private readonly GameHost host;

        public ScreenTests(GameHost host)
        {
            this.host = host;
        }

        private static int[] GameScreens()
        {
            // File names must parse as integers or int.Parse throws; numbers 800 to 899 are left
            // out, so 805.xml is skipped while 012.xml gives 12.
            return Directory.GetFiles(screensFolder, "*.xml").Select(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Where(n => n < 800 || n > 899).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void EveryScreenLoadsAndRuns()
        {
            foreach (int screen in GameScreens())
            {
                // Each screen gets its own host.Run call, and a screen holding exactly one entity
                // already fails the check.
                host.Run(() =>
                {
                    host.Game.Load(screen);
                    Assert.True(host.Game.Entities.Count > 1, "screen " + screen + " is empty");
                    host.Game.Step(10);
                });
            }
        }

        [Fact]
        public void ABracketThatComesOutNegativeGivesItsSignToTheNumber()
        {
            ExpressionCalculator calculator = new ExpressionCalculator(960, 720, Microsoft.Xna.Framework.Matrix.Identity);
            // The bracket must come out as -70 for the result to be 960 + 70 = 1030.
            Assert.Equal(1030, calculator.Calculate("PlayWidth - (PlayLeft - 70)"));
        }

        /// <summary>
        /// Every component type that screens build is placed where it does its job (GameManager makes its own)
        /// </summary>
        [Fact]
        public void EveryComponentTypeIsPlacedOnAScreen()
        {
            // Names are rebuilt zero-padded to three digits, so screen 12 is read from 012.xml.
            var placed = GameScreens().SelectMany(n => XDocument.Load(Path.Combine(screensFolder, n.ToString("000") + ".xml")).Descendants("Component"))
                .Select(c => "ParticleManLibrary.Entities.Components." + (string)c.Attribute("Type")).ToHashSet();
            var components = typeof(Component).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Component)) && !t.IsAbstract && t.Namespace.StartsWith("ParticleManLibrary.Entities.Components") && t.Name != "GameManagerComponent")
                .Select(t => t.FullName);
            // Comparing against an empty string puts the names of any unplaced types into the
            // failure message.
            Assert.Equal("", string.Join(", ", components.Where(c => !placed.Contains(c))));
        }
    }
}
