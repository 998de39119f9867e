/*
 * On Start, asks the packs controller's adapter to smoothly scroll to one item index, but only
 * when the controller's data list exists and already holds that index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.MainExample
{
    // Smoothly scrolls the packs list to the item at locationScrollAndExpand on start
    public class ScrollToPanelUI : MonoBehaviour
    {
        public PacksControllerUI vert;
        public int locationScrollAndExpand;
        public Button scrollExpand;

        void Start()
        {
            // Data stays null until the controller's Start coroutine has waited three frames and
            // built the list, so if this Start runs earlier, nothing scrolls.
            if (vert.Data != null && vert.Data.Count > locationScrollAndExpand)
                vert.Adapter.SmoothScrollTo(locationScrollAndExpand, 0, 0, 0, (progress) =>
                {
                    if (progress == 1)
                    {
                        var viewsHolder = vert.Adapter.GetItemViewsHolderIfVisible(locationScrollAndExpand);
                        if (viewsHolder != null)
                        {
                        }
                    }
                    return true;
                });
        }
    }
}
