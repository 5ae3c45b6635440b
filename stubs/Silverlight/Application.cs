// A plain stand-in for Silverlight's System.Windows, the browser plug-in host that the game was written for:
// only what the game calls. Resources are read from the game's built content beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Windows
{
    public class Application
    {
        public SilverlightHost Host { get; } = new SilverlightHost();

        /// <summary>
        /// Opens "/ParticleManLibrary;component/path" as the file at path under the program's folder
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = uriResource.OriginalString;
            path = path.Substring(path.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
            return new StreamResourceInfo { Stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, path)) };
        }
    }

    public class SilverlightHost
    {
        public IDictionary<string, string> InitParams { get; } = new Dictionary<string, string>();
    }

    public class StreamResourceInfo
    {
        public Stream Stream { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
