/*
 * Drives the gene tab of the data browser. Enabling it sets the title, highlights the gene tab
 * button and shows the enabled or disabled panel depending on whether a chromosome has been
 * chosen. Disabling it restores the button's default look.
 */
using UnityEngine;
using UnityEngine.UI;

public class GV_FileSystemGene : MonoBehaviour {

    public GB_ManageModelData data;
    public Text title;

    public GameObject geneButton;
    public GameObject panelEnabled;
    public GameObject panelDisabled;

    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }

    

    void OnEnable()
    {
        title.text = "Select Data / Gene";
        ChangeButtonColor(0);
        EnableCorrectPanel();
    }
    private void EnableCorrectPanel()
    {
       // Looks up the object named FileSystemData on every enable instead of using the data field.
       // The call throws NullReferenceException if that object or its GB_ManageModelData is
       // missing.
       string chr =  GameObject.Find("FileSystemData").GetComponent<GB_ManageModelData>().currentChromosome;
        print("Chromosome--"+chr+"--");
        // An empty or null chromosome means no selection yet, so the disabled panel is shown.
        if(chr== null || chr == "")
        {
            print("Inactive Panel");
            panelEnabled.SetActive(false);
            panelDisabled.SetActive(true);
        }
        else
        {
            print("Active Panel");
            panelEnabled.SetActive(true);
            panelDisabled.SetActive(false);
        }
    }

    void OnDisable()
    {
        ChangeButtonColor(1);//standard color
    }

    void ChangeButtonColor(int id)
    {
        // With id 0 the button is marked selected and its Animator is off. Any other id restores
        // gray text on white and toggles the object to restart its Animator.
        if(id == 0) //activate
        {
            geneButton.GetComponent<Animator>().enabled = false;
            geneButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0 / 255f, 176 / 255f, 255 / 255f); //blue
            geneButton.transform.GetComponent<Image>().color = new Color(222 / 255f, 242 / 255f, 253 / 255f);
        }
        else //deactivate base default colors
        {
            geneButton.GetComponent<Animator>().enabled = true;
            geneButton.transform.GetChild(0).GetComponent<Text>().color = new Color(80 / 255f, 80 / 255f, 80 / 255f); //gray
            geneButton.transform.GetComponent<Image>().color = Color.white;
            geneButton.SetActive(false);
            geneButton.SetActive(true);
        }
    }
}
