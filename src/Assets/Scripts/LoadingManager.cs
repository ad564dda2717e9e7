/*
 * Drives a loading panel made of a heading, a "label - n/d" message, a fill gauge and a percent
 * text, all derived from the fraction fields. SetupLoading fills these and plays the container's
 * "On" animation, and EndLoading plays "Off". While animating is set, the panel is parented to the
 * target every frame and kept just in front of it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour {
    [Header("Manager References")]
    public GameObject container;
    public GameObject guage;
    public Text heading;
    public Text message;
    public Text percentTxt;

    public GameObject target;

    [Header("Manager Prefabs")]
    public GameObject LoadingPrefab;

    [Header("Manager Values")]
    public float percent = 0;
    public string messageTxt;
    public int fraction_n;
    public int fraction_d;


    public bool animating = true;

    // Start is called before the first frame update
    void Start() {
        ResetLoading();
    }

    // Update is called once per frame
    void Update() {
        if (animating) {
            SetupLocation();
        }
    }


    public void SetupLoading(string h, string l, int n, int d) {
        SetHeading(h);
        SetLabel(l);
        SetFraction(n,d);
        SetMessageFractionFull();
        StartLoading();
    }

    void ResetLoading() {
        SetHeading("-");
        SetLabel("---");
        SetFraction(0, 0);
        SetMessageFractionFull();
    }
    void StartLoading() {
        container.GetComponent<Animator>().Play("On");
    }
    public void EndLoading() {
        container.GetComponent<Animator>().Play("Off");
    }

    /// <summary>
    /// Reports loading while n differs from d, so both the 0/0 reset state and any finished n == d
    /// state read as idle.
    /// </summary>
    public bool IsLoading() {
        if (fraction_n != fraction_d) {
            return true;
        }
        return false;
    }

    public void SetHeading(string txt) {
        heading.text = txt;
    }
    public void SetMessageText(string txt) {
        message.text = txt;
    }
    public void SetLabel(string txt) {
        messageTxt = txt;
    }

    public void SetPercentageGuage(float p) {
        guage.GetComponent<Image>().fillAmount = p;
    }

    /// <summary>
    /// A zero denominator shows 0 instead of dividing; otherwise 250 of 1000 sets the gauge to 0.25
    /// and the text to "25.0%".
    /// </summary>
    public void SetFraction(int n, int d) {
        fraction_n = n;
        fraction_d = d;
        float p;
        if (fraction_d == 0) {
            p = 0;
        } else {
            p = (float)n / d;
        }
        SetPercentageGuage(p);
        percentTxt.text = (p * 100.0f).ToString("0.0")+"%";
    }
    /// <summary>
    /// Re-applies the stored fraction, then shows "done!" when d is 0 and the label with the counts
    /// otherwise.
    /// </summary>
    public void SetMessageFractionFull() {
        SetFraction(fraction_n, fraction_d);
        if (fraction_d == 0) {
            SetMessageText("done!");
        } else {
            SetMessageText(messageTxt + " - " + fraction_n + "/" + fraction_d);
        }
    }

    /// <summary>
    /// Writes the raw value as text with no percent sign and leaves the gauge unchanged.
    /// </summary>
    public void SetPercent(float p) {
        percent=p;
        percentTxt.text = (percent).ToString();
    }
   

    public void SetupLocation() {
        if (target == null) {
            return;
        }
		float multfactor = 0.3f; // distance to camera

		// Parents the container to the target, then places it 0.3 units along the target's forward
		// axis with the target's rotation.
		container.transform.parent = target.transform;
		Vector3 targetPosition = target.transform.position + multfactor * target.transform.forward;
		container.transform.position = targetPosition;
		container.transform.rotation = target.transform.rotation;
	}

    // setup and execute loading demo
    public void SetupLoading_demo() {
        SetupLoading("heading-test", "label-test", 1, 1000);
        StartCoroutine(SetupLoading_enum());
        SetupLocation();
    }
    
    // demo coroutine
    IEnumerator SetupLoading_enum() {
        // Counts from 1 to 1000 with a 0.01-second wait per step, so the demo runs for at least
        // ten seconds before EndLoading.
        for (int i = 1; i <= fraction_d; i++) {
            fraction_n = i;
            SetFraction(i, 1000);
            SetMessageFractionFull();
            yield return new WaitForSeconds(0.01f); // delay n seconds
        }
        EndLoading();
    }

    void SetExample() {
        SetHeading("Genes2");
        SetLabel("CPG-Test2");
        SetFraction(3, 10);
        SetMessageFractionFull();
        StartCoroutine(TestAnimation());
    }
    IEnumerator TestAnimation() {
        // The loop bound is read on each pass: SetExample leaves fraction_d at 10, but the first
        // SetFraction(i, 1000) sets it to 1000, so this loop also runs 1000 steps.
        for (int i = 1; i <= fraction_d; i++) {
            fraction_n = i;
            SetFraction(i, 1000);
            SetMessageFractionFull();
            yield return new WaitForSeconds(0.01f); // delay n seconds
        }
        EndLoading();
    }
}
