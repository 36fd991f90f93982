using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the sound clips of the downloaded archive (under persistentDataPath). There is no audio
/// device, so playing a clip prints "SE path"; a clip that is not there plays nothing.
/// </summary>
public class SoundManager
{
    public static SoundManager instance = new SoundManager();

    // bytes of the clips loaded
    public static long soundAmountSize;

    public class Volume
    {
        public float BGM = 1f;
    }

    public Volume volume = new Volume();

    // loaded clips by file
    private Dictionary<string, byte[]> clips = new Dictionary<string, byte[]>();

    public void Play(string path)
    {
        var file = Application.persistentDataPath + "/" + path;
        if (!clips.ContainsKey(file))
        {
            if (!File.Exists(file))
            {
                return;
            }

            clips[file] = File.ReadAllBytes(file);
            soundAmountSize += clips[file].Length;
        }

        System.Console.WriteLine("SE " + path);
    }
}
