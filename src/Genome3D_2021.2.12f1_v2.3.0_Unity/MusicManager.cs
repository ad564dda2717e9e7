/*
 * Keeps one music player alive across scene loads. It picks a looping clip for each scene from
 * SceneAudioDict and stores a volume level in PlayerPrefs. Awake hides the cursor and keeps only
 * the first instance; pressing space shows the cursor again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicManager : MonoBehaviour
{

    private Dictionary<string, AudioClip> dictionary = new Dictionary<string, AudioClip>();
    public static MusicManager only_instance;
    /// <summary>
    /// Indexed by level minus one, so levels 1 to 4 give silence, 0.1, 0.66 and full volume. Any
    /// other level throws IndexOutOfRangeException.
    /// </summary>
    public float[] volume_levels = { 0, 0.1f, .66f, 1f};

    public List<SceneAudio> SceneAudioDict;
    public AudioSource audioSource;

    public int current_volume;

    [System.Serializable]
    public struct SceneAudio
    {
        public string scene;
        public AudioClip audio;
    }

    void Awake()
    {
        keep_one_instance();

        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("space"))
        {
            Cursor.visible = true;
        }
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void keep_one_instance()
    {
        // The default level 3 is written before the duplicate check, so even an instance about to
        // be destroyed can set it on first run.
        if (!PlayerPrefs.HasKey("volume"))
        {
            SetVolumeLevel(3);
        }

        if (only_instance == null)
        {
            only_instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SetVolumeLevel(int level)
    {
        PlayerPrefs.SetInt("volume", level);
        current_volume = level;
        AudioListener.volume = volume_levels[level - 1];
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Find returns a default struct with a null scene when no entry matches, and in that case
        // the current music is left untouched.
        SceneAudio sceneAudio = SceneAudioDict.Find(o => o.scene == scene.name);
        if (sceneAudio.scene != null)
        {
            AudioClip audioToPlay = sceneAudio.audio;
            if (audioToPlay)
            {
                // A track that is already playing is not restarted. When the track does change,
                // the stored volume is applied again.
                if (audioToPlay != audioSource.clip || !audioSource.isPlaying)
                {
                    audioSource.Stop();
                    audioSource.clip = audioToPlay;
                    audioSource.loop = true;
                    audioSource.Play();

                    SetVolumeLevel(PlayerPrefs.GetInt("volume"));
                }
            }
            else
            {
                audioSource.clip = null;
                audioSource.Stop();
            }
        }
    }
}
