using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace SylaRiaFramework
{
    /// <summary>
    /// Joins the downloaded parts (path.1 .. path.N) of an archive and unpacks it under persistentDataPath.
    /// </summary>
    public class Zipper
    {
        public static void UnZip(string path, int parts)
        {
            if (parts <= 0) return;
            using (var zip = File.Create(path))
            {
                for (int i = 1; i <= parts; i++)
                {
                    using (var part = File.OpenRead(path + "." + i)) part.CopyTo(zip);
                }
            }
            ZipFile.ExtractToDirectory(path, Application.persistentDataPath, true);
        }
    }
}
