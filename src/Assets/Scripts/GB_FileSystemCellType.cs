/*
 * Drives the cell-type panel of the selection UI. On enable it sets the title, empties the list
 * and shows the enabled or disabled panel, depending on whether a genome set is chosen. When a
 * genome set exists, it fills the list with one prefab per cell type in sorted order and
 * highlights the current one. The tab button shows a selected look while the panel is open and
 * reverts when the panel is disabled. GB_ButtonManager.SetCellType calls ClearScrollContent and
 * InitializeScrollContent after storing a new choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GB_FileSystemCellType : MonoBehaviour
{
    [Header("Database Refence")]
    public GB_ManageModelData data;

    [Header("Title Section")]
    public Text title;
    public Text info;

    [Header("Panel Enabled / Disabled")]
    public GameObject panelEnabled;
    public GameObject panelDisabled;

    [Header("Info Panel Reference")]
    public GameObject InfoPanel;

    [Header("Misc")]
    public GameObject scrollContent;
    public GameObject cellTypePrefab;
    public GameObject cellTypeButton;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
      title.text = "Genome / Experiment";

      // Clearing first keeps re-enabling the panel from stacking duplicate entries.
      ClearScrollContent();
      EnableCorrectPanel();

      // if genome set has not been selected yet, no need to change anything
      if (data.currentGenomeSet == null)
      {
        info.text = "No Genome Set has been selected";
      }
      else
      {
        InitializeScrollContent();
        // For example, a genome set holding three cell types shows "3 Cell Types available".
        info.text = data.GetNumberOfCellTypes(data.currentSpecies, data.currentGenomeSet) + " Cell Types available";
      }

      ChangeButtonColor(0);
    }

    void OnDisable()
    {
      ChangeButtonColor(1);
    }

    public void InitializeScrollContent()
    {
      List<string> cellTypes = data.GetCellTypes();
      // Entries are shown in ascending string order, not in database order.
      cellTypes.Sort();

      foreach (string cellType in cellTypes)
      {
        GameObject scrollItem = Instantiate(cellTypePrefab, new Vector3(0, 0, 0.3f), Quaternion.identity, scrollContent.transform);
        // Whatever world position Instantiate was given, the item ends up at the container's local
        // origin.
        scrollItem.transform.localPosition = Vector3.zero;
        scrollItem.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = cellType;

        // currentCellType is null until a cell type is picked, and the parent setters reset it to
        // null, so it is checked before Equals.
        if (data.currentCellType != null)
        {
          if (data.currentCellType.Equals(cellType))
          {
            ChangeScrollItemColor(scrollItem);
          }
        }
      }

    }

    public void ClearScrollContent()
    {
      // Destroy takes effect at the end of the frame, so childCount stays fixed and every index
      // stays valid during the loop.
      for (int i = 0; i < scrollContent.transform.childCount; i++)
      {
        Destroy(scrollContent.transform.GetChild(i).gameObject);
      }
    }



    /// <summary>
    /// An id of 0 applies the selected (blue) look. Any other value restores the normal
    /// grey-on-white look.
    /// </summary>
    private void ChangeButtonColor(int id)
    {
      var selectedTextColor = new Color(0f, 0.69f, 1f);
      var selectedButtonColor = new Color(0.87f, 0.95f, 0.99f);
      var normalTextColor = new Color(0.31f, 0.31f, 0.31f);
      var normalButtonColor = Color.white;

      if (id == 0)
      {
        // The Animator is switched off while colours are set directly, and switched back on when
        // returning to normal.
        cellTypeButton.GetComponent<Animator>().enabled = false;
        cellTypeButton.transform.GetChild(0).GetComponent<Text>().color = selectedTextColor;
        cellTypeButton.transform.GetComponent<Image>().color = selectedButtonColor;
      }

      else
      {
        cellTypeButton.GetComponent<Animator>().enabled = true;
        cellTypeButton.transform.GetChild(0).GetComponent<Text>().color = normalTextColor;
        cellTypeButton.transform.GetComponent<Image>().color = normalButtonColor;
        cellTypeButton.SetActive(false);
        cellTypeButton.SetActive(true);
      }
    }

    /// <summary>
    /// Marks the current entry by showing its tick and colouring the frame and label blue.
    /// </summary>
    private void ChangeScrollItemColor(GameObject scrollItem)
    {
      scrollItem.transform.GetChild(0).gameObject.GetComponent<Animator>().enabled = false;
      var scrollItemFrame = scrollItem.transform.GetChild(0).GetChild(0).gameObject;
      var scrollItemTick = scrollItem.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
      scrollItemTick.active = true;

      var scrollItemText = scrollItem.transform.GetChild(0).GetChild(1).gameObject;

      scrollItemFrame.GetComponent<Image>().color = new Color(0f, 0.69f, 1f);
      scrollItemTick.GetComponent<Image>().color = new Color(0.9f, 0.98f, 1f);
      scrollItemText.GetComponent<Text>().color = new Color(0f, 0.69f, 1f);
    }

    private void EnableCorrectPanel()
    {
      if(sectionPassed())
      {
        panelEnabled.SetActive(true);
        panelDisabled.SetActive(false);
      }
      else
      {
        panelEnabled.SetActive(false);
        panelDisabled.SetActive(true);
      }
    }

    /// <summary>
    /// A genome set counts as chosen only when it is neither null nor empty.
    /// </summary>
    private bool sectionPassed()
    {
      string currentGenomeSet = GenomeManager.Instance.GB_ManageModelData.currentGenomeSet;

      if(currentGenomeSet == null || currentGenomeSet == "")
      {
          return false;
      }

      return true;
    }

    public void DisplayInfo(GameObject btn)
    {
      // Reads the label from the same child path the list items use, then hands it to the info
      // panel before showing it.
      string text = btn.transform.GetChild(0).GetChild(1).GetComponent<Text>().text;
      InfoPanel.GetComponent<GV_DatabaseRecordInfo>().Setup(text);
      InfoPanel.SetActive(true);
    }
}
