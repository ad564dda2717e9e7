using UnityEngine;
using UnityEngine.UI;

public class ResponsiveCells : MonoBehaviour
{

    public GameObject container;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnEnable(){
        // Three square cells per row: a 900-wide container gives 300x300 cells. Measured only on
        // enable.
        float _pixelSize = container.GetComponent<RectTransform>().rect.width;
        container.GetComponent<GridLayoutGroup>().cellSize = new Vector2(_pixelSize/3, _pixelSize/3);
    }
}
