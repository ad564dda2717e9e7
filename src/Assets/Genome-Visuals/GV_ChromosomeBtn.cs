using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GV_ChromosomeBtn : MonoBehaviour {

    public GameObject container;

    void Awake() {
        container = (GameObject) transform.parent.gameObject;
    }

    void OnEnable(){
        float width = container.GetComponent<RectTransform>().rect.width;
        Vector2 newSizeDelta = new Vector2(width/6,width/6);
        container.GetComponent<GridLayoutGroup>().cellSize = newSizeDelta;
    }

}
