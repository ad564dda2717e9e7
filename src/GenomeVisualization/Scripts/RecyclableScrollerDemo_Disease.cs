/*
 * Rebuilds the disease list on every edit of the search field. Old rows are destroyed first, then
 * one row is made for each disease name that contains the text, ignoring case, and each row is
 * wired to SearchDiseaseGeneSystem.SetDisease.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The searchable list of the diseases of the loaded genome; a row opens its disease in SearchDiseaseGeneSystem_GV
public class RecyclableScrollerDemo_Disease : MonoBehaviour
{
    [Header("Reference Managers")]
    public SearchDiseaseGeneSystem_GV SearchDiseaseGeneSystem;
    public SearchDiseasesDatabase_GV SearchDiseasesDatabase;

    [Header("Search")]
    public InputField Search_InputField;

    [Header("Rows (prefab with DiseaseItem_GV and a Button)")]
    public GameObject Row_Prefab;
    public GameObject Container;
    public List<GameObject> Rows = new List<GameObject>();

    void Awake()
    {
        Search_InputField.onValueChanged.AddListener(Search);
    }

    public void ResetSearch()
    {
        Search_InputField.text = "";
        // The direct call also rebuilds when the field already held an empty string, since that
        // assignment raises no onValueChanged.
        Search("");
    }

    public void Search(string text)
    {
        foreach (GameObject row in Rows)
        {
            Destroy(row);
        }
        // Destroy only acts at frame end, so Rows is cleared at once and then holds just the new
        // rows.
        Rows.Clear();

        foreach (string disease in SearchDiseasesDatabase.DiseasesGenes_Dict.Keys)
        {
            // An empty text is contained in every name, so all diseases are listed.
            if (disease.ToLower().Contains(text.ToLower()))
            {
                GameObject row = Instantiate(Row_Prefab, Container.transform);
                row.GetComponent<DiseaseItem_GV>().Setup(disease);

                // A disease whose genes are already shown stays greyed
                row.GetComponent<Button>().interactable = !SearchDiseaseGeneSystem.IsDiseaseSelected(disease);
                // Each foreach pass has its own disease variable, so each row opens its own
                // disease.
                row.GetComponent<Button>().onClick.AddListener(() => SearchDiseaseGeneSystem.SetDisease(disease));
                Rows.Add(row);
            }
        }
    }
}
