/*
 * Plays the first intro clip on Start, then the second one 4.6 seconds later through a coroutine
 * on the same AudioSource. Because PlayOneShot is used, the two clips overlap if the first runs
 * longer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayStartVoice : MonoBehaviour {

    private AudioSource audioSource;

    public AudioClip intro1;
    public AudioClip intro2;

    // Use this for initialization
    void Start ()
    {
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(PlayIntroVoice());
        
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    IEnumerator PlayIntroVoice()
    {
        audioSource.PlayOneShot(intro1);
        yield return new WaitForSeconds(2 + 2.6f);
        audioSource.PlayOneShot(intro2); // on 4.6
    }
}
