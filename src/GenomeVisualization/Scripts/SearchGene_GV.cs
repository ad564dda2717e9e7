/*
 * At Start, fills DiseaseButton_Container with 5000 instantiated buttons labelled "Disease 1" to
 * "Disease 5000". Each button is set up through its DiseaseItem_GV component and stored in Buttons
 * under its label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SearchGene_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Container Reference")]
    public GameObject DiseaseButton_Container;
    [Header("Prefabs")]
    public GameObject DiseaseButton_Prefab;

    [Header("Buttons References")]
    public Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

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
        // Calling this a second time throws, since Buttons.Add rejects labels that are already
        // present.
        for (int i = 0; i < 5000; i++)
        {
            // Setup
            string name = "Disease " + (i + 1);


            // Create - Gameobject
            GameObject _buttonObj = Instantiate(DiseaseButton_Prefab, DiseaseButton_Container.transform);
            // The prefab must carry a DiseaseItem_GV component, or GetComponent returns null and
            // Setup throws.
            _buttonObj.GetComponent<DiseaseItem_GV>().Setup(name);

            // Save Reference
            Buttons.Add(name, _buttonObj);
        }
    }
}
