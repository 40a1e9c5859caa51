using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
    /// <summary>
    /// The "UIRoot" canvas of the active scene. It goes with its scene and is built again on the
    /// next use.
    /// </summary>
    public class TTUIRoot : MonoBehaviour
    {
        private static TTUIRoot m_Instance;
        public Camera uiCamera;

        public static TTUIRoot Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject go = new GameObject("UIRoot");
                    go.AddComponent<Canvas>();
                    CanvasScaler scaler = go.AddComponent<CanvasScaler>();
                    scaler.referenceResolution = new Vector2(720, 1280);
                    m_Instance = go.AddComponent<TTUIRoot>();
                    GameObject cam = new GameObject("UICamera");
                    cam.transform.SetParent(go.transform, false);
                    m_Instance.uiCamera = cam.AddComponent<Camera>();
                }
                return m_Instance;
            }
        }
    }
}
