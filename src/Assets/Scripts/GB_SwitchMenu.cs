/*
 * Swaps between menu panels. When enabled, a panel registers itself as the current file-system
 * menu and main menu. switchMenu shows the next panel at this panel's position and rotation, then
 * hides this one.
 */
using UnityEngine;
using UnityEngine.UI;

// Goto FileSystem Open (Animation) -> Goto FileSystem Open (Primary)
public class GB_SwitchMenu : MonoBehaviour
{
    public GB_OpenFileSystem mainMenu;

    void OnEnable()
    {
        mainMenu.fileSystemMenu = gameObject;
        GenomeManager.Instance.GV_MainMenu.MainMenu = gameObject;
    }

    public void switchMenu(GameObject nextMenu)
    {
        nextMenu.SetActive(true);
        nextMenu.transform.position = gameObject.transform.position;
        nextMenu.transform.rotation = gameObject.transform.rotation;
        this.gameObject.SetActive(false);
    }
}
