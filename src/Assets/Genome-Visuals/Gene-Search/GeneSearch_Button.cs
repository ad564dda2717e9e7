/*
 * One gene result row in the gene search list. Setup copies a gene's fields into the row and its
 * labels. Clicking the row sends the position and key to SearchManager_Gene and disables the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneSearch_Button : MonoBehaviour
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
    public string name;
    public string startPos;
    public string endPos;
    public string direction;
    /// <summary>
    /// SearchManager_Gene sets this after Setup to the genome key plus "|" plus the gene name.
    /// EnableButton and activeGenes match rows on it.
    /// </summary>
    public string key;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Setup(string chromosome, string name, string startPos, string endPos, string direction)
    {
        label.text = name;
        this.chromosome = chromosome;
        this.name = name;
        this.startPos = startPos;
        this.endPos = endPos;
        this.direction = direction;

        chromosome_label.text = chromosome;
        startPos_label.text = startPos;
        endPos_label.text = endPos;
        direction_label.text = direction;

        position_label.text = startPos + " - " + endPos;
    }

    public void SelectItem()
    {
        Debug.Log("SelectItem");
        SearchManager_Gene.Instance.SelectItem(chromosome, startPos, endPos, key);
        // Stays disabled until SearchManager_Gene.EnableButton is called with the same key.
        GetComponent<Button>().interactable = false;
    }
}
