/*
 * Keeps a stack of open TTUIPage pages and a cache of closed pages keyed by name, and also handles
 * scene loads. m_currentPageNodes lists the open pages with the topmost last, and m_allPages holds
 * hidden pages for reuse. OpenPopUI takes a page from the cache or creates it by reflection from
 * its name. It shows the page with a rising m_showIdx, and in the Show callback it pushes the page
 * and hides the popups below it when the page's mode is HideOther. Closing a page removes it from
 * the stack and may reactivate a page below it; RestorePage then caches the page or disposes it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

namespace PribeZa.UI
{
    public class UIMgr
    {
        private static UIMgr m_Instance;
        /// <summary>
        /// OpenSceneUI sets this and GetSceneData returns it; it keeps its value until the next
        /// OpenSceneUI call.
        /// </summary>
        private object m_sceneData;
       
        /// <summary>
        /// Every open increments this, including the re-show of a page that is already open, and
        /// the value is passed to Show.
        /// </summary>
        private int m_showIdx;
        /// <summary>
        /// Holds hidden pages for reuse, at most one per name, because RestorePage disposes any
        /// second page with the same name.
        /// </summary>
        private Dictionary<string, TTUIPage> m_allPages;
        /// <summary>
        /// Open pages in the order their Show callbacks ran; the last entry is the topmost page.
        /// </summary>
        private List<TTUIPage> m_currentPageNodes;

        public static UIMgr Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new UIMgr();
                m_Instance.InitMgr();
            }
            return m_Instance;
        }

        public TTUIPage OpenPopUI(string pageName, object pageData = null)
        {
            m_showIdx++;
            // A page with this name that is already open is shown again where it stands in the
            // stack, not moved to the top, and HideOldNodes is not run.
            foreach (TTUIPage tpage in m_currentPageNodes)
            {
                if (tpage.name == pageName)
                {
                    tpage.Show(m_showIdx, pageData, () =>
                    {
                        tpage.OnEnter();
                    });
                    return tpage;
                }
            }

            TTUIPage page = null;
            if (m_allPages.ContainsKey(pageName))
            {
                page = m_allPages[pageName];
                // The page is taken out of the cache so that one instance is never in both
                // collections.
                m_allPages.Remove(pageName);
            }
            else
            {
                // The page name must be a type name that Type.GetType can resolve, and the method
                // returns null when it cannot.
                Type t = Type.GetType(pageName);
                if (t == null)
                {
                    return page;
                }
                // Passing true allows the type's non-public parameterless constructor to be used.
                page = Activator.CreateInstance(t, true) as TTUIPage;
            }

            // The page joins m_currentPageNodes only when Show invokes this callback, and
            // HideOldNodes relies on it being the last entry.
            page.Show(m_showIdx, pageData, () =>
            {
                m_currentPageNodes.Add(page);
                HideOldNodes();
                page.OnEnter();
            });
            return page;
        }

        public void ClosePopUI(string pageName)
        {
            TTUIPage tpage = null;
            // The search runs from the top, so the most recent page with this name is closed, and
            // the break stops after that one.
            for (int i = m_currentPageNodes.Count - 1; i >= 0; i--)
            {
                tpage = m_currentPageNodes[i];
                if (tpage.name == pageName)
                {
                    m_currentPageNodes.RemoveAt(i);
                    // Only an active HideOther page had hidden the pages below it, so only then
                    // does the scan start from its former index.
                    if (tpage.isActive() && tpage.mode == UIMode.HideOther)
                    {
                        ShowOldNodes(i);
                    }
                    RestorePage(tpage);
                    break;
                }
            }
        }

        public void ClosePopUI(TTUIPage target)
        {
            // RemoveFromNodes matches by reference and returns the page's former index, or -1, in
            // which case nothing else happens.
            int idx = RemoveFromNodes(target);
            if (idx >= 0)
            {
                if (target.isActive() && target.mode == UIMode.HideOther)
                {
                    ShowOldNodes(idx);
                }
                RestorePage(target);
            }
        }

        /// <summary>
        /// Only PopUp pages are closed and every other type stays open; ShowOldNodes(-1) then scans
        /// down from the new top.
        /// </summary>
        public void CloseAllPopUI()
        {
            TTUIPage tpage = null;
            for (int i = m_currentPageNodes.Count - 1; i >= 0; i--)
            {
                tpage = m_currentPageNodes[i];
                if (tpage.type == UIType.PopUp)
                {
                    m_currentPageNodes.RemoveAt(i);
                    RestorePage(tpage);
                }
            }
            ShowOldNodes(-1);
        }

        /// <summary>
        /// Hides and disposes every open and cached page, so nothing is left for reuse; GC.Collect
        /// then forces a collection.
        /// </summary>
        public void CloseAllUI()
        {
            TTUIPage tpage = null;
            for (int i = m_currentPageNodes.Count - 1; i >= 0; i--)
            {
                tpage = m_currentPageNodes[i];
                tpage.Hide();
                tpage.Dispose();
            }
            m_currentPageNodes.Clear();
            string[] keys = new List<string>(m_allPages.Keys).ToArray();
            foreach (string key in keys)
            {
                tpage = m_allPages[key];
                tpage.Hide();
                tpage.Dispose();
            }
            m_allPages.Clear();
            GC.Collect();
        }

        public string mNextSceneName = string.Empty;
        public void OpenSceneUI(string sceneName, object data = null)
        {
            if (string.IsNullOrEmpty(sceneName))
                return;
            m_sceneData = data;
            // "happyGame" is reached through an additively loaded "Loading" scene, and
            // mNextSceneName keeps the target name; this class never loads that scene itself.
            if (sceneName == "happyGame")
            {
                mNextSceneName = sceneName;
                SceneManager.LoadScene("Loading", LoadSceneMode.Additive);
            }
            else
            {
                // Every other scene loads in single mode and replaces the scenes that are loaded.
                SceneManager.LoadScene(sceneName);
            }
        }

        public object GetSceneData()
        {
            return m_sceneData;
        }

        /// <summary>
        /// The message goes to every open page with this name, from the top down.
        /// </summary>
        public void sendUIMsg(string pageName, string msgName, object msgData)
        {
            TTUIPage tpage = null;
            for (int i = m_currentPageNodes.Count - 1; i >= 0; i--)
            {
                tpage = m_currentPageNodes[i];
                if (tpage != null && tpage.name == pageName)
                {
                    tpage.onMessage(msgName, msgData);
                }
            }
        }

        protected void InitMgr()
        {
            if (m_allPages == null)
            {
                m_allPages = new Dictionary<string, TTUIPage>();
            }
            if (m_currentPageNodes == null)
            {
                m_currentPageNodes = new List<TTUIPage>();
            }
            if (TTUIRoot.Instance == null)
            {
                return;
            }
        }

        protected int RemoveFromNodes(TTUIPage target)
        {
            int idx = -1;
            for (int i = m_currentPageNodes.Count - 1; i >= 0; i--)
            {
                if (m_currentPageNodes[i] == target)
                {
                    m_currentPageNodes.RemoveAt(i);
                    idx = i;
                    break;
                }
            }
            return idx;
        }

        /// <summary>
        /// Walks down from idx-1, or from the top when idx is negative, and reactivates the first
        /// inactive page it finds. An active HideOther page stops the scan. With [A HideOther
        /// active, B inactive, C] and C closed at index 2, the scan checks B first and reactivates
        /// it.
        /// </summary>
        protected void ShowOldNodes(int idx)
        {
            if (m_currentPageNodes.Count < 0)
            {
                return;
            }
            TTUIPage tpage = null;
            int curIdx = idx < 0 ? m_currentPageNodes.Count : idx;
            for (int i = curIdx - 1; i >= 0; i--)
            {
                tpage = m_currentPageNodes[i];
                if (!tpage.isActive())
                {
                    tpage.Active(true);
                    break;
                }
                else
                {
                    if (tpage.mode == UIMode.HideOther)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When the new top page is HideOther, every active PopUp below it is deactivated, and
        /// pages of other types stay visible.
        /// </summary>
        protected void HideOldNodes()
        {
            if (m_currentPageNodes.Count < 0)
            {
                return;
            }
            TTUIPage page = m_currentPageNodes[m_currentPageNodes.Count - 1];
            if (page.mode == UIMode.HideOther)
            {
                for (int i = m_currentPageNodes.Count - 2; i >= 0; i--)
                {
                    if (m_currentPageNodes[i].isActive() && m_currentPageNodes[i].type == UIType.PopUp)
                    {
                        m_currentPageNodes[i].Active(false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns every open page to the cache or disposes it, from the top down, then empties the
        /// stack.
        /// </summary>
        protected void ClearNodes()
        {
            TTUIPage tpage = null;
            for (int i = m_currentPageNodes.Count - 1; i >= 0; i--)
            {
                tpage = m_currentPageNodes[i];
                RestorePage(tpage);
            }
            m_currentPageNodes.Clear();
        }

        /// <summary>
        /// The first page closed under a name is hidden and cached. If the cache already holds that
        /// name, this page is hidden and disposed instead.
        /// </summary>
        protected void RestorePage(TTUIPage page)
        {
            if (page == null)
            {
                return;
            }
            if (!m_allPages.ContainsKey(page.name))
            {
                page.Hide();
                m_allPages.Add(page.name, page);
            }
            else
            {
                page.Hide();
                page.Dispose();
            }
        }
    }
}
