using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenomeBrowser;
using UnityEngine;
using UnityEngine.UI;

// Creates the data panel of a saved hover (pointer click or gene search) and keeps the panel being moved
public class GV_DataPanelManager : MonoBehaviour
{
    [Header("Data Panel Prefab")]
    public GameObject DataPanelPrefab;
    public Transform DataPanelContainer;

    [Header("Selected Panel")]
    public GameObject selectedPanel;
    public bool selectedPanelDropped;

    // The panel keeps its base pairs, which name its hover in GV_PlayerPointer.savedHovers ("start-end"). Its tabs list
    // the genes shown and each enabled annotation set in that range; a graph tab shows the annotations' scores.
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
        panel.bases.text = Range(start, end);

        GV_GeneVisuals genes = GenomeManager.Instance.GeneVisuals;
        if (genes.genesEnabled && genes.currentGeneSource != null)
        {
            AddTab(panel, "Genes", panel.createGeneTab(), genes.GetCurrentGeneSet().Query(start, end).Select(g => g.Direction + "  " + g.Name + "  " + Range(g.Start, g.End)));
        }

        GV_AnnotationVIsuals annotations = GenomeManager.Instance.AnnotationVisuals;
        List<Vector2> scores = new List<Vector2>();
        foreach (string file in annotations.enabledAnnotations)
        {
            List<Annotation_GV> found = annotations.GetAnnotationSet(annotations.loadAnno(file, GenomeManager.Instance.enabledModel)).Query(start, end);
            AddTab(panel, Path.GetFileNameWithoutExtension(file), panel.createAnnoTab(), found.Select(a => a.Name + "  " + Range(a.Start, a.End) + "  " + a.Score));
            scores.AddRange(found.SelectMany(a => new[] { new Vector2(a.Start, a.Score), new Vector2(a.End, a.Score) }));
        }
        if (scores.Count > 0)
        {
            GameObject graph = panel.createGraphTab();
            graph.GetComponent<DataPanel_Graph_GV>().Setup(scores);
            panel.createBtn("Graph", graph, panel);
        }

        if (panel.btns.Count > 0)
        {
            panel.press(panel.btns[0].GetComponent<Button>());
        }
    }

    static string Range(int start, int end)
    {
        return start.ToString("#,##0") + " - " + end.ToString("#,##0");
    }

    // A tab holds a table: a row a record
    static void AddTab(GV_DataPanel panel, string name, GameObject tab, IEnumerable<string> rows)
    {
        tab.GetComponent<Text>().text = string.Join("\n", rows);
        panel.createBtn(name, tab, panel);
    }
}
