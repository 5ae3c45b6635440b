/*
 * A score record, plus helpers that drop sub-second precision from times and build an MD5 digest
 * from the game, name, score and time.
 */
using System;

namespace ParticleManLibrary
{
    public class HighScore
    {
        public string Name;
        public int Score;
        public DateTime Time;

        public static string GetCleanTimeString(DateTime time)
        {
            return time.ToString("MM/dd/yyyy HH:mm:ss", GameUtilities.CultureInfo);
        }

        /// <summary>
        /// Formats to whole seconds with the same culture and parses back, so two times within the
        /// same second compare equal and hash alike.
        /// </summary>
        public static DateTime GetCleanTime(DateTime time)
        {
            return DateTime.Parse(GetCleanTimeString(time), GameUtilities.CultureInfo);
        }

        public static string GetHash(string game, string name, int score, DateTime time)
        {
            string s = "";

            time = GetCleanTime(time);

            // Interleaves name, weekday-name and game characters for each position in game. For
            // example, game "AB" and name "Z" on a Monday give "ZMAoB". Name characters beyond the
            // game's length appear only in the reversed part below.
            for (int i = 0; i < game.Length; i++)
            {
                if (name.Length > i) s += name[i].ToString();
                if (time.DayOfWeek.ToString().Length > i) s += time.DayOfWeek.ToString()[i].ToString();
                s += game[i].ToString();
            }

            s += time.Ticks.ToString();

            for (int i = 0; i < name.Length; i++)
            {
                s += name[name.Length - 1 - i].ToString();
            }

            s += score.ToString();

            return SolneLia.Utilities.Silverlight.MD5.GetMd5String(s);
        }
    }
}
