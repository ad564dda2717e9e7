using UnityEngine;

// Holder of the panel-to-hover links in the scene (GenomeManager.PanelToHoverManager); the code asks nothing of it
public class PanelToHoverManager : MonoBehaviour
{
}
