/*
 * Keeps an in-memory high score table and fills it either from a remote scores service or from
 * local defaults, depending on GameSettings flags. Network loads and saves both start an
 * asynchronous WebClient request, and the shared completion handler replaces the table with the
 * parsed reply, sorts it and sets IsReady again. Callers should wait for IsReady before reading
 * scores. With the leaderboard disabled, the table holds a single entry of 500000. LoadHighScores
 * should run before SaveHighScore, because saving only goes ahead when IsNewHighScore finds a
 * lower stored score.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using SolneLia.Utilities.Silverlight;
using Microsoft.Xna.Framework;
using System.Windows.Browser;

namespace ParticleManLibrary
{
	public class HighScoreManager
	{
		/// <summary>
		/// Local game manager.
		/// </summary>
		protected GameManager gameManager;

		protected GameSettings gameSettings;

		protected List<HighScore> highScores;

		protected string filePath = @"Content\Xml\System\HighScores.xml";

		public bool IsReady { get; set; }

		public HighScoreManager(GameManager gameManager, GameSettings gameSettings)
		{
			this.gameManager = gameManager;
			this.gameSettings = gameSettings;

			IsReady = true;

			filePath = "Content" + GameUtilities.PathSeparator + "Xml" + GameUtilities.PathSeparator + "System" + GameUtilities.PathSeparator + "HighScores.xml";

			highScores = new List<HighScore>();

		}

		public bool IsNewHighScore(int score)
		{
			// True when any stored score is lower than the given one, so an empty table never
			// reports a new high score.
			return highScores.Where(x => x.Score < score).Count() > 0;
		}

		public int GetHighScore()
		{
			return GetHighScore(0);
		}

		public int GetHighScore(int index)
		{
			// Indexes past the end return 0 instead of throwing, and index 0 is the top score
			// after SortScores.
			return index < highScores.Count ? highScores[index].Score : 0;
		}

		public string GetHighScoreName(int index)
		{
			return index < highScores.Count ? highScores[index].Name : string.Empty;
		}

		public bool IsHighScoreBrandNew(int index)
		{
			// An entry counts as brand new for ten seconds after its Time, so a score saved
			// moments ago can be told apart.
			return index < highScores.Count ? DateTime.Now - highScores[index].Time < TimeSpan.FromSeconds(10) : false;
		}

		public void SaveHighScore(string name, int score)
		{
			if (gameSettings.IsLeaderboardEnabled && IsNewHighScore(score))
			{
				// Names are stored as at most three upper-case characters, so "alice" becomes
				// "ALI".
				name = name.ToUpper();
				if (name.Length > 3) name = name.Substring(0, 3);

				if (gameSettings.IsNetworkEnabled)
				{
					var time = DateTime.Now;
					// The table stays empty until the server reply arrives, so the getters return
					// 0 or an empty name in the meantime.
					highScores = new List<HighScore>();
					try
					{
						IsReady = false;
						var client = new WebClient();
						var uri = new Uri(gameSettings.NetworkScoresUri + "scores/create/" + gameSettings.NetworkGameName + "?name=" + UrlEncode(name) + "&score=" + UrlEncode(score.ToString()) + "&time=" + UrlEncode(HighScore.GetCleanTimeString(time)) + "&hash=" + UrlEncode(HighScore.GetHash(gameSettings.NetworkGameName, name, score, time)));
						client.DownloadStringCompleted += client_DownloadStringCompleted;
						client.DownloadStringAsync(uri);
					}
					catch
					{
						// Restores readiness if building or starting the request throws, since no
						// completion callback will follow.
						IsReady = true;
					}
				}
				else
				{
					// Sorting first puts the lowest score last, and that entry is dropped to make
					// room for the new one.
					SortScores();
					highScores.RemoveAt(highScores.Count - 1);
					highScores.Add(new HighScore() { Name = name, Score = score, Time = DateTime.Now });
					SortScores();

					SaveXml();
				}
			}
		}

		protected void SortScores()
		{
			// Highest score comes first, and among equal scores the earlier Time comes first.
			highScores = highScores.OrderByDescending(x => x.Score).ThenBy(x => x.Time).ToList();
		}

		public void LoadHighScores()
		{
			LoadHighScores(0);
		}

		public void LoadHighScores(int delay)
		{
			highScores = new List<HighScore>();

			// Load high scores.
			if (gameSettings.IsLeaderboardEnabled)
			{
				if (gameSettings.IsNetworkEnabled)
				{
					try
					{
						IsReady = false;
						string dataUri = gameSettings.NetworkScoresUri + "scores/index/" + gameSettings.NetworkGameName;
						// A positive delay is passed on to the service as a query parameter.
						if (delay > 0) dataUri += "?delay=" + delay;
						var uri = new Uri(dataUri);
						var client = new WebClient();
						client.DownloadStringCompleted += client_DownloadStringCompleted;
						client.DownloadStringAsync(uri);
					}
					catch
					{
						IsReady = true;
					}
				}
				else
				{
					LoadXml();
				}
			}
			else
			{
				highScores.Add(new HighScore() { Name = "", Score = 500000, Time = DateTime.Now });
			}
		}

		protected void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			// On an error or an empty reply, the current table is kept and only re-sorted.
			if (e.Error == null && !string.IsNullOrEmpty(e.Result))
			{
				highScores = new List<HighScore>();

				var results = e.Result.Split('\n');
				string[] properties;
				foreach (var result in results)
				{
					properties = result.Split('\t');
					// Each line holds a name, a score and a time separated by tabs, and the time
					// is parsed with GameUtilities.CultureInfo.
					highScores.Add(new HighScore() { Name = properties[0], Score = int.Parse(properties[1]), Time = DateTime.Parse(properties[2], GameUtilities.CultureInfo) });
				}
			}

			SortScores();

			IsReady = true;
		}

		protected string UrlEncode(string value)
		{
			string output = "";
			for (int i = 0; i < value.Length; i++)
			{
				// Letters and digits pass through unchanged, and every other character becomes %
				// plus its code in at least two lowercase hex digits, so a space becomes "%20".
				if (Char.IsLetterOrDigit(value[i]))
					output += value[i];
				else
					output += "%" + ConvertToHex(value[i].ToString());
			}
			return output;
		}

		public string ConvertToHex(string asciiString)
		{
			string hex = "";
			foreach (char c in asciiString)
			{
				hex += String.Format("{0:x2}", (int)c);
			}
			return hex;
		}

		protected void LoadXml()
		{
			var time = DateTime.Now;

			highScores = new List<HighScore>();

			// Produces ten entries from 5000 down to 500 in steps of 500, all sharing one
			// timestamp.
			for (int i = 5000; i > 0; i -= 500)
				highScores.Add(new HighScore() { Name = "", Score = i, Time = time });

			SortScores();
		}

		protected void SaveXml()
		{
			SaveXml(null);
		}

		protected void SaveXml(Stream stream)
		{
		}
	}
}
