/*
 * Shows runtime stats in the attached Text. Every frame profileStatus samples gen-0 GC counts and
 * managed memory, while Update collects per-frame fps and rewrites the text only when a 60-sample
 * average is ready.
 */
using UnityEngine;
using System;
using System.Text;
using UnityEngine.SocialPlatforms;
using SylaRiaFramework;
using UnityEngine.UI;

public class Console : MonoBehaviour
{
    public const int SIZE_KB = 1024;
    public const int SIZE_MB = 1048576;

    /// <summary>
    /// When set in the inspector, Start wipes all saved PlayerPrefs.
    /// </summary>
    public bool isPlayerPrefsDeleteAll = false;
    private Text TM;

    int fpsCnt;
    float fps;
    float fpsSum;
    float fpsAve;
    long m_UsedMemSize;
    long m_MaxUsedMemSize;
    long m_CollectMemSize;

    float m_LastCollectTime;
    float m_LastCollectNum;
    float m_CollectDeltaTime;
    float m_LastCollectDeltaTime;

    long m_AllocRate;
    /// <summary>
    /// Starts far in the past so the first profileStatus call passes the 0.3 s check at once.
    /// </summary>
    float m_LastAllocSet = -9999;
    long m_LastAllocMemSize;

    string data;
    int admobBannerWidth = 0;
    int admobBannerHeight = 0;

    void Start()
    {
        TM = this.GetComponent<Text>();

        fpsCnt = 0;
        fps = 0;
        fpsSum = 0;
        fpsAve = 0;
        if (isPlayerPrefsDeleteAll)
        {
            PlayerPrefs.DeleteAll();
        }
    }

    void Update()
    {
        // Profile Status 編
        StringBuilder sb = new StringBuilder();
        profileStatus();

        fps = 1f / Time.deltaTime;
        fpsCnt++;
        // Frames 1 to 60 add their fps to the sum; frame 61 averages those 60 samples and resets,
        // so the text refreshes every 61 frames.
        if (fpsCnt > 60)
        {
            fpsAve = fpsSum / 60;
            fpsCnt = 0;
            fpsSum = 0;
        }
        else
        {
            fpsSum += fps;
            // Returning here skips the text rebuild, but profileStatus above has already run for
            // this frame.
            return;
        }

        sb.AppendLine(fpsAve.ToString("0.000") + " FPS ave");



        sb.AppendLine("UsedMem:" + (m_UsedMemSize / (float)SIZE_MB).ToString("0.00") + "MB");
        sb.AppendLine("MAXUsedMem:" + (m_MaxUsedMemSize / (float)SIZE_MB).ToString("0.00") + "MB");
        sb.AppendLine("UsedProgHeap:" + (UnityEngine.Profiler.usedHeapSize / (float)SIZE_MB).ToString("0.00") + "MB");
        sb.AppendLine("MonoUsed:" + (UnityEngine.Profiler.GetMonoUsedSize() / (float)SIZE_MB).ToString("0.00") + "MB");
        sb.AppendLine("MonoHeap:" + (UnityEngine.Profiler.GetMonoHeapSize() / (float)SIZE_MB).ToString("0.00") + "MB");
        sb.AppendLine("TotalAllocMem:" + (UnityEngine.Profiler.GetTotalAllocatedMemory() / (float)SIZE_MB).ToString("0.00") + "MB");
        sb.AppendLine("TextureSizeOnMem:" + (SylaRiaFramework.Util.texAmountSize / (float)SIZE_MB).ToString("0.00") + "MB");
        sb.AppendLine("audioSizeOnMem:" + (SoundManager.soundAmountSize / (float)SIZE_MB).ToString("0.00") + "MB");

        sb.AppendLine("CollectMemSize:" + m_CollectMemSize);
        sb.AppendLine("CollectDeltaTime:" + m_CollectDeltaTime + "/" + m_LastCollectDeltaTime);
        sb.AppendLine("AllocRate:" + m_AllocRate);

        TM.text = sb.ToString();
    }

    void profileStatus()
    {
        //コレクトされた回数
        int collectCount = System.GC.CollectionCount(0);
        // A change in the gen-0 collection count marks a collection since the last frame.
        if (m_LastCollectNum != collectCount)
        {
            m_LastCollectNum = collectCount;
            m_CollectDeltaTime = Time.realtimeSinceStartup - m_LastCollectTime;
            m_LastCollectTime = Time.realtimeSinceStartup;
            m_LastCollectDeltaTime = Time.deltaTime;
            // m_UsedMemSize still holds last frame's reading here, so this records memory before
            // the collection.
            m_CollectMemSize = m_UsedMemSize;

        }

        // Passing false reads the size without forcing a collection.
        m_UsedMemSize = System.GC.GetTotalMemory(false);
        if (m_UsedMemSize > m_MaxUsedMemSize)
        {
            m_MaxUsedMemSize = m_UsedMemSize;
        }

        // Every 0.3 s the rate becomes growth since the previous sample; a drop, as after a
        // collection, keeps the previous rate.
        if (Time.realtimeSinceStartup - m_LastAllocSet > 0.3f)
        {
            long sizeDiff = m_UsedMemSize - m_LastAllocMemSize;
            m_LastAllocMemSize = m_UsedMemSize;
            m_LastAllocSet = Time.realtimeSinceStartup;

            if (sizeDiff >= 0)
            {
                m_AllocRate = sizeDiff;
            }
        }
    }
}
