/*
 * Plays the clip numbered clip_id through the SoundManager on the "MainMenu" object whenever the
 * pointer enters this element. Start must already have found that manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;


//attach this to all buttons we need to highlight 
public class GB_HighlightSound : MonoBehaviour, IPointerEnterHandler
{
    public SoundManager soundManager;
    public int clip_id;

    void Start()
    {
        soundManager = GameObject.Find("MainMenu").GetComponent<SoundManager>();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (clip_id == 1)
        {
            soundManager.play_sound(clip_id);
        }
        else
        {
            soundManager.play_sound(clip_id);
        }  
    }
}
