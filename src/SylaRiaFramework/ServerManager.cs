using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace SylaRiaFramework
{
    /// <summary>
    /// Talks to the game's server (Server.APP_ROOT): the server time, the chip balance and split archives.
    /// </summary>
    public class ServerManager
    {
        public static ServerManager instance = new ServerManager();

        static readonly HttpClient http = new HttpClient();

        private Task download;
        private int downloadFrame;

        // download state: 0 done, 1 busy, 2 failed; a transfer is seen done no sooner than two frames after it starts
        public int status
        {
            get
            {
                if (download == null) return 0;
                if (!download.IsCompleted || Time.frameCount < downloadFrame + 2) return 1;
                return download.Status == TaskStatus.RanToCompletion ? 0 : 2;
            }
        }

        // of the current part: 0 until it is in, then 1
        public float progress
        {
            get { return download != null && status == 0 ? 1f : 0f; }
        }

        // server clock minus local clock, from the last GetNowTime
        private long timeGap;
        private bool isTimeKnown;

        // the server time now in unix seconds, "" before the first GetNowTime
        public string time
        {
            get { return isTimeKnown ? (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + timeGap).ToString() : string.Empty; }
        }

        public IEnumerator GetNowTime(Action<bool> callback)
        {
            var task = http.GetStringAsync(Server.APP_ROOT + "/time");
            while (!task.IsCompleted) yield return null;
            long now = 0;
            bool ok = task.Status == TaskStatus.RanToCompletion && long.TryParse(task.Result, out now);
            if (ok)
            {
                timeGap = now - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                isTimeKnown = true;
            }
            if (callback != null) callback(ok);
        }

        // the server's balance into User.chip, saved when isSave
        public IEnumerator ServerToLocal(bool isSave = false)
        {
            var task = http.GetStringAsync(Server.APP_ROOT + "/chip");
            while (!task.IsCompleted) yield return null;
            int chip;
            if (task.Status == TaskStatus.RanToCompletion && int.TryParse(task.Result, out chip))
            {
                User.chip = chip;
                if (isSave) User.Save();
            }
        }

        // User.chip to the server
        public IEnumerator LocalToServer(Action<bool> callback = null)
        {
            var task = http.PostAsync(Server.APP_ROOT + "/chip", new StringContent(User.chip.ToString()));
            while (!task.IsCompleted) yield return null;
            bool ok = task.Status == TaskStatus.RanToCompletion && task.Result.IsSuccessStatusCode;
            if (callback != null) callback(ok);
        }

        // takes up the balance the server holds now (chips credited while away or by an offer wall)
        public IEnumerator Renew()
        {
            yield return ServerToLocal(true);
        }

        // fetches part `part` of a split archive (url.ext.part) into persistentDataPath/zip/name.ext.part; false while busy
        public bool Download(string url, string name, string ext, float timeout, int part)
        {
            if (status == 1) return false;
            var file = Application.persistentDataPath + "/zip/" + name + "." + ext + "." + part;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            downloadFrame = Time.frameCount;
            download = Task.Run(async () =>
            {
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
                {
                    File.WriteAllBytes(file, await http.GetByteArrayAsync(url + "." + ext + "." + part, cts.Token));
                }
            });
            return true;
        }
    }
}
