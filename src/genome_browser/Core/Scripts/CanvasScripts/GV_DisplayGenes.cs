/*
 * Shows the names of genes near the point where a ray hit a genome segment. ShowHighlightedGenes
 * runs only while GV_GeneVisuals has genes enabled and a gene source set. It turns the hit into a
 * base-pair position by projecting it onto the segment, then queries the current gene set in a
 * window around that position. It writes one "Direction  Name" line per gene found. Start chooses
 * the VR or screen camera for the canvas from the player's mode string.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GV_DisplayGenes : MonoBehaviour {
    //Reference Managers
    [Header("Reference Managers")]
    public GV_GeneVisuals GV_GeneVisuals;
    [SerializeField] public TextMeshProUGUI text;

    //Reference Values
    [Header("Reference Values")]
    public List<string> geneNames;
    public bool VRmode;
    public void Start() {
        if (GenomeManager.Instance.Player.GetModeType() == "Vr") {
            ModeSetting_VR();
        } else {
            ModeSetting_Screen();
        }
    }

    void ModeSetting_VR() {
        VRmode = true;
        text.transform.localPosition = new Vector3(50, 50, 0);
        GetComponent<Canvas>().worldCamera = GenomeManager.Instance.Player.VrCam.GetComponent<Camera>();
    }
    void ModeSetting_Screen() {
        VRmode = false;
        GetComponent<Canvas>().worldCamera = GenomeManager.Instance.Player.ScreenCam.GetComponent<Camera>();
    }

    public void ShowHighlightedGenes(GenomeBrowser.GV_Segment segment, RaycastHit hit) {
        if (GV_GeneVisuals.genesEnabled && GV_GeneVisuals.currentGeneSource != null) {
            //Get Genes
            List<string> names = GetGenesHighlighted(segment, hit);

            //Display
            DisplayHighlightedGenes(names);
        }
    }

    public List<string> GetGenesHighlighted(GenomeBrowser.GV_Segment segment, RaycastHit hit) {
        List<Gene_GV> genes = new List<Gene_GV>();
        List<string> names = new List<string>();

        //Genome Size
        int Genome_ShowingGenes = PlayerPrefs.GetInt("Sequence Selection");
        // The window size in base pairs is the "Sequence Selection" preference times 2000, so a
        // setting of 5 gives 10000.
        int Genome_ShowingGenesInValue = Genome_ShowingGenes * 2000;

        // Derive precise position of hit
        GenomeBrowser.GV_GeneSet ds = GV_GeneVisuals.GetCurrentGeneSet();
        float RelativeDist = GetProjectedRelativeDistance(hit, segment);
        // Interpolates linearly over the segment's bp range: a segment from bp 1000 to 3000 hit at
        // fraction 0.25 gives 1500.
        int HitLocationBp = Mathf.RoundToInt((segment.end.Bp_index - segment.start.Bp_index) * RelativeDist) + segment.start.Bp_index;

        //Query 
        int from = HitLocationBp - Genome_ShowingGenesInValue / 2;
        int query_start = Mathf.Max(0, from);
        int query_end = HitLocationBp + Genome_ShowingGenesInValue / 2;
        List<Gene_GV> genesFound = ds.Query(query_start, query_end);

        foreach (var item in genesFound) {
            names.Add(item.Direction + "  " + item.Name);
        }


        return names;

    }

    /// <summary>
    /// Null clears the text. Any list, even an empty one, also resets the text scale to one and, in
    /// VR, its position.
    /// </summary>
    public void DisplayHighlightedGenes(List<string> names) {
        if (names != null) {
            string TextToDisplay = GetStringFormattedGenes(names);
            text.text = TextToDisplay;
        } else {
            text.text = "";
        }
        if (names != null) {
            text.transform.localScale = Vector3.one;
            if (VRmode) {
                text.transform.localPosition = new Vector3(50, 50, 0);
            }
        }
    }

    string GetStringFormattedGenes(List<string> names) {
        string t = "";
        foreach (string name in names) {
            t += name + "\n";
        }


        return t;
    }

    public void ClearHighlightedGenes() {
        DisplayHighlightedGenes(new List<string>());
    }

    public static float GetProjectedRelativeDistance(RaycastHit hit, GenomeBrowser.GV_Segment segment) {
        Vector3 projection = Vector3.Project(hit.point - segment.start.Position, segment.end.Position - segment.start.Position);
        // Divides the length of the hit offset, projected onto the segment direction, by the
        // segment length. This gives 0 at the start point and 1 at the end point.
        return (projection.magnitude) / ((segment.end.Position - segment.start.Position).magnitude);
    }
}
