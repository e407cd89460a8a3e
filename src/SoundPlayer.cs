/*
 * Plays named audio clips through one scene-wide SoundPlayer. Clips are registered under an id in
 * a serialized list, each with a limit on simultaneous channels. Playing an id picks or creates an
 * AudioSourceProperties wrapper around an AudioSource on this object and records it under the id
 * followed by the channel index. A channel's volume is a per-call factor times a per-group factor,
 * under the master level on AudioListener. Awake must run before instance is read.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

/// <summary>
/// Serializable entry pairing an id with its clip; SoundPlayer's lookups compare against this id.
/// </summary>
[System.Serializable]
public class AudioClipProperties
{
    [SerializeField]
    AudioClip _audioClip;
    [SerializeField]
    string _name;
    /// <summary>
    /// Maximum number of AudioSources getNextChannel keeps for this clip; once all are busy, a new
    /// play cuts one off.
    /// </summary>
    [SerializeField]
    int _channelsCount = 4;
    [SerializeField]
    bool _isExpanded = true;

    public AudioClipProperties(string name, AudioClip clip)
    {
        _name = name;
        _audioClip = clip;
    }

    public int channelsCount
    {
        get { return _channelsCount; }
        set { _channelsCount = value; }
    }

    public AudioClip clip
    {
        get { return _audioClip; }
        set { _audioClip = value; }
    }

    public bool isExpanded
    {
        get { return _isExpanded; }
        set { _isExpanded = value; }
    }

    public string name
    {
        get { return _name; }
        set { _name = value; }
    }
}

/// <summary>
/// Forwards playback and settings to one AudioSource and carries the group and channel index
/// SoundPlayer uses to find it again.
/// </summary>
public class AudioSourceProperties
{
    private AudioSource _audioSource;
    private string _group;
    // if repeat same sound
    private int _channelIndex;

    public AudioSourceProperties(GameObject soundPlayer, AudioClipProperties audioClipProperties)
    {
        // Each call adds another AudioSource component, so every channel is a separate source on
        // the same GameObject.
        _audioSource = soundPlayer.AddComponent<AudioSource>();
        // Set asset as new audioSound asset
        this.audio.clip = audioClipProperties.clip;
        this.audio.playOnAwake = false;
    }

    public AudioSourceProperties(GameObject soundPlayer, AudioSource audioSource)
    {
        _audioSource = audioSource;
    }

    public AudioSource audio
    {
        get { return _audioSource; }
    }

    public string group
    {
        get { return _group; }
        set { _group = value; }
    }

    public int channelIndex
    {
        get { return _channelIndex; }
        set { _channelIndex = value; }
    }

    public void play()
    {
        _audioSource.Play();
    }

    public void pause()
    {
        _audioSource.Pause();
    }

    public void stop()
    {
        _audioSource.Stop();
    }

    public bool isPlaying
    {
        get { return _audioSource.isPlaying; }
    }

    public bool loop
    {
        get { return _audioSource.loop; }
        set { _audioSource.loop = value; }
    }

    public float minDistance
    {
        get { return _audioSource.minDistance; }
        set { _audioSource.minDistance = value; }
    }

    public float maxDistance
    {
        get { return _audioSource.maxDistance; }
        set { _audioSource.maxDistance = value; }
    }

    /// <summary>
    /// Playback position in seconds via AudioSource.time; getNextChannel compares it to choose
    /// which busy channel to cut.
    /// </summary>
    public float position
    {
        get { return _audioSource.time; }
        set { _audioSource.time = value; }
    }

    public float volume
    {
        get { return _audioSource.volume; }
        set { _audioSource.volume = value; }
    }
}


[System.Serializable]
public class SoundPlayer : MonoBehaviour
{
    public const int PLAY_FREE = 1;
    // replace with the farthest one
    public const int PLAY_REPLACE = 2;
    // play always with new(free or replaced) channel
    public const int PLAY_ALWAYS = 3;

    static SoundPlayer _instance;

    Dictionary<string, float> soundGroupTable = new Dictionary<string, float>();
    /// <summary>
    /// Keys are id plus channel index as text, e.g. id "shot" and channel 2 give "shot2"; play adds
    /// entries and only OnDestroy clears them.
    /// </summary>
    Dictionary<string, AudioSourceProperties> soundChannelTable = new Dictionary<string, AudioSourceProperties>();
    [HideInInspector]
    [SerializeField]
    List<AudioClipProperties> soundAssetList = new List<AudioClipProperties> ();

    public static SoundPlayer instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            throw new UnityException("SoundPlayer instance is not initialized.");
        }
    }

    public static bool isInitialized
    {
        get {
            return _instance != null;
        }
    }

    //Awake is always called before any Start functions
    public void Awake()
    {
        // A second SoundPlayer throws here while the first is still assigned.
        if (_instance != null)
        {
            throw new UnityException ("SoundPlayer instance is already initialized.");
        }

        _instance = this;
    }

    //Start is called just before any of the Update methods is called the first time
    public void Start()
    {
        // Gathers the AudioSources on this object and its active children and passes each name to
        // Console.trace.
        AudioSource[] tSources = GetComponentsInChildren<AudioSource>();
        foreach (AudioSource tSource in tSources)
        {
            Console.trace(tSource.name);
        }
    }

    #region --- Asset Manager ---

    public void clearAssetList()
    {
        soundAssetList.Clear();
    }

    public void addAsset(string id, AudioClip audioClip)
    {
        // Ids must be unique, since every lookup returns the first entry whose name matches.
        if (isAssetExist(id))
        {
            throw new UnityException("Asset '" + id + "' is already added.");
        }

        soundAssetList.Add(new AudioClipProperties(id, audioClip));
    }

    public void addAssetFromResourses(string id, string fileName)
    {
        if (isAssetExist(id))
        {
            Console.warning("Asset '" + id + "' is already added. Ignored.");
            return;
        }

        try
        {
            // The as cast gives null both for a missing Resources path and for an object that is
            // not an AudioClip.
            AudioClip asset = Resources.Load(fileName) as AudioClip;

            if (asset == null)
            {
                // This UnityException is not caught by the NullReferenceException handler below,
                // so it reaches the caller.
                throw new UnityException("Cannot load asset '" + fileName + "'.");
            }

            addAsset(id, asset);
        }
        catch (NullReferenceException ex)
        {
            Console.error("Cannot load asset '" + fileName + "'.");
            Console.error(ex.Message);
        }
    }

    public void insertAssetAt(int index, string id, AudioClip audioClip)
    {
        if (isAssetExist(id))
        {
            throw new UnityException ("Asset '" + id + "' is already added.");
        }
        
        // List.Insert throws ArgumentOutOfRangeException for an index below zero or above the
        // current count.
        soundAssetList.Insert(index, new AudioClipProperties (id, audioClip));
    }

    public bool removeAsset(string id)
    {
        // Removes only the first match; channels already created for that id stay in the channel
        // table.
        for (int i = 0; i < soundAssetList.Count; ++i)
        {
            AudioClipProperties asset = soundAssetList[i];
            
            if (asset.name == id)
            {
                soundAssetList.RemoveAt(i);
                return true;
            }
        }
        
        return false;
    }

    public AudioClipProperties getAssetByIndex(int index)
    {
        return soundAssetList[index];
    }

    public AudioClipProperties getAssetByName(string id)
    {
        for (int i = 0; i < soundAssetList.Count; ++i)
        {
            AudioClipProperties asset = soundAssetList[i];
            if (asset.name == id)
            {
                return asset;
            }
        }
        
        throw new UnityException ("Cannot find " + id + " sound asset.");
    }

    public int getAssetCount()
    {
        return soundAssetList.Count;
    }

    public bool isAssetExist(string id)
    {
        for (int i = 0; i < soundAssetList.Count; ++i)
        {
            AudioClipProperties asset = soundAssetList[i];
            if (asset.name == id)
            {
                return true;
            }
        }
        
        return false;
    }

    #endregion

    #region --- Sound Manager ---

    public bool isPlaying(string id, int channelIndex = 0)
    {
        // False when no channel was registered under that key and when the registered source is
        // idle or paused.
        return soundChannelTable.ContainsKey(id + channelIndex) && soundChannelTable[id + channelIndex].isPlaying;
    }

    /// <summary>
    /// Tries indices 0 to channelsCount - 1 in order: a missing entry gets a new source, returned
    /// unregistered for play to add, and an idle one is reused. When all are busy, the one furthest
    /// into its clip is stopped and returned, e.g. positions 0.5, 2.1, 1.0 and 0.3 seconds pick
    /// channel 1.
    /// </summary>
    private AudioSourceProperties getNextChannel(AudioClipProperties audioClipProperties)
    {
        AudioSourceProperties channel;

        // Search for free channel
        for (
            int channelIndex = 0; 
            channelIndex < audioClipProperties.channelsCount; 
            channelIndex++)
        {
            // Create new channel if this is the first playing for _name sound.
            if (!soundChannelTable.ContainsKey(audioClipProperties.name + channelIndex))
            {
                channel = new AudioSourceProperties(gameObject, audioClipProperties);
                channel.channelIndex = channelIndex;

                return channel;
            }

            channel = soundChannelTable[audioClipProperties.name + channelIndex];

            // Return free channel
            if (!channel.isPlaying)
            {
                return channel;
            }
        }

        // If all channels playing just find channel with maximum playing time
        float maxPosition = 0f;

        // First channel is default
        channel = soundChannelTable[audioClipProperties.name + 0];

        // Find longest playing
        for (int channelIndex = 0; channelIndex < audioClipProperties.channelsCount; channelIndex++)
        {
            // Every index is in the table here, because the first loop returns at the first
            // missing one.
            AudioSourceProperties item = soundChannelTable[audioClipProperties.name + channelIndex];

            // Strict comparison keeps the lowest index among ties, and channel 0 when all
            // positions are zero.
            if (item.position > maxPosition)
            {
                maxPosition = item.position;
                channel = item;
            }
        }

        channel.stop();

        // Return channel with max play time
        return channel;
    }

    /// Play the specified sound.
    public int play(string id, bool loop = false, string streamGroup = "sound")
    {
        if (!isAssetExist(id))
        {
            throw new UnityException ("Cannot find " + id + " sound asset.");
        }

        // The matched asset's name equals id, so the keys built in getNextChannel and below agree.
        AudioClipProperties asset = getAssetByName(id);
        AudioSourceProperties channel = getNextChannel(asset);
        // Each play resets the rolloff range to 1 to 50 units, discarding earlier values on a
        // reused channel.
        channel.minDistance = 1f;
        channel.maxDistance = 50f;
        channel.loop = loop;
        channel.group = streamGroup;
        // The per-call factor is 1 here, so a new play starts at the group volume; setVolume
        // changes the factor afterwards.
        channel.volume = 1 * getVolumeByGroup(streamGroup);
        channel.play();

        if (!soundChannelTable.ContainsKey(id + channel.channelIndex))
        {
            soundChannelTable.Add(id + channel.channelIndex, channel);
        }

        // Callers pass this index to isPlaying, pause, stop, getVolume and setVolume to reach the
        // same source.
        return channel.channelIndex;
    }

    public void OnDestroy()
    {
        stopAll();
        
        clearAssetList();
        soundGroupTable.Clear();
        soundChannelTable.Clear();
    }

    public bool pause(string id, int channelIndex = 0)
    {
        // For an unknown key or an idle or already paused channel this does nothing and returns
        // false.
        if (isPlaying(id, channelIndex))
        {
            soundChannelTable[id + channelIndex].pause();
            return true;
        }
        
        return false;
    }

    public bool stop(string id, int channelIndex = 0)
    {
        // Same guard as pause, so a paused channel also gives false.
        if (isPlaying(id, channelIndex))
        {
            soundChannelTable[id + channelIndex].stop();
            return true;
        }
        
        return false;
    }

    public void stopAll()
    {
        foreach (KeyValuePair<string, AudioSourceProperties> soundPair in soundChannelTable)
        {
            AudioSourceProperties channel = soundPair.Value;

            if (channel.isPlaying)
            {
                channel.stop();
            }
        }
    }

    /// <summary>
    /// Master volume
    /// </summary>
    public float volume
    {
        // AudioListener.volume scales every source in the scene, not only these channels.
        get { return AudioListener.volume; }
        set { AudioListener.volume = value; }
    }

    /// <summary>
    /// Sound volume
    /// </summary>
    public float getVolume(string id, int channelIndex = 0)
    {
        // An unknown key makes the dictionary indexer throw KeyNotFoundException.
        return soundChannelTable[id + channelIndex].volume;
    }

    public void setVolume(string id, float volume, int channelIndex = 0)
    {
        // Unknown keys are ignored. The group factor is multiplied in, e.g. 0.5 in a group at 0.8
        // gives 0.4.
        if (soundChannelTable.ContainsKey(id + channelIndex))
        {
            // Apply channel volume.
            AudioSourceProperties channel = soundChannelTable[id + channelIndex];
            // Apply
            channel.volume = volume * getVolumeByGroup(channel.group);
        }
    }

    public float getVolumeByGroup(string streamGroup)
    {
        if (!soundGroupTable.ContainsKey (streamGroup))
        {
            // Add new sound group
            soundGroupTable.Add(streamGroup, 1f);
        }

        return soundGroupTable[streamGroup];
    }
    
    public void setVolumeByGroup(string streamGroup, float volume)
    {
        if (soundGroupTable.ContainsKey(streamGroup))
        {
            // A group missing from the table has no channels yet, because play registers the group
            // through getVolumeByGroup before tagging a channel with it.
            foreach (KeyValuePair<string, AudioSourceProperties> soundPair in soundChannelTable)
            {
                AudioSourceProperties channel = soundPair.Value;

                if (channel.group == streamGroup)
                {
                    // Each channel in the group is set to the group volume itself, so a factor
                    // applied earlier through setVolume is not kept.
                    channel.volume = 1 * volume;
                }
            }
        }

        soundGroupTable[streamGroup] = volume;
    }

    #endregion

    //Update is called every frame, if the MonoBehaviour is enabled
    public void Update()
    {
        
    }
}
