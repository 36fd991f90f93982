using System;
using System.Collections.Generic;
using UnityEngine;

namespace SylaRiaFramework
{
    /// <summary>
    /// Times code sections by key: the last time taken (seconds) and how often each was measured.
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        public static TimeManager instance;

        public class TimeData
        {
            public string key;
            public float value;
        }

        // one entry per key, in the order first measured; dicCnt holds each key's count
        public TimeData[] timedata = new TimeData[0];
        public Dictionary<string, int> dicCnt = new Dictionary<string, int>();

        private Dictionary<string, long> startTime = new Dictionary<string, long>();

        void Awake()
        {
            instance = this;
        }

        public void CheckStart(string key)
        {
            startTime[key] = System.Diagnostics.Stopwatch.GetTimestamp();
        }

        public void CheckStop(string key)
        {
            long start;
            if (!startTime.TryGetValue(key, out start))
            {
                return;
            }

            int i = Array.FindIndex(timedata, t => t.key == key);
            if (i < 0)
            {
                i = timedata.Length;
                Array.Resize(ref timedata, i + 1);
                timedata[i] = new TimeData { key = key };
                dicCnt[key] = 0;
            }

            timedata[i].value = (float) (System.Diagnostics.Stopwatch.GetTimestamp() - start) /
                                System.Diagnostics.Stopwatch.Frequency;
            dicCnt[key]++;
        }
    }
}
