/*
 * Saves a screenshot of one UI rectangle as a PNG in the app's persistent data folder.
 * CaptureTexture turns the RectTransform's position into a screen point through the UI camera and
 * scales its size by the screen width over the canvas reference width. It then starts SavePNG,
 * which waits for the end of the frame, reads those pixels, writes the file and runs the callback.
 * Awake must run first so that the save path is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace PribeZa.UI
{
    public class CaptureScreen : MonoBehaviour
    {
        protected string m_savedPath = string.Empty;

        public CaptureScreen()
        {
        }


        public void Awake()
        {
            m_savedPath = Application.persistentDataPath + "/savedScreen.png";
        }

        public void CaptureTexture(RectTransform rect, Action callback)
        {

            Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(TTUIRoot.Instance.uiCamera, rect.gameObject.transform.position);

            Canvas canvas = GameObject.Find("UIRoot").GetComponent<Canvas>();
            CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();

            // One width-based factor scales both axes. For example, a 1080-pixel-wide screen with
            // a 720 reference gives 1.5, so a 200x100 rect becomes 300x150 pixels.
            float w_scaleRatio = Screen.width / canvasScaler.referenceResolution.x;

            // Subtracting the pivot's share of the scaled size moves from the pivot's screen point
            // to the rect's bottom-left corner.
            float rect_x = screenPos.x - rect.sizeDelta.x * rect.pivot.x * w_scaleRatio;
            float rect_y = screenPos.y - rect.sizeDelta.y * rect.pivot.y * w_scaleRatio;

            Rect targetRect = new Rect(rect_x, rect_y, rect.sizeDelta.x * w_scaleRatio, rect.sizeDelta.y * w_scaleRatio);
            Debug.Log(string.Format("x:{0}, y:{1}, width:{2}, height:{3}", targetRect.x, targetRect.y, targetRect.width, targetRect.height));

            StartCoroutine(SavePNG(callback, targetRect));
        }

        IEnumerator SavePNG(Action callback, Rect targetRect)
        {
            // ReadPixels needs the frame to be fully rendered, so the read waits until the end of
            // the frame.
            yield return new WaitForEndOfFrame();

            var tex = new Texture2D((int)targetRect.width, (int)targetRect.height, TextureFormat.RGB24, false);

            // Coordinates are cut to whole pixels, and the read lands at 0,0 in the texture.
            tex.ReadPixels(new Rect((int)targetRect.x, (int)targetRect.y, (int)targetRect.width, (int)targetRect.height), 0, 0);
            tex.Apply();

            File.WriteAllBytes(m_savedPath, tex.EncodeToPNG());
            Destroy(tex);

            Debug.Log(" path : " + m_savedPath);

            if (callback != null)
            {
                callback();
            }
        }

        public string getSavedPath()
        {
            return m_savedPath;
        }
    }
}
