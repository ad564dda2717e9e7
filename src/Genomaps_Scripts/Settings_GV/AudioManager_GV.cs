/*
 * Plays a looping background music clip and one-shot sound effects, looking up clips by string key
 * in a dictionary Unity can serialize. Music starts in Start only if BackgroundMusicEnable is set.
 * Volume arrives on a 0–100 scale. UnitySerializedDictionary mirrors its entries into two parallel
 * lists so the inspector can save and restore them.
 */
using System.Collections.Generic;
using UnityEngine;


public class AudioManager_GV : MonoBehaviour
{
    [Header("Background Music Source")]
    public AudioSource BackgroundMusicAudioSource;
    public bool BackgroundMusicEnable = false;
    public string BackgroundMusicKey = "BackgroundMusic";

    [System.Serializable]
    public class AudioClips : UnitySerializedDictionary<string, AudioClip> { }
    public AudioClips AudioClip = new AudioClips();

    [Header("Audio Clip Prefab")]
    public AudioSource SoundClipAudioSource;
    public GameObject SoundClip_prefab;

    void Start()
    {
        SetBackgroundMusic(BackgroundMusicEnable);
    }

    void Update()
    {
        
    }

    public void SetBackgroundMusic(bool play = true)
    {
        // The flag is stored even when false, but false does not stop music that is already
        // playing.
        BackgroundMusicEnable = play;
        if (BackgroundMusicEnable == true)
        {
            PlayBackgroundMusic(BackgroundMusicKey);
        }
    }

    void PlayBackgroundMusic(string key)
    {
        // A key missing from AudioClip throws KeyNotFoundException.
        BackgroundMusicAudioSource.clip = AudioClip[key];
        BackgroundMusicAudioSource.loop = true;
        BackgroundMusicAudioSource.Play();
    }

    public void SetBackgroundMusicVolume(float volume)
    {
        print("[AudioManager_GV][SetBackgroundMusicVolume]" + volume);
        BackgroundMusicAudioSource.volume = volume / 100;
        
    }

    public void PlaySound(string key)
    {
        // Each call spawns its own prefab instance, so overlapping sounds do not cut each other
        // off. The instance is destroyed once the clip's length has elapsed. The prefab must carry
        // an AudioSource.
        GameObject audioPrefab = Instantiate( SoundClip_prefab, gameObject.transform);
        AudioSource audioSource = audioPrefab.GetComponent<AudioSource>();
        audioSource.clip = AudioClip[key];
        audioSource.Play();
        Destroy(audioPrefab, audioSource.clip.length);
    }
}


public abstract class UnitySerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField, HideInInspector]
    private List<TKey> _keyData = new List<TKey>();

    [SerializeField, HideInInspector]
    private List<TValue> _valueData = new List<TValue>();

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        // Rebuilds the dictionary by pairing the lists by index. Extra items in the longer list
        // are dropped. The indexer is used, so a duplicate key keeps its last value instead of
        // throwing.
        base.Clear();

        for (int i = 0; i < _keyData.Count && i < _valueData.Count; i++)
        {
            this[_keyData[i]] = _valueData[i];
        }
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        // Clearing first stops entries from accumulating across repeated serializations.
        _keyData.Clear();
        _valueData.Clear();

        foreach (var item in this)
        {
            _keyData.Add(item.Key);
            _valueData.Add(item.Value);
        }
    }
}
