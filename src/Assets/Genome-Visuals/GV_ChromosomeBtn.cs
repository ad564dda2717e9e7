/*
 * Whenever enabled, sizes the parent grid's cells to squares one sixth of its width, e.g. a
 * 600-wide container gives 100 by 100 cells.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GV_ChromosomeBtn : MonoBehaviour {

    public GameObject container;

    void Awake() {
        container = transform.parent.gameObject;
    }

    void OnEnable(){
        float width = container.GetComponent<RectTransform>().rect.width;
        container.GetComponent<GridLayoutGroup>().cellSize = new Vector2(width/6,width/6);
    }

}
