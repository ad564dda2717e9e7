/*
 * Plays UI sounds through the required AudioSource at 0.7 volume. Start copies the four clips into
 * audioclip, where play_sound indexes them: 0 item highlight, 1 button press, 2 menu highlight, 3
 * previous section.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    public AudioClip itemHighlightSound;
    public AudioClip pressButtonSound;
    public AudioClip menuHighlightSound;
    public AudioClip previousSectionSound;

    public AudioClip[] audioclip;
    private AudioSource audio;

    // Use this for initialization
    void Start ()
    {
        audio = GetComponent<AudioSource>();

        audioclip = new AudioClip[4];
        audioclip[0] = itemHighlightSound;
        audioclip[1] = pressButtonSound;
        audioclip[2] = menuHighlightSound;
        audioclip[3] = previousSectionSound;
    }

    public void play_sound(int clip_id)
    {
        audio.PlayOneShot(audioclip[clip_id], 0.7F);
    }

}
