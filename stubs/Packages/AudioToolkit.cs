// Stand-in for the ClockStone Audio Toolkit (no sound device): AudioController keeps what plays and at which volumes, and prints what starts.
using System.Collections.Generic;
using System.Linq;
using ClockStone;
using UnityEngine;

public static class AudioController
{
    /// <summary>Seconds a sound started with Play lasts (there are no clips to time it); music and ids in Loops play until stopped.</summary>
    public static float SoundLength = 1f;
    public static readonly HashSet<string> Loops = new HashSet<string>();
    /// <summary>The category of each audio id, set by the host as the toolkit's inspector does; music is "Music".</summary>
    public static readonly Dictionary<string, string> Categories = new Dictionary<string, string>();
    public static readonly Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>();
    /// <summary>Every audio id started, in order.</summary>
    public static readonly List<string> Played = new List<string>();
    static readonly List<AudioObject> started = new List<AudioObject>();

    public static float GlobalVolume { get; private set; } = 1f;
    public static AudioObject Music { get; private set; }

    public static string MusicId
    {
        get { return Music != null && Music.IsPlaying() ? Music.audioID : null; }
    }

    public static List<AudioObject> Playing
    {
        get
        {
            started.RemoveAll(o => !o.IsPlaying());
            return started.ToList();
        }
    }

    public static AudioObject Play(string audioID)
    {
        string category;
        Categories.TryGetValue(audioID, out category);
        Debug.Log("[audio] play " + audioID);
        return Start(audioID, category, 1f, 0f, Loops.Contains(audioID));
    }

    public static AudioObject PlayMusic(string audioID)
    {
        return PlayMusic(audioID, 1f, 0f, 0f);
    }

    public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
    {
        if (Music != null)
        {
            Music.Stop();
        }
        Debug.Log("[audio] music " + audioID);
        Music = Start(audioID, "Music", volume, delay, true);
        return Music;
    }

    public static bool IsPlaying(string audioID)
    {
        return Playing.Any(o => o.audioID == audioID);
    }

    public static void SetGlobalVolume(float volume)
    {
        GlobalVolume = volume;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        CategoryVolumes[name] = volume;
    }

    /// <summary>Host side: stops everything and forgets volumes and history (tests call it with Engine.Reset).</summary>
    public static void Reset()
    {
        started.Clear();
        Played.Clear();
        CategoryVolumes.Clear();
        Music = null;
        GlobalVolume = 1f;
    }

    static AudioObject Start(string audioID, string category, float volume, float delay, bool loop)
    {
        var source = new AudioSource();
        source.clip = new AudioClip();
        source.clip.name = audioID;
        var obj = new AudioObject(audioID, category, volume, delay, loop ? float.PositiveInfinity : SoundLength, source);
        started.Add(obj);
        Played.Add(audioID);
        return obj;
    }
}

namespace ClockStone
{
    public class AudioObject
    {
        public readonly string audioID;
        public readonly string category;
        public readonly float volumeItem;
        public readonly AudioSource primaryAudioSource;
        readonly float createdTime;
        readonly float startTime;
        readonly float length;
        bool stopped;

        internal AudioObject(string audioID, string category, float volume, float delay, float length, AudioSource source)
        {
            createdTime = Time.time;
            startTime = Time.time + delay;
            this.audioID = audioID;
            this.category = category;
            volumeItem = volume;
            this.length = length;
            primaryAudioSource = source;
        }

        /// <summary>What it sounds at: its own volume times its category's and the global volume.</summary>
        public float volume
        {
            get
            {
                float categoryVolume;
                if (category == null || !AudioController.CategoryVolumes.TryGetValue(category, out categoryVolume))
                {
                    categoryVolume = 1f;
                }
                return volumeItem * categoryVolume * AudioController.GlobalVolume;
            }
        }

        /// <summary>True until it ends or is stopped (a delayed one counts from its call); false for one left from before a time reset.</summary>
        public bool IsPlaying()
        {
            return !stopped && Time.time >= createdTime && Time.time < startTime + length;
        }

        public void Stop()
        {
            stopped = true;
        }

        public static implicit operator bool(AudioObject obj)
        {
            return !ReferenceEquals(obj, null);
        }
    }
}
