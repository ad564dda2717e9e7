/*
 * Builds and manages the list of stored measurements. Each time the object is enabled, and after a
 * delete, it destroys the old buttons and creates one MeasureManager_Button per record in
 * MeasureManager.databaseList. When there are no records it shows the empty-state container
 * instead. Selecting a button stores its ID and button and unlocks the edit, delete and select
 * footer buttons; delete removes the record with that ID and rebuilds the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MeasureManager_List : MonoBehaviour
{

    public GameObject listContainer;
    public GameObject measurementButton_prefab;
    public List<GameObject> Items;
    
    [Header("Footer Buttons - List")]
    public Button Add_btn;
    public Button Edit_btn;
    public Button Delete_btn;
    public Button Select_btn;
    
    [Header("Footer Buttons - Selected")]
    public GameObject selectedItem_btn;
    public string selectedItem;

    [Header("Containers")]
    public GameObject containerActive;
    public GameObject containerInactive;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    
    private void OnEnable()
    {
        ReloadMeasurements();
    }

    public void ReloadMeasurements()
    {
        ClearPreviousBtns();
        LoadMeasurements();
    }

    private void ClearPreviousBtns()
    {
        // Destroy takes effect at the end of the frame, so the old buttons are still under
        // listContainer while LoadMeasurements adds new ones in the same call.
        foreach (Transform t in listContainer.transform)
        {
            Destroy(t.gameObject);
        }
    }

    private void LoadMeasurements()
    {
        // Items is rebuilt from scratch, so its indices follow the databaseList order used below.
        Items.Clear();

        print("LoadMeasurements()");
        print("COUNT " + GenomeManager.Instance.MeasureManager.GetDatabaseRecordsCount());
        int c = GenomeManager.Instance.MeasureManager.GetDatabaseRecordsCount();

        // With zero records only containerInactive is visible; otherwise only containerActive is.
        if (c==0)
        {
            containerActive.SetActive(false);
            containerInactive.SetActive(true);
            return;
        }
        else
        {

            containerActive.SetActive(true);
            containerInactive.SetActive(false);
            for (int i=0; i< c; i++)
            {
                print("*********");
                GameObject btn = Instantiate(this.measurementButton_prefab, listContainer.transform);
                
                string ID = GenomeManager.Instance.MeasureManager.databaseList[i].ID;
                float distance = GenomeManager.Instance.MeasureManager.databaseList[i].distance;
                Vector3 p1 = GenomeManager.Instance.MeasureManager.databaseList[i].point1;
                Vector3 p2 = GenomeManager.Instance.MeasureManager.databaseList[i].point2;

                btn.GetComponent<MeasureManager_Button>().Setup(ID,distance, p1, p2);



                // Names are numbered from 1: record 0 becomes Measurement 1 (Button).
                btn.name = "Measurement " + (i + 1) + " (Button)";
            
                Items.Add(btn);
            
            }
        }
    }

    /// <summary>
    /// Makes every listed button clickable again. MeasureManager_Button calls this before disabling
    /// the button just selected.
    /// </summary>
    public void ClearSelection()

    {
        for (int i = 0; i < Items.Count; i++)
            {
                Items[i].GetComponent<Button>().interactable = true;
            }
    }
    
    public void AddItem()
    {
        GenomeManager.Instance.MeasureManager.EnableSection(3);
    }

    public void EditItem()
    {
    }
    
    /// <summary>
    /// Needs selectedItem_btn to be set, or reading its name throws.
    /// </summary>
    public void DeleteItem()
    {
        print("DELETE ITEM ");
        print("selectedItem_btn "+ this.selectedItem_btn.name);
        GenomeManager.Instance.MeasureManager.DeleteElement(selectedItem);
        this.ClearPreviousBtns();
        this.LoadMeasurements();
        Destroy(this.selectedItem_btn);
        
    }
    
    public void SelectItem()
    {
        GenomeManager.Instance.MeasureManager.EnableSection(3);
    }

    public void SetButton(GameObject btn)
    {
        this.selectedItem_btn = btn;
    }
    
    public void SetItem(string ID)
    {
        this.selectedItem = ID;
        this.EnableItemActionBtns(true);
    }

    void EnableItemActionBtns(bool b)
    {
        this.Edit_btn.interactable = b;
        this.Delete_btn.interactable = b;
        this.Select_btn.interactable = b;
    }
}
