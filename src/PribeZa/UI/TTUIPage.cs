/*
 * Base of the pages. Show stores the data, then loads the prefab at uiPath under TTUIRoot if no
 * object exists yet. Awake runs once per new object, then the page is brought to the front and
 * activated. Hide deactivates it and calls OnHide, Dispose destroys it and calls OnDestroy, and
 * GoBack asks UIMgr to close it. Subclasses override the empty hooks and read their input from
 * m_data.
 */
using System;
using UnityEngine;

namespace PribeZa.UI
{
    /// <summary>
    /// A page shown by UIMgr: its prefab is loaded from uiPath on first Show and placed under
    /// TTUIRoot.
    /// </summary>
    public abstract class TTUIPage : IDisposable
    {
        public string name;
        public string uiPath;
        public GameObject gameObject;
        public Transform transform;
        public object m_data;
        public UIType type;
        public UIMode mode;

        public TTUIPage(UIType type, UIMode mode = UIMode.DoNothing, UICollider collider = UICollider.None)
        {
            this.type = type;
            this.mode = mode;
            // A GameWin instance is thus named "GameWin".
            name = GetType().Name;
        }

        public void Show(int showIdx, object data, Action callback)
        {
            // Set before the prefab is loaded, so Awake and the later hooks see the new data.
            m_data = data;
            // A page whose object went with an unloaded scene is loaded again.
            if (gameObject == null)
            {
                gameObject = Instantiate(Resources.Load(uiPath)) as GameObject;
                transform = gameObject.transform;
                // Passing false keeps the prefab's local layout instead of its world position.
                transform.SetParent(TTUIRoot.Instance.transform, false);
                Awake(gameObject);
            }
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
            if (callback != null)
            {
                callback();
            }
        }

        public void Hide()
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }
            OnHide();
        }

        public void Active(bool active)
        {
            // Needs an existing object, so it may only be called after Show.
            gameObject.SetActive(active);
        }

        public bool isActive()
        {
            return gameObject != null && gameObject.activeSelf;
        }

        public void GoBack()
        {
            UIMgr.Instance().ClosePopUI(this);
        }

        public void Dispose()
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
            OnDestroy();
        }

        public virtual void Awake(GameObject go)
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnHide()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void onMessage(string msgName, object msgData)
        {
        }

        public static UnityEngine.Object Instantiate(UnityEngine.Object original)
        {
            return UnityEngine.Object.Instantiate(original);
        }

        public static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }
}
