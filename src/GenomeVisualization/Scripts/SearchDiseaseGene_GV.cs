using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds a fixed set of 5000 placeholder disease buttons when the scene starts.
/// </summary>
public class SearchDiseaseGene_GV : MonoBehaviour
{
    public Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

    public GenomeManager_GV GenomeManager;
    public GameObject DiseaseButton_Prefab;
    public GameObject DiseaseButton_Container;

    // Start is called before the first frame update
    void Start()
    {
        LoadDiseaseButtons();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void LoadDiseaseButtons()
    {
        // Labels run from "Disease 1" to "Disease 5000" and also serve as Buttons keys, so a
        // second call throws on the first duplicate.
        for (int i = 0; i < 5000; i++)
        {
            // Setup
            string diseaseName = "Disease " + (i + 1);

            
            // Create - Gameobject
            GameObject _buttonObj = Instantiate(DiseaseButton_Prefab, DiseaseButton_Container.transform);
            _buttonObj.GetComponent<DiseaseItem_GV>().Setup(diseaseName);

            // Save Reference
            Buttons.Add(diseaseName, _buttonObj);
        }
    }
}
