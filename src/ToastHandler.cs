/*
 * Sizes a toast background to its text, then fades the background and text out over two seconds.
 * Once the fade ends, it runs the callback and destroys the toast object.
 */
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using DG.Tweening;

public class ToastHandler : MonoBehaviour
{
    public Image image;
    public Text text;
    public void InitToast(string str, System.Action callback)
    {
        image = UIUtils.GetUI<Image>(gameObject, "image");
        text = UIUtils.GetUI<Text>(gameObject, "text");

        text.text = str;
        int len = str.Length;
        int w = 1;
        int h = 1;

        // Width grows to 10 characters, then the text wraps in rows of 10. E.g. 25 characters give
        // w=10 and h=3, so a 520×178 background; 6 characters give 328×86.
        if (len > 10)
        {
            h = len / 10 + 1;
            w = 10;
        }
        else
        {
            w = len;
        }
        image.rectTransform.sizeDelta = new Vector2(48 * w + 40, 46 * h + 40);

        FadeOut(callback);
    }
    public void FadeOut(System.Action callback)
    {
        image.DOFade(0, 2).OnComplete(() =>
        {
            // The callback is called without a null check, so it must be non-null.
            callback();
            Destroy(gameObject);
        });
        text.DOFade(0, 2);
    }
    public void Move(float duration, int targetPos)
    {
        // The target is targetPos times the background height, e.g. 2 with a height of 86 moves to
        // local y 172.
        this.transform.DOLocalMoveY(targetPos*image.rectTransform.sizeDelta.y, duration);
    }
}
