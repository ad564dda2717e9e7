/*
 * A list entry for one stored measurement. Setup copies the record's ID, distance and two points
 * into fields and text labels, and SelectItem makes this entry the list's selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeasureManager_Button : MonoBehaviour
{

    public string id;
    public float distance;
    public Vector3 position1;
    public Vector3 position2;
    public Text id_label;
    public Text distance_label;
    public Text position1_label;
    public Text position2_label;




    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Setup(string id, float d, Vector3 p1, Vector3 p2)
    {
        this.id = id;
        this.distance = d;
        this.position1 = p1;
        this.position2 = p2;
        
        this.id_label.text = this.id.ToString();
        this.distance_label.text = this.distance.ToString();
        this.position1_label.text = this.position1.ToString();
        this.position2_label.text = this.position2.ToString();
    }

    public void SelectItem()
    {
        print("SELECT ITEM");
        // The list is reached through GenomeManager's MeasureManager and remembers this button for
        // deletion.
        GenomeManager.Instance.MeasureManager.MeasureManager_List.SetButton(gameObject);
        GenomeManager.Instance.MeasureManager.MeasureManager_List.ClearSelection();

        GenomeManager.Instance.MeasureManager.MeasureManager_List.SetItem(this.id.ToString());

        
        // Disabled only after ClearSelection has re-enabled every listed button, so only this
        // entry appears selected.
        this.gameObject.GetComponent<Button>().interactable = false;
    }
}
