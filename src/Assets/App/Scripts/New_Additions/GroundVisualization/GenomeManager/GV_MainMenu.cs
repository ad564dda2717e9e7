using System.Collections;
using UnityEngine;

// The main menu of the genome viewer (on GenomeManager.MainMenu): opens the menu panel shown last and holds the VR canvases
public class GV_MainMenu : MonoBehaviour
{
    [Header("Menu")]
    public GameObject MainMenu;
    public float MenuDistance = 1.2f;

    [Header("Lock Mode")]
    public GameObject LockScreenIcon;

    [Header("VR")]
    public GameObject[] VRObjs;

    // Open the menu where the scene placed it
    public void OpenMenuInitial()
    {
        MainMenu.SetActive(true);
    }

    // Open the menu in front of the player after a delay
    public IEnumerator OpenMenu(float delay)
    {
        yield return new WaitForSeconds(delay);

        Transform cam = GenomeManager.Instance.Player.playerCam.transform;
        MainMenu.transform.position = cam.position + cam.forward * MenuDistance;
        MainMenu.transform.rotation = cam.rotation;
        MainMenu.SetActive(true);
    }

    public void SetLockScreenIcon(bool locked)
    {
        LockScreenIcon.SetActive(locked);
    }
}
