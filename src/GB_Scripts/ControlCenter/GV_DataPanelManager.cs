using GenomeBrowser;
using UnityEngine;

// Creates the data panel of a saved hover (pointer click or gene search) and keeps the panel being moved
public class GV_DataPanelManager : MonoBehaviour
{
    [Header("Data Panel Prefab")]
    public GameObject DataPanelPrefab;
    public Transform DataPanelContainer;

    [Header("Selected Panel")]
    public GameObject selectedPanel;
    public bool selectedPanelDropped;

    // The panel keeps its base pairs, which name its hover in GV_PlayerPointer.savedHovers ("start-end")
    public void GenerateDataPanel(int start, int end, GameObject hover, string type, string key)
    {
        GameObject panelObj = Instantiate(DataPanelPrefab, DataPanelContainer);
        panelObj.transform.position = hover.GetComponent<Renderer>().bounds.center;

        GV_DataPanel panel = panelObj.GetComponentInChildren<GV_DataPanel>();
        panel.bp_start = start;
        panel.bp_end = end;
        panel.type = type;
        panel.key = key;
        panel.hoverMesh = hover;

        panel.chromosome.text = "Chromosome " + GenomeManager.Instance.GB_ManageModelData.currentChromosome;
        panel.bases.text = start.ToString("#,##0") + " - " + end.ToString("#,##0");
    }
}
