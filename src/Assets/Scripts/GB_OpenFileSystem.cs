using UnityEngine;

// Keeps the file system menu shown last (GB_SwitchMenu sets it when a menu opens)
public class GB_OpenFileSystem : MonoBehaviour
{
    public GameObject fileSystemMenu;
}
