/*
 * Rebuilds the gene rows whenever the search field changes. Search destroys the previous rows,
 * then takes either an exact disease's gene list or every distinct gene whose name contains the
 * text, ignoring case. It gives each new row a click handler that selects that gene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The searchable list of the genes of the loaded genome's diseases (or of one disease, when its name is searched);
// a row selects its gene in SearchGeneSystem_GV, whose Enable button then searches it
public class RecyclableScrollerDemo_Genes : MonoBehaviour
{
    [Header("Reference Managers")]
    public SearchGeneSystem_GV SearchGeneSystem;
    public SearchGeneDatabase_GV SearchGeneDatabase;

    [Header("Search")]
    public InputField Search_InputField;

    [Header("Rows (prefab with GeneItem_GV and a Button)")]
    public GameObject Row_Prefab;
    public GameObject Container;
    public List<GameObject> Rows = new List<GameObject>();

    void Awake()
    {
        // Each edit of the field calls Search with the field's whole current text.
        Search_InputField.onValueChanged.AddListener(Search);
    }

    public void ResetSearch()
    {
        Search_InputField.text = "";
        // Assigning the text raises onValueChanged only when the text actually changes, so this
        // explicit call rebuilds the list even if the field was already empty.
        Search("");
    }

    public void Search(string text)
    {
        foreach (GameObject row in Rows)
        {
            Destroy(row);
        }
        Rows.Clear();

        Dictionary<string, List<string>> diseasesGenes = SearchGeneDatabase.DiseasesGenes_Dict;
        // A case-sensitive exact disease name takes priority. Otherwise, for example, "brc"
        // matches both "BRCA1" and "BRCA2", each listed once however many diseases share them.
        List<string> genes = diseasesGenes.ContainsKey(text)
            ? diseasesGenes[text]
            : diseasesGenes.Values.SelectMany(list => list).Distinct().Where(gene => gene.ToLower().Contains(text.ToLower())).ToList();

        foreach (string gene in genes)
        {
            GameObject row = Instantiate(Row_Prefab, Container.transform);
            row.GetComponent<GeneItem_GV>().Setup(gene);
            row.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The previous selection is reset before this row is stored as Selected_button and
                // disabled.
                SearchGeneSystem.ResetSelectedGenes();
                SearchGeneSystem.Selected_button = row;
                row.GetComponent<Button>().interactable = false;
                SearchGeneSystem.SetSelectedGene(gene);
            });
            Rows.Add(row);
        }
    }
}
