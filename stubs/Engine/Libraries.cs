// Stand-ins, not the libraries themselves, for TextMesh Pro (TMPro), Unity UI Extensions
// (UnityEngine.UI.Extensions) and the scroll-list adapter (frame8...ScrollRectItemsAdapter): the members
// that the game's scripts call, written from those calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic { public string text = ""; public float fontSize = 36; }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>Pages are the children of the content ("Content" under it); UpdateLayout shows _currentPage
    /// and reports it through onPageChanged when it differs from the page shown before.</summary>
    public class HorizontalScrollSnap : Behaviour
    {
        public int _currentPage;
        public int CurrentPage => _currentPage;
        public Action onPageChanged;
        int shown = -1;
        Transform Content => transform.Find("Content") ?? transform;
        public void UpdateLayout()
        {
            for (int i = 0; i < Content.childCount; i++) Content.GetChild(i).gameObject.SetActive(i == _currentPage);
            if (shown != _currentPage) { shown = _currentPage; onPageChanged?.Invoke(); }
        }
        public void NextScreen() { if (_currentPage < Content.childCount - 1) { _currentPage++; UpdateLayout(); } }
        public void PreviousScreen() { if (_currentPage > 0) { _currentPage--; UpdateLayout(); } }
    }

    public class TableLayoutGroup : LayoutGroup
    {
        public float RowSpacing, ColumnSpacing;
        public float[] ColumnWidths = new float[0];
    }
}

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    [Serializable]
    public class BaseParams
    {
        public ScrollRect scrollRect;
        public RectTransform content => scrollRect.content;
    }

    public abstract class BaseItemViewsHolder
    {
        public RectTransform root;
        public int itemIndex;
        public void Init(RectTransform rootPrefab, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            root = (RectTransform)UnityEngine.Object.Instantiate(rootPrefab.gameObject).transform;
            this.itemIndex = itemIndex;
            if (activateRootGameObject) root.gameObject.SetActive(true);
            if (callCollectViews) CollectViews();
        }
        public virtual void CollectViews() { }
    }

    /// <summary>One views holder per item, made from the prefab under the ScrollRect's content, each bound through UpdateViewsHolder.</summary>
    public abstract class ScrollRectItemsAdapter8<TParams, TItemViewsHolder> : IDisposable where TParams : BaseParams where TItemViewsHolder : BaseItemViewsHolder
    {
        protected TParams _Params;
        protected List<TItemViewsHolder> _VisibleItems = new List<TItemViewsHolder>();

        protected void Init(TParams parms) => _Params = parms;
        protected abstract float GetItemHeight(int index);
        protected abstract float GetItemWidth(int index);
        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);
        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        public virtual void ChangeItemCountTo(int itemsCount)
        {
            foreach (var h in _VisibleItems) UnityEngine.Object.Destroy(h.root.gameObject);
            _VisibleItems.Clear();
            float offset = 0;
            for (int i = 0; i < itemsCount; i++)
            {
                var h = CreateViewsHolder(i);
                h.root.SetParent(_Params.content, false);
                float size = _Params.scrollRect.horizontal ? GetItemWidth(i) : GetItemHeight(i);
                h.root.localPosition = _Params.scrollRect.horizontal ? new Vector3(offset, 0, 0) : new Vector3(0, -offset, 0);
                offset += size;
                _VisibleItems.Add(h);
                UpdateViewsHolder(h);
            }
        }

        /// <summary>Scrolls the content so that the item starts the viewport, then reports progress 1.</summary>
        public void SmoothScrollTo(int itemIndex, float duration, float normalizedOffsetFromViewportStart = 0, float normalizedPositionOfItemPivotToUse = 0, Func<float, bool> onProgress = null)
        {
            if (itemIndex < 0 || itemIndex >= _VisibleItems.Count) return;
            var p = _VisibleItems[itemIndex].root.localPosition;
            _Params.content.localPosition = new Vector3(-p.x, -p.y, 0);
            onProgress?.Invoke(1);
        }

        public TItemViewsHolder GetItemViewsHolderIfVisible(int withItemIndex) => _VisibleItems.Find(h => h.itemIndex == withItemIndex);
        public void Dispose() => _VisibleItems.Clear();
    }
}
