using UnityEngine;

public class PlayBackgroundMusic : MonoBehaviour {

    AudioSource m_MyAudioSource;
    bool m_Play;
    //Detect if the Toggle changes
    bool m_ToggleChange;
    // Use this for initialization
    void Start ()
    {
        //Fetch the AudioSource from the GameObject
        m_MyAudioSource = GetComponent<AudioSource>();
        //Ensure the toggle is set to true for the music to play at start-up
        m_Play = true;
        m_ToggleChange = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        //Check if the toggle has toggled to true and the music is not already playing
        if (m_Play == true && m_ToggleChange == true)
        {
            //Play the audio you attach to AudioSource component
            m_MyAudioSource.Play();
            //Ensure the toggle is now false
            m_ToggleChange = false;
        }
        //Stop the audio
        if (m_Play == false && m_ToggleChange == true)
        {
            //Stop playing the audio
            m_MyAudioSource.Stop() ;
            //Ensure audio doesn't play more than once
            m_ToggleChange = false;
        }
    }
}
