/*
 * Turns the Image on the same object into a horizontal fill from the left, so SetProgressValue
 * sets the filled fraction, which Unity clamps to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    Image progressBar;
    public void Awake()
    {
        progressBar = transform.GetComponent<Image>();
        progressBar.type = Image.Type.Filled;
        progressBar.fillMethod = Image.FillMethod.Horizontal;
        progressBar.fillOrigin = (int)Image.OriginHorizontal.Left;
    }
    public void SetProgressValue(float value)
    {
        progressBar.fillAmount = value;
    }
}
