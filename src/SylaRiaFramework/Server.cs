using System.Collections.Generic;

namespace SylaRiaFramework
{
    /// <summary>
    /// Where the game's server is, and the settings it binds (bind.txt, one "key,value" a line).
    /// </summary>
    public class Server
    {
        // set by the host and the tests
        public static string APP_ROOT = string.Empty;

        static Dictionary<string, string> bind = new Dictionary<string, string>();

        // "" when the server did not bind the key
        public static string GetBind(string key)
        {
            string value;
            return bind.TryGetValue(key, out value) ? value : string.Empty;
        }

        // the value is everything after the first comma
        public static void LoadBind(string text)
        {
            foreach (var line in text.Replace("\r", string.Empty).Split('\n'))
            {
                int comma = line.IndexOf(',');
                if (comma <= 0) continue;
                bind[line.Substring(0, comma)] = line.Substring(comma + 1);
            }
        }
    }
}
