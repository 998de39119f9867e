/*
 * Adjusts the UI layout for one exact screen size, a quarter second after start. When the screen
 * is 1125 by 2436 pixels it shows the IPHONE_X object. It widens and shrinks every dialog's second
 * child and pulls the top edge of the four main screens and BlackImage down. It also lowers the
 * hint panel and rescales or moves other panels. At any other size it only hides IPHONE_X.
 */
using UnityEngine;

public class IPhone_X : MonoBehaviour {

	public Transform packContent;
	public Transform sectionContent;
	public Transform unusedBucketParent;
	public Transform topMiddle;

	void Start(){
		// The 0.25 s delay lets the resize run after the scene's Start calls.
		Invoke ("IPhone_X_Resize", 0.25f);
	}

	void IPhone_X_Resize(){
        if (Screen.width == 1125 && Screen.height == 2436)
        {
            GameObject.Find("IPHONE_X").transform.localScale = Vector3.one;
            int counter = -1;
            foreach (var dialog in GameControlScript.instance.dialogs)
            {
                counter++;
                // offsetMin.x of -50 and offsetMax.x of 80 push the left edge 50 and the right
                // edge 80 outward, keeping y; the content is then scaled by 0.8.
                dialog.GetChild(1).GetComponent<RectTransform>().offsetMin = new Vector2(-50, dialog.GetChild(1).GetComponent<RectTransform>().offsetMin.y);
                dialog.GetChild(1).GetComponent<RectTransform>().offsetMax = new Vector2(80, dialog.GetChild(1).GetComponent<RectTransform>().offsetMax.y);
                dialog.GetChild(1).localScale = dialog.GetChild(1).localScale * 0.8f;
            }
            // An offsetMax.y of -75 puts each screen's top edge 75 units below its anchors,
            // keeping x.
            GameControlScript.instance.homeScreen.GetComponent<RectTransform>().offsetMax = new Vector2(GameControlScript.instance.homeScreen.GetComponent<RectTransform>().offsetMax.x, -75);
            GameControlScript.instance.gameScreen.GetComponent<RectTransform>().offsetMax = new Vector2(GameControlScript.instance.gameScreen.GetComponent<RectTransform>().offsetMax.x, -75);
            GameControlScript.instance.sectionScreen.GetComponent<RectTransform>().offsetMax = new Vector2(GameControlScript.instance.sectionScreen.GetComponent<RectTransform>().offsetMax.x, -75);
            GameControlScript.instance.packScreen.GetComponent<RectTransform>().offsetMax = new Vector2(GameControlScript.instance.packScreen.GetComponent<RectTransform>().offsetMax.x, -75);
            var hint_panel = GameObject.Find("HintsPanel").GetComponent<RectTransform>();
            // These shifts add to the current world positions, so running the resize a second time
            // would move the panels again.
            hint_panel.position = hint_panel.position + new Vector3(0, -100, 0);
            sectionContent.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
            GameObject.Find("BlackImage").GetComponent<RectTransform>().offsetMax = new Vector2(GameObject.Find("BlackImage").GetComponent<RectTransform>().offsetMax.x, -75);
            unusedBucketParent.transform.localScale = new Vector3(0.5f, 1f, 1f);
            var e = unusedBucketParent.GetComponent<RectTransform>();
            e.position = e.position + new Vector3(0, 0, 0);
            var spacing = topMiddle.GetComponent<RectTransform>();
            spacing.position = spacing.position + new Vector3(0, 45, 0);
        }else{
			// Hiding by zero scale keeps the object active.
			GameObject.Find("IPHONE_X").transform.localScale = Vector3.zero;
		}
	}
}
