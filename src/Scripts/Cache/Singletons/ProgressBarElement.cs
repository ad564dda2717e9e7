using UnityEngine;
using UnityEngine.UI;

// Progress bar of a long job (cache rebuild, database download): heading, current file, fraction text and percentage
public class ProgressBarElement : MonoBehaviour
{
    [Header("Texts")]
    public Text Heading;
    public Text Detail;
    public Text Fraction;
    public Text Percentage;

    [Header("Bar")]
    public Image Guage;

    [Header("State")]
    public bool isUpdating;

    public void SetHeading(string txt)
    {
        Heading.text = txt;
    }

    public void SetDetail(string txt)
    {
        Detail.text = txt;
    }

    public void SetFraction(string txt)
    {
        Fraction.text = txt;
    }

    // p from 0 to 1
    public void SetPercentage(float p)
    {
        Percentage.text = (p * 100.0f).ToString("0.0") + "%";
        SetPercentageGuage(p);
    }

    public void SetPercentageGuage(float p)
    {
        Guage.fillAmount = p;
    }

    public void ResetLoading()
    {
        SetHeading("-");
        SetDetail("---");
        SetFraction("0 / 0");
        SetPercentage(0f);
    }
}
