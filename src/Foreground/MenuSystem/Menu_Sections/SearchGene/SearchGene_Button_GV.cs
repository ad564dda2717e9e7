/*
 * A single gene search result shown as a button. Setup copies the gene's chromosome, name,
 * base-pair span and direction into fields and text labels. SelectItem passes chromosome, span and
 * key to Search_Gene_GV.Instance, then disables this button. key is not set by Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchGene_Button_GV : MonoBehaviour
{
    [Header("Section")]
    public string section;

    [Header("Item Name")]
    public Text label;
    public string value;

    public Text chromosome_label;
    public Text startPos_label;
    public Text endPos_label;
    public Text direction_label;
    public Text position_label;

    [Header("Path")]
    public string path;
    public string chromosome;
    // Coordinates
    public string name;
    public int startPos;
    public int endPos;
    public string direction;

    public string key;

    // Initialization
    void Start()
    {

    }

    void Update()
    {
    }

    public void Setup(string chromosome, string name, int startPos, int endPos, string direction)
    {
        label.text = name;
        this.chromosome = chromosome;
        // Assigns the field declared in this class, which hides the inherited Object.name, so the
        // GameObject's own name stays unchanged.
        this.name = name;
        this.startPos = startPos;
        this.endPos = endPos;
        this.direction = direction;

        chromosome_label.text = chromosome;
        startPos_label.text = startPos.ToString();
        endPos_label.text = endPos.ToString();
        direction_label.text = direction;

        position_label.text = startPos + " - " + endPos;
    }

    public void SelectItem()
    {
        Debug.Log("SelectItem");

        Search_Gene_GV.Instance.SelectItem(chromosome, startPos, endPos, key);
        // Needs a Button on the same GameObject; disabling it blocks a second selection of this
        // result.
        GetComponent<Button>().interactable = false;
    }
}
