/*
 * Lists the genes of one disease. Each change of the search field destroys the old rows. When the
 * text is exactly a key of DiseasesGenes_Dict, one row is made per gene, and it calls
 * SearchDiseaseGeneSystem.SetGene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The genes of the disease written in the search field (SearchDiseaseGeneSystem_GV.SetDisease writes it)
public class RecyclableScrollerDemo_DiseaseGenes : MonoBehaviour
{
    [Header("Reference Managers")]
    public SearchDiseaseGeneSystem_GV SearchDiseaseGeneSystem;
    public SearchDiseasesDatabase_GV SearchDiseasesDatabase;

    [Header("Search")]
    public InputField Search_InputField;

    [Header("Rows (prefab with GeneItem_GV and a Button)")]
    public GameObject Row_Prefab;
    public GameObject Container;
    public List<GameObject> Rows = new List<GameObject>();

    void Awake()
    {
        Search_InputField.onValueChanged.AddListener(Search);
    }

    public void Search(string disease)
    {
        foreach (GameObject row in Rows)
        {
            Destroy(row);
        }
        Rows.Clear();

        // The whole key must match here, unlike the disease list's substring test, so a partial
        // name leaves the list empty.
        if (!SearchDiseasesDatabase.DiseasesGenes_Dict.ContainsKey(disease))
        {
            return;
        }

        foreach (string gene in SearchDiseasesDatabase.DiseasesGenes_Dict[disease])
        {
            GameObject row = Instantiate(Row_Prefab, Container.transform);
            row.GetComponent<GeneItem_GV>().Setup(gene);
            // The lambda captures this pass's gene, so each row selects its own gene.
            row.GetComponent<Button>().onClick.AddListener(() => SearchDiseaseGeneSystem.SetGene(gene));
            Rows.Add(row);
        }
    }
}
