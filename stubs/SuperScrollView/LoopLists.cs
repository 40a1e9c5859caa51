// Stand-in for the SuperScrollView package: lists that call the page's item callback for each index
// shown and clone the item templates (inactive children of the list node) by name.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour { public int ItemIndex { get; set; } }
    public class LoopStaggeredGridViewItem : MonoBehaviour { public int ItemIndex { get; set; } }
    public class LoopListViewInitParam { }

    public class GridViewLayoutParam
    {
        public int mColumnOrRowCount;
        public float mItemWidthOrHeight;
    }

    /// <summary>Shared part: builds every item (a looping list with count -1 shows one) under the content.</summary>
    public abstract class LoopListBase<TItem> : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler where TItem : Component
    {
        readonly List<GameObject> items = new List<GameObject>();
        protected int count;
        int first, building;
        bool again, unbuilt;

        public int ItemTotalCount => count;
        Transform Content { get { ScrollRect s = GetComponent<ScrollRect>(); return s != null && s.content != null ? s.content : transform; } }

        protected abstract TItem Create(int index);

        /// <summary>
        /// Clones the direct child with this name under the content and keeps it among the built
        /// items, unlike SuperScrollView, which takes the item from the prefabs set up on the list
        /// and reuses pooled items.
        /// </summary>
        public TItem NewListViewItem(string itemPrefabName)
        {
            Transform template = null;
            foreach (Transform t in transform) if (t.name == itemPrefabName) { template = t; break; }
            if (template == null) throw new ArgumentException("No list item template " + itemPrefabName);
            GameObject go = Instantiate(template.gameObject, Content, false);
            go.name = itemPrefabName;
            go.SetActive(true);
            items.Add(go);
            return go.GetComponent<TItem>() ?? go.AddComponent<TItem>();
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            count = itemCount;
            Refresh();
        }

        /// <summary>A list set up before it is laid out shows its first items on its first frame.</summary>
        protected void Init(int itemCount) { count = itemCount; unbuilt = true; }
        void Update() { if (unbuilt) Refresh(); }

        public void RefreshAllShownItem() { Refresh(); }
        public void MovePanelToItemIndex(int itemIndex, float offset) { first = itemIndex; Refresh(); }

        /// <summary>
        /// Destroys and rebuilds every item from 0 to count - 1 on each call, or only the item at
        /// index first when count is negative, unlike SuperScrollView, which creates only the items
        /// in view and recycles them as the list scrolls.
        /// </summary>
        protected void Refresh()
        {
            if (building > 0) { again = true; return; }
            unbuilt = false;
            for (int pass = 0; pass < 3; pass++)
            {
                again = false;
                foreach (GameObject go in items) DestroyImmediate(go);
                items.Clear();
                building++;
                try
                {
                    if (count < 0) Create(first);
                    else for (int i = 0; i < count; i++) Create(i);
                }
                finally { building--; }
                if (!again) break;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class LoopListView2 : LoopListBase<LoopListViewItem2>
    {
        Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex;

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, LoopListViewInitParam initParam = null)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            Init(itemTotalCount);
        }
        public void ResetListView(bool resetPos = true) { Refresh(); }
        protected override LoopListViewItem2 Create(int index)
        {
            LoopListViewItem2 item = onGetItemByIndex(this, index);
            if (item != null) item.ItemIndex = index;
            return item;
        }
    }

    public class LoopStaggeredGridView : LoopListBase<LoopStaggeredGridViewItem>
    {
        Func<LoopStaggeredGridView, int, LoopStaggeredGridViewItem> onGetItemByIndex;

        public void InitListView(int itemTotalCount, GridViewLayoutParam layoutParam, Func<LoopStaggeredGridView, int, LoopStaggeredGridViewItem> onGetItemByIndex, object initParam = null)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            Init(itemTotalCount);
        }
        protected override LoopStaggeredGridViewItem Create(int index)
        {
            LoopStaggeredGridViewItem item = onGetItemByIndex(this, index);
            if (item != null) item.ItemIndex = index;
            return item;
        }
    }

    public class ClickEventListener : MonoBehaviour, IPointerClickHandler
    {
        Action<GameObject> onClick;
        public static ClickEventListener Get(GameObject obj) { return obj.GetComponent<ClickEventListener>() ?? obj.AddComponent<ClickEventListener>(); }
        public void SetClickEventHandler(Action<GameObject> handler) { onClick = handler; }
        public void OnPointerClick(PointerEventData eventData) { onClick?.Invoke(gameObject); }
    }
}
