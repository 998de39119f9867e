/*
 * Builds the level-selection menu and the level popup. Start loads the MY_DB level list and binds
 * each level to a button from the MenuButton tag search. It locks levels past GameControlScript's
 * LAST_LEVEL and snaps the pager to the 25-level section holding the last level reached. Selecting
 * a level fills the popup with that level's letters in sorted order, adds a saved-state entry for
 * it and stores CURRENT_LEVEL.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using System.Linq;

public class LevelManager : MonoBehaviour {

    private static LevelManager _instance = null;
    public static LevelManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject container = new GameObject("LevelManager");
                container.AddComponent<LevelManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    public GameObject menuScrollPanel;
    public GameObject gamePopup;
    public GameObject tracker;
    public Transform wordPanel;
    public GameObject UI_Typing_Button;
	private MY_DB lvl;
	private Vector3 startPos;
	private Vector3 endPos;
	private bool gotCurrent = false;
	private Button activeB;
    /// <summary>
    /// Each pager page holds 25 buttons, so a button index divided by 25 gives its page.
    /// </summary>
    int totalLevelsInSection = 25;
    /// <summary>
    /// Indexed by page: five names, then PhD repeated, 23 in all, so page numbers must stay below
    /// 23.
    /// </summary>
    List<string> sectionNames = new List<string>();
	int snapTo = 0;
	public GameObject nextSection;
	Button nextSectionButton;

    protected ScrollRect scrollRect;
    protected RectTransform contentPanel;

    // Use this for initialization
    void Start() {

        sectionNames.Add("Kinder Garden");
        sectionNames.Add("Class 1");
        sectionNames.Add("Class 2");
        sectionNames.Add("High School");
        sectionNames.Add("College");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");
        sectionNames.Add("PhD");

		// Levels beyond the count of GameObjectSearcher's actors list get no button.
		GameObjectSearcher.Instance.FindObjectwithTag ("MenuButton");
		GameControlScript.instance.Load ();
		nextSection.transform.localScale = new Vector3 (0,0,0);

		// The as cast leaves lvl null if MY_DB is missing or has another type.
		lvl = Resources.Load("MY_DB") as MY_DB;
		int counter = 0;
		foreach (CLASS_LEVELS level in lvl.levels) {
			int seq = level.seq;
            if(counter < GameObjectSearcher.Instance.actors.Count){
                var b = GameObjectSearcher.Instance.actors[counter].transform.GetComponent<Button>();
                b.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 60);
                b.onClick.AddListener(() => OnLevelSelect(seq));
                // Levels past LAST_LEVEL are locked. With NO_MORE_LEVELS set, the first such level
                // is unlocked instead and becomes LAST_LEVEL, which clears the flag. Later levels
                // stay locked, and the check below picks the unlocked level for snapTo.
                if (level.seq > GameControlScript.instance.LAST_LEVEL)
                {
                    b.interactable = false;
                    if (GameControlScript.instance.NO_MORE_LEVELS){
                        b.interactable = true;
                        GameControlScript.instance.LAST_LEVEL = level.seq;
                        GameControlScript.instance.NO_MORE_LEVELS = false;
                        GameControlScript.instance.Save();
                    }
                }
                else if (level.seq == GameControlScript.instance.LAST_LEVEL)
                {
                    // A completed last level in a section's first slot (index 0, 25, 50…) stays
                    // locked in nextSectionButton until GoToNextSection.
                    if (GameControlScript.instance.LEVEL_COMPLETED && counter % totalLevelsInSection == 0){
                        b.interactable = false;
                        nextSectionButton = b;
                    }
					
                }
                if (level.seq == GameControlScript.instance.LAST_LEVEL)
                {
                    snapTo = counter;
                }
                GameObjectSearcher.Instance.actors[counter].transform.GetChild(0).GetComponent<Text>().text = seq.ToString();
                counter++;
            }
		}
		// The flag survives the loop only if no bound level was past LAST_LEVEL; the pager then
		// opens its last page.
		if(GameControlScript.instance.NO_MORE_LEVELS){
			GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ()._currentPage = GameObject.Find ("Content").transform.childCount - 1;
			GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ().UpdateLayout ();
			GameObject.Find ("TopBackground").transform.localScale = new Vector3 (0, 0, 0);
			GameObject.Find ("SectionHeading").GetComponent<Text> ().text = GameObject.Find ("Content").transform.childCount + ". " + sectionNames [GameObject.Find ("Content").transform.childCount - 1];
		} else {
			GameObject.Find ("TopBackground").transform.localScale = new Vector3 (0, 0, 0);
			// Example: snapTo 37 gives x = 1, page 1 and "2. Class 1". snapTo 50 with
			// LEVEL_COMPLETED gives x = 2, shows page 1 and the next-section prompt.
			int x = snapTo / totalLevelsInSection;
			if (snapTo % totalLevelsInSection == 0 && GameControlScript.instance.LEVEL_COMPLETED) {
				GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ()._currentPage = x - 1;
				GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ().UpdateLayout ();
				nextSection.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			} else {
				GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ()._currentPage = x;
				GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ().UpdateLayout ();
				GameControlScript.instance.LEVEL_COMPLETED = false;
				GameControlScript.instance.Save ();
			}
			GameObject.Find ("SectionHeading").GetComponent<Text> ().text = (x + 1) + ". " + sectionNames [x];
		}
    }

    /// <summary>
    /// Start shows the prompt under the same condition that sets nextSectionButton. Example: snapTo
    /// 50 moves the pager to page 2 and unlocks that button.
    /// </summary>
    public void GoToNextSection()
    {
		int x = snapTo / totalLevelsInSection;
		nextSectionButton.interactable = true;
		GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ()._currentPage = x;
		GameObject.Find ("PanelMenuParent").GetComponent<HorizontalScrollSnap> ().UpdateLayout ();
		nextSection.transform.localScale = new Vector3 (0, 0, 0);
		GameControlScript.instance.LEVEL_COMPLETED = false;
		GameControlScript.instance.Save ();
	}

	void ActivateButton(){
		GameObject.Find ("TopBackground").transform.localScale = new Vector3 (0, 0, 0);
        activeB.interactable = true;
        // The 1.5 s scale tween acts as a delay before the popup opens for LAST_LEVEL.
        GameObject.Find("GameObjectSearcher").transform.DOScale(Vector3.one, 1.5f).OnComplete(OpenLevelMenu);
		
	}
	void OpenLevelMenu(){
		OnLevelSelect (GameControlScript.instance.LAST_LEVEL);
	}

	public void SnapTo (RectTransform target) {
    }

    /// <summary>
    /// If no level matches, no letters are built, but the popup still opens and CURRENT_LEVEL is
    /// still set.
    /// </summary>
    void OnLevelSelect(int currentIndex){
        foreach (CLASS_LEVELS level in lvl.levels)
        {
            if (level.seq == currentIndex)
            {
                // Destroy takes effect at frame end, so the children can be removed while
                // iterating.
                foreach (Transform character in wordPanel)
                {
                    Destroy(character.gameObject);
                }
                string x = level.characters;
                // Letters are sorted by char code with duplicates kept: "tea" gives buttons a, e,
                // t.
                string d = new string(x.OrderBy(c => c).ToArray());
                foreach (char c in d)
                {
                    GameObject UI_Typing_Obj = Instantiate(UI_Typing_Button);
                    UI_Typing_Obj.transform.localScale = GameObject.Find("Canvas").transform.localScale;
                    UI_Typing_Obj.transform.GetChild(0).GetComponent<Text>().text = c.ToString();
                    UI_Typing_Obj.transform.SetParent(wordPanel);
                }
                // Entries are keyed by the level number as text, and an existing entry is left as
                // it is.
                if (GameControlScript.instance.SAVED_LEVEL_STATE == null)
                {
                    GameControlScript.instance.SAVED_LEVEL_STATE = new Dictionary<string, SavedLevelDetails>();
                }

                if (!GameControlScript.instance.SAVED_LEVEL_STATE.ContainsKey(currentIndex.ToString()))
                {
					GameControlScript.instance.SAVED_LEVEL_STATE[currentIndex.ToString()] = new SavedLevelDetails();
					GameControlScript.instance.SAVED_LEVEL_STATE[currentIndex.ToString()].IS_COMPLETED = false;
					GameControlScript.instance.Save ();
                }
            }
        }
        OpenPopUp();
        GameControlScript.instance.Load();
        GameControlScript.instance.CURRENT_LEVEL = currentIndex;
        GameControlScript.instance.Save();
    }

    void LateUpdate() { }

    public void OpenPopUp(){
        // endPos is captured on the first open, with zero meaning unset. Later opens restore it,
        // because closing moves the popup down.
        if (endPos == Vector3.zero)
        {
            endPos = gamePopup.transform.position;
        }
        gamePopup.transform.DOKill();
        gamePopup.transform.position = endPos;
        gamePopup.SetActive(true);
        wordPanel.localScale = Vector3.zero;
        ScaleWordPanel();
        ShakeMeOpen();
    }

	public void CompleteEnterInGameModel(){

	}
    void ScaleWordPanel()
    {
        wordPanel.DOScale(Vector3.one, 0.25f);
    }
    void ShakeMeOpen() {
		gamePopup.transform.DOPunchScale (new Vector3(0.1f, 0.1f, 1f), 0.15f, 10, 1f);
	}

	public void ClosePopUp(){
		ShakeMeClose_1();
	}

	void ShakeMeClose_1() {
		// The popup dips 0.25 units in 0.05 s, then slides to PopupHolderBottom in 0.5 s and stays
		// active.
		gamePopup.transform.DOMoveY (gamePopup.transform.position.y - 0.25f, 0.05f).SetEase (Ease.Linear).OnComplete (ShakeMeClose_2);
	}

	void ShakeMeClose_2() {
		gamePopup.transform.DOMoveY (GameObject.Find ("PopupHolderBottom").transform.position.y, 0.5f).SetEase (Ease.OutQuad);
	}

	public void PlayGame(){
        Initiate.Fade("Game", Color.black, 5f);
	}

	public void GoToHomePage(){
        Initiate.Fade("Home", Color.black, 5f);
    }

    public void PageStarted()
    {
    }

    public void PageChanged()
    {
        // _currentPage counts from zero: page 2 shows "3. Class 2".
        int selected = GameObject.Find("PanelMenuParent").GetComponent<HorizontalScrollSnap>()._currentPage + 1;
        GameObject.Find("SectionHeading").GetComponent<Text>().text = selected + ". " + sectionNames[selected - 1];
    }

    public void PageEnded()
    {
    }
}
