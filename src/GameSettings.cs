/*
 * Holds game options with default values, which are then overridden from an XML settings file read
 * from the library's resources. Each element whose name matches a public property of the object
 * sets that property, so the file can hold any subset of them, and other elements are skipped.
 * After loading, the scores address is made to end with a slash.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Xml;

namespace ParticleManLibrary
{
    public class GameSettings
    {
        private bool isAudioMuted; public bool IsAudioMuted { get { return isAudioMuted; } set { isAudioMuted = value; } }
        private bool isScreenScalingEnabled; public bool IsScreenScalingEnabled { get { return isScreenScalingEnabled; } set { isScreenScalingEnabled = value; } }
        private bool isBloomEnabled; public bool IsBloomEnabled { get { return isBloomEnabled; } set { isBloomEnabled = value; } }
        private bool isFrameRateCounterEnabled; public bool IsFrameRateCounterEnabled { get { return isFrameRateCounterEnabled; } set { isFrameRateCounterEnabled = value; } }
        private bool isSafeSizeEnabled; public bool IsSafeSizeEnabled { get { return isSafeSizeEnabled; } set { isSafeSizeEnabled = value; } }
        private float mouseSensitivity; public float MouseSensitivity { get { return mouseSensitivity; } set { mouseSensitivity = value; } }

        private bool isNetworkEnabled; public bool IsNetworkEnabled { get { return isNetworkEnabled; } set { isNetworkEnabled = value; } }
        private string networkScoresUri; public string NetworkScoresUri { get { return networkScoresUri; } set { networkScoresUri = value; } }
        private string networkGameName; public string NetworkGameName { get { return networkGameName; } set { networkGameName = value; } }

        private bool isLeaderboardEnabled; public bool IsLeaderboardEnabled { get { return isLeaderboardEnabled; } set { isLeaderboardEnabled = value; } }

        private string audioPath; public string AudioPath { get { return audioPath; } set { audioPath = value; } }

        protected string filePath = @"Content\Xml\System\GameSettings.xml";

        public GameSettings()
            : base()
        {
            IsAudioMuted = false;
            IsScreenScalingEnabled = false;
            IsBloomEnabled = false;
            IsFrameRateCounterEnabled = false;
            IsSafeSizeEnabled = false;
            IsNetworkEnabled = true;
            IsLeaderboardEnabled = true;

            MouseSensitivity = 0;
            AudioPath = "Audio" + GameUtilities.PathSeparator + "Mp3" + GameUtilities.PathSeparator;

            NetworkScoresUri = "http://scores.example/";
            NetworkGameName = "ms-particle-man-web";

            // Rebuilt with GameUtilities.PathSeparator, replacing the initializer's backslash path
            // before LoadXml uses it.
            filePath = "Content" + GameUtilities.PathSeparator + "Xml" + GameUtilities.PathSeparator + "System" + GameUtilities.PathSeparator + "GameSettings.xml";
            LoadXml();

            // Runs after LoadXml so a value from the file is normalized too.
            if (!NetworkScoresUri.EndsWith("/")) NetworkScoresUri += "/";
        }

        /// <summary>
        /// Sets each setting that the settings file holds, by its name
        /// </summary>
        protected void LoadXml()
        {
            // The path is resolved as a component resource of the ParticleManLibrary assembly.
            // CloseInput makes disposing the reader close the resource stream.
            using (XmlReader reader = XmlReader.Create(Application.GetResourceStream(new Uri("/ParticleManLibrary;component/" + filePath, UriKind.Relative)).Stream, new XmlReaderSettings { CloseInput = true }))
            {
                PropertyInfo property;
                while (!reader.EOF)
                {
                    // ReadElementContentAsString moves the reader past the matched element, so
                    // only unmatched nodes need Read. Text is converted using
                    // GameUtilities.CultureInfo, so <MouseSensitivity>0.5</MouseSensitivity> sets
                    // 0.5f. A matched element with child elements, or text that won't convert to
                    // the property's type, throws and fails construction.
                    if (reader.NodeType == XmlNodeType.Element && (property = GetType().GetProperty(reader.Name)) != null)
                        property.SetValue(this, Convert.ChangeType(reader.ReadElementContentAsString(), property.PropertyType, GameUtilities.CultureInfo), null);
                    else
                        reader.Read();
                }
            }
        }
    }
}
