/*
 * Resizes a GridLayoutGroup's cells every frame so that exactly Columns cells fit across the
 * container's current width. The cell height stays unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGridResponsive : MonoBehaviour
{
    public GameObject Container;
    public float Columns = 3f;


    // Update is called once per frame
    void Update()
    {        
        // Usable width is the rect width minus horizontal padding and the gaps between columns.
        // For example, 620 wide with 20 padding, spacing 10 and 3 columns gives 620 - 20 - 20 =
        // 580, so each cell is about 193.3 wide.
        float width = Container.GetComponent<RectTransform>().rect.width - Container.GetComponent<GridLayoutGroup>().padding.horizontal - Container.GetComponent<GridLayoutGroup>().spacing.x * (Columns - 1);
        float height = Container.GetComponent<GridLayoutGroup>().cellSize.y;

        print("width " + width + " - height " + height);

        // Columns must be above zero; at zero the float division yields infinity.
        Vector2 size = new Vector2(width/ Columns, height);
        Container.GetComponent<GridLayoutGroup>().cellSize = size;
    }
}
