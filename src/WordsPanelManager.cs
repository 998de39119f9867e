/*
 * Builds and runs the on-screen word board for the current level as a Unity component. LoadStart
 * reads the level's letters and word list from the MY_DB resource and lays out the letter row in
 * MiddlePanel. It sizes a one-to-three column table of word rows and rebuilds each word's tiles
 * from the saved found-word and hint state in GameControlScript. Later calls change those tiles in
 * place: GetHint reveals one letter, word_fonded plays the found-word reveal, and
 * unused_word_fonded flies typed letters into the bonus bucket. Word rows are found by GameObject
 * name, so each row is renamed to its word during LoadStart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using TMPro;
using System.Linq;

public class WordsPanelManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; the Instance getter only returns what Awake stored.
	/// </summary>
	private static WordsPanelManager _instance;
	
	public GameObject parentWordPanel;
	public GameObject wordPanel;
	public GameObject textPanel;
	public GameObject parentHeaderPanel;
	public GameObject parentNextLevel;
	public GameObject topWordButton;
	public GameObject typingButton;

	float max_cell_size = 0f;
	int num_of_cols = 0;
	float new_cell_size = 0f;
	public List<string> popupWords;
	Transform winText;

    /// <summary>
    /// Words in level order, used by GetHint to find each word row by name.
    /// </summary>
    public string[] wordPanels;

    string level_name_key = string.Empty;

    Sprite[] _sprite_new;
	List<int> mappedIndex = new List<int>();
    string goWhere = string.Empty;

	List<string> availableWords = new List<string>();
	/// <summary>
	/// Coin cost of one hint, and also the minimum balance GetHint requires before opening the
	/// store instead.
	/// </summary>
	public int hintsToSubtract = 50;

	string ordered_levelWord = string.Empty;
	
	/// <summary>
	/// Index of the first MiddlePanel child used for the current letters; the letters occupy
	/// children t_start to t_start + letter count - 1.
	/// </summary>
	int t_start = 0;

	/// <summary>
	/// First-seen world position of each MiddlePanel child, so the even-length 30-unit shift in
	/// LoadStart is undone on the next load instead of building up.
	/// </summary>
	Dictionary<Transform, Vector3> middlePanelPositions = new Dictionary<Transform, Vector3> ();
	
	/// <summary>
	/// AddComponent runs Awake at once on the new object, which sets _instance before it is
	/// returned.
	/// </summary>
	public static WordsPanelManager Instance {
		get{
			if (_instance == null) {
				GameObject instanceObject = new GameObject ("WordsPanelManager");
				instanceObject.AddComponent<WordsPanelManager> ();
			}
			return _instance;
		}
	}
	void Awake () {
		_instance = this;
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame. The 0.5 s delay before LoadStart lets
	/// the old word rows leave parentWordPanel, so GetChild indices in LoadStart only see the new
	/// rows.
	/// </summary>
	public void StartManually () {
        GameObject.Find("BonusCounter").transform.localScale = Vector3.zero;
		foreach (Transform t in parentWordPanel.transform) {
			Destroy (t.gameObject);
		}

		foreach(Transform v in GameObject.Find("Typing").transform) {
			Destroy (v.gameObject);
		}
		Invoke("LoadStart", 0.5f);
	}

	/// <summary>
	/// Each active letter tile jumps to the current position of a randomly chosen active tile.
	/// Tiles and child order stay unchanged.
	/// </summary>
	public void JumpBottomWords () {
		int[] i = new int[ordered_levelWord.Length];
		for (int a = 0; a<i.Length; a++) {
			i [a] = a;
		}
		// Shuffles the target indices so each active tile gets a different destination.
		reshuffle (i);
		for (int a = 0; a<i.Length; a++) {
			GameObject.Find ("MiddlePanel").transform.GetChild (t_start + a).DOJump (GameObject.Find ("MiddlePanel").transform.GetChild (i [a] + t_start).transform.position, 100f, 1, 0.5f, true);
		}
	}

	void DisableHorizontalLayoutGroup () {
		GameObject.Find ("MiddlePanel").GetComponent<HorizontalLayoutGroup> ().enabled = false;
	}

	/// <summary>
	/// Fisher–Yates shuffle in place. Unity's integer Random.Range excludes its upper bound, so r
	/// runs from t to the last index.
	/// </summary>
	void reshuffle(int[] ints)
	{
		for (int t = 0; t < ints.Length; t++ )
		{
			int tmp = ints[t];
			int r = Random.Range(t, ints.Length);
			ints[t] = ints[r];
			ints[r] = tmp;
		}
	}

	void LoadStart () {
        MY_DB my_Db = Resources.Load<ScriptableObject>("MY_DB") as MY_DB;

		winText = GameObject.Find ("WinText").transform;

		string levelCharacters = string.Empty;

		availableWords = new List<string> ();
		GameControlScript.instance.Load ();
		level_name_key = GameControlScript.instance.CURRENT_LEVEL.ToString();
		GameObject.Find ("RemainingHints").GetComponent<TMP_Text> ().text = GameControlScript.instance.REMAINING_HINTS.ToString ();

        _sprite_new = Resources.LoadAll<Sprite>("Alphabet_128_white");
		// When several entries share the current seq, the last match wins.
		foreach (CLASS_LEVELS c in my_Db.levels) {
			if (c.seq == GameControlScript.instance.CURRENT_LEVEL) {
				levelCharacters = c.characters;
				availableWords = c.level_details.words;
			} 
		}

		foreach (Transform mT in GameObject.Find ("MiddlePanel").transform) {
			if (!middlePanelPositions.ContainsKey (mT)) {
				middlePanelPositions.Add (mT, mT.position);
			} else {
				mT.position = middlePanelPositions [mT];
			}
			mT.gameObject.SetActive (false);
		}
		// The letter row shows the level's characters sorted alphabetically, not in their stored
		// order.
		ordered_levelWord = new string (levelCharacters.OrderBy (c => c).ToArray ());
		t_start = 0;
		// Centres the letters among MiddlePanel children: 3 or 4 letters start at child 2, 5 or 6
		// at child 1, and 7 or any other count at child 0.
		if (ordered_levelWord.Length == 3) {
			t_start = 2;
		} else if (ordered_levelWord.Length == 4) {
			t_start = 2;
		} else if (ordered_levelWord.Length == 5) {
			t_start = 1;
		} else if (ordered_levelWord.Length == 6) {
			t_start = 1;
		} else if (ordered_levelWord.Length == 7) {
			t_start = 0;
		}
		for (int a = t_start; a<ordered_levelWord.Length+t_start; a++) {
			GameObject.Find ("MiddlePanel").transform.GetChild (a).gameObject.SetActive (true);
			// Subtracting 65 ('A') maps an uppercase letter to its sprite index, so 'C' uses
			// sprite 2.
			GameObject.Find ("MiddlePanel").transform.GetChild (a).GetChild (0).GetComponent<Image> ().sprite = _sprite_new [ordered_levelWord [a-t_start] - 65];
            if (ordered_levelWord.Length % 2 == 0)
            {
                GameObject.Find("MiddlePanel").transform.GetChild(a).transform.position -= new Vector3(30f,0f,0f);
            }
		}
            
		winText.localScale = Vector3.zero;

		popupWords = new List<string> ();
		popupWords.Add ("AMAZING");
		popupWords.Add ("SUPERB");
		popupWords.Add ("NICE");
		popupWords.Add ("WEL DONE");
		popupWords.Add ("GREAT");
		popupWords.Add ("AWESOME");
		popupWords.Add ("WONDERFUL");
		popupWords.Add ("MARVELLOUS");
		popupWords.Add ("STUNNING");
		popupWords.Add ("BRAVO");

		float parent_element_width = GameObject.Find ("Canvas").transform.GetComponent<RectTransform> ().sizeDelta.x;
		float parent_element_height = parentWordPanel.transform.GetComponent<RectTransform> ().sizeDelta.y;
		
		// Under 6 words gives 1 column, 6 to 14 gives 2, and 15 or more gives 3. y1 is the row
		// count rounded up, so 7 words in 2 columns gives y1 = 4.
		num_of_cols = availableWords.Count < 6?1:availableWords.Count<15?2:3;

		int x1 = availableWords.Count % num_of_cols > 0 ? 1 : 0;
		int y1 = availableWords.Count / num_of_cols + x1;
		int x = 0;
		int y = 0;
		int z = 0;
		// Column widths come from the length of one chosen word per column. With 7 words in 2
		// columns, x uses words[4] and y uses words[6].
		if (num_of_cols == 1) {
			x = availableWords [availableWords.Count-1].Length;
		} else if (num_of_cols == 2) {
			x = availableWords [(y1 - 1) + availableWords.Count % 2].Length;
			y = availableWords [availableWords.Count - 1].Length;
		} else {
			x = availableWords [y1-1].Length;
			y = availableWords [y1*2 -1 ].Length;
			z = availableWords [availableWords.Count - 1].Length;
		}
		int all_letters = x + y + z;
		float perfect_sized_cell_size = parent_element_width/all_letters;
		int new_perfect_spacing = 10;
		// Fewer rows get wider row spacing: 2 rows 40, 3 rows 30, 4 rows 20, other counts 10.
		if (y1 == 2) {
			new_perfect_spacing = 40;
		}  else if (y1 == 3) {
			new_perfect_spacing = 30;
		}  else if (y1 == 4) {
			new_perfect_spacing = 20;
		}  else if (y1 == 5) {
			new_perfect_spacing = 10;
		}
		parentWordPanel.GetComponent<UnityEngine.UI.Extensions.TableLayoutGroup> ().RowSpacing = new_perfect_spacing;
		// Shrinks the first estimate to leave margin. A width of 1080 with 12 letters gives 90
		// first, then (1080 - 157.5) / 12 = 76.875.
		perfect_sized_cell_size = (parent_element_width - (perfect_sized_cell_size*1.75f))/all_letters;

		// Lowers the cell size by 1 until all rows, their spacing and an extra 0.75 cell fit the
		// panel height.
		for(;(perfect_sized_cell_size*y1 + new_perfect_spacing*y1 + (perfect_sized_cell_size*0.75f)) > parent_element_height; perfect_sized_cell_size--) {
		}
		// The column gap is set to one cell width.
		parentWordPanel.GetComponent<UnityEngine.UI.Extensions.TableLayoutGroup> ().ColumnSpacing = perfect_sized_cell_size;
		float[] cWidths = new float[num_of_cols];
		new_cell_size = perfect_sized_cell_size;
		cWidths [0] = x*new_cell_size;
		if (num_of_cols > 1) {
			cWidths [1] = y*new_cell_size;
		}
		if (num_of_cols > 2) {
			cWidths [2] = z*new_cell_size;
		}
		parentWordPanel.GetComponent<UnityEngine.UI.Extensions.TableLayoutGroup> ().ColumnWidths = cWidths;
        wordPanels = new string[availableWords.Count];

		// Creates one empty row per word. Rows are attached in order, so the table fills them row
		// by row across num_of_cols columns.
		for(var i = 0; i<availableWords.Count; i++) {
			GameObject go = Instantiate(wordPanel);
			go.GetComponent<GridLayoutGroup>().cellSize = new Vector2(new_cell_size, new_cell_size);
			
			if (num_of_cols == 3) {
				go.GetComponent<GridLayoutGroup>().spacing = new Vector2(2f, 0f);
			} else if (num_of_cols == 2) {
				go.GetComponent<GridLayoutGroup>().spacing = new Vector2(5f, 0f);
			} else if (num_of_cols == 1) {
				go.GetComponent<GridLayoutGroup>().spacing = new Vector2(10f, 0f);
			}
			go.transform.localScale = GameObject.Find ("Canvas").transform.localScale;
			go.transform.SetParent (parentWordPanel.transform);
            wordPanels[i] = availableWords[i];
		}

		int my_y1 = Mathf.CeilToInt(availableWords.Count/(num_of_cols*1.0f));
		int start_x = -1;
		int start_y = -1;
		int a_y = 0;
		// Sends words down each column in turn instead of across rows. With 7 words in 2 columns,
		// words 0–3 go to cells 0, 2, 4, 6 and words 4–6 to cells 1, 3, 5.
		for(var i = 0; i<availableWords.Count; i++) {
			start_y++;
			if ((i+a_y) % my_y1 == 0) {
				start_x++;
				start_y=0;
			} else if ((start_y*num_of_cols + start_x) >= availableWords.Count) {
				start_x++;
				start_y=0;
				a_y=1;
			} 
			int my_to_call_index = start_y*num_of_cols + start_x;

			GameObject parentTransform = parentWordPanel.transform.GetChild(my_to_call_index).gameObject;
			mappedIndex.Add(my_to_call_index);
			if (num_of_cols == 1) {
				parentTransform.GetComponent<GridLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
			}
			// The row's name becomes the word, which word_fonded, GetHint and the tag line below
			// use to find it.
			parentTransform.name = availableWords[i];
			// Tile child 0 is the hidden letter, child 1 the hinted letter and child 2 the found
			// letter. Found words show only child 2.
			if (GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_WORDS.Contains(availableWords[i])) {
				parentWordPanel.transform.Find (availableWords[i]).tag = "FoundedAlready";
				foreach (char availableWordsChar in availableWords[i]) {
					GameObject t = Instantiate (textPanel);
					t.transform.localScale = GameObject.Find ("Canvas").transform.localScale;
					t.transform.GetChild (2).gameObject.SetActive (true);
					int my_index = availableWordsChar - 65;
					t.transform.GetChild (2).GetChild (0).GetComponent<Image> ().sprite = _sprite_new [my_index];
					t.transform.SetParent (parentTransform.transform);
				}
			} else {
                int j = 0;
				string res;
				// The saved hint string is compared to the word position by position. Each
				// matching character shows that tile's hint face, and comparison stops at the
				// string's end.
				bool to_check = GameControlScript.instance.CURRENT_LEVEL_STATE [level_name_key].CURRENT_STATE_HINTS.TryGetValue (availableWords [i], out res);
				foreach (char availableWordsChar in availableWords[i]) {
					GameObject t = Instantiate (textPanel);
					t.transform.localScale = GameObject.Find ("Canvas").transform.localScale;
					t.transform.GetChild (0).gameObject.SetActive (true);
					int my_index = availableWordsChar - 65;
					t.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = _sprite_new [my_index];
					t.transform.GetChild (1).GetChild (0).GetComponent<Image> ().sprite = _sprite_new [my_index];
					t.transform.GetChild (2).GetChild (0).GetComponent<Image> ().sprite = _sprite_new [my_index];
					t.transform.SetParent (parentTransform.transform);
					if (to_check && (j < res.Length)) {
						if (res [j] == availableWordsChar) {
							t.transform.GetChild (0).gameObject.SetActive (false);
							t.transform.GetChild (1).gameObject.SetActive (true);
						}
					}
					j++;
				}
			}
		}
		Invoke ("PlayLate", 0.5f);
	}

	void PlayLate () {
		SoundController.Sound.audiosource.PlayOneShot (SoundController.Sound.acStartGame);
	}

	/// <summary>
	/// Reveals one letter per call and returns. Letter positions are scanned from the left across
	/// all words, so a position is hinted only once that position is hinted or found in every word
	/// before it. That keeps each saved hint string a left-aligned prefix, which LoadStart's
	/// per-position comparison relies on.
	/// </summary>
	public void GetHint () {
		if (GridManager.Instance.isGameOver) {
			return;
		}
        if(GameControlScript.instance.REMAINING_HINTS < hintsToSubtract)
        {
            GameControlScript.instance.OpenStoreDialog();
            return;
        }
        // Positions are scanned up to the length of the last word in the list, and shorter words
        // are skipped past their own length.
        for (int a = 0; a < availableWords[availableWords.Count - 1].Length; a++)
        {
            foreach (string vt in wordPanels) {
				Transform myTransform = GameObject.Find (vt).transform;
				if (a >= myTransform.name.Length) {
					continue;
				}
				// A tile qualifies only while both its hint and found faces are inactive.
				if (!myTransform.GetChild (a).GetChild (1).gameObject.activeInHierarchy && !myTransform.GetChild (a).GetChild (2).gameObject.activeInHierarchy) {
					myTransform.GetChild (a).GetChild (0).gameObject.SetActive (false);
					myTransform.GetChild (a).GetChild (1).gameObject.SetActive (true);
                    if (GameControlScript.instance.REMAINING_HINTS > 0)
                    {
                        GameControlScript.instance.ReduceCoins(hintsToSubtract);
                    }
                    GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text = GameControlScript.instance.REMAINING_HINTS.ToString();
                    string res;
					// Adds the revealed letter's sprite name to any saved hint string for this
					// word, or starts a new one. The result is saved at once.
					bool me = GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_HINTS.TryGetValue (myTransform.name, out res);
					if (me) {
						GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_HINTS [myTransform.name] += myTransform.GetChild (a).GetChild (1).GetChild (0).GetComponent<Image> ().sprite.name;
					} else {
						GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_HINTS [myTransform.name] = myTransform.GetChild (a).GetChild (1).GetChild (0).GetComponent<Image> ().sprite.name;
					}
					GameControlScript.instance.Save ();
					return;
				}
			}
        }
	}

	/// <summary>
	/// Stores nextWhat for GoToNextLevel. A chapter bonus opens its own dialog and skips the
	/// completion dialog and text below.
	/// </summary>
	public void NextLevel (string nextWhat) {
		
		goWhere = nextWhat;

		if (GameControlScript.instance.is_chapter_bonus) {
			GameControlScript.instance.OpenBonus3 ();
			return;
		}
		GameControlScript.instance.OpenCompletedDialog();
		SoundController.Sound.audiosource.PlayOneShot (SoundController.Sound.acWin);
		// Shows the level number as CURRENT_LEVEL minus one.
		GameObject.Find ("NextLevelText").GetComponent<TMP_Text> ().text = "Level " + (GameControlScript.instance.CURRENT_LEVEL - 1);
		if (nextWhat == "AC") {
			GameObject.Find ("TempCompletedText").GetComponent<TMP_Text> ().text = "Already Completed!!!";
			GameObject.Find ("TempCompletedText").GetComponent<TMP_Text> ().fontSize = 35;
		} else {
			GameObject.Find ("TempCompletedText").GetComponent<TMP_Text> ().text = "Completed!!!";
			GameObject.Find ("TempCompletedText").GetComponent<TMP_Text> ().fontSize = 60;
		}
	}

	/// <summary>
	/// "NML" goes back to the pack screen, and any other stored value plays CURRENT_LEVEL.
	/// </summary>
	public void GoToNextLevel () {
		GameControlScript.instance.CloseDialog (2, true, false);
		if (goWhere == "NML") {
			GameControlScript.instance.GoToPack ();
			return;
		}
		GameControlScript.instance.PlayLevel (GameControlScript.instance.CURRENT_LEVEL);
	}

    /// <summary>
    /// Each tile shrinks its visible face with a 0.075 s stagger per letter. A hinted tile shrinks
    /// child 1 and a hidden one child 0. The found face (child 2) then pops to 1.35 and settles at
    /// 1, and child 3 is hidden a second later.
    /// </summary>
    public void word_fonded(string word)
    { 
        Transform array_transform = parentWordPanel.transform.Find(word);
        int i = 0;
        winText.localScale = Vector3.zero;
        foreach (Transform t in array_transform)
        {
            // Declared inside the loop so every tween callback keeps its own tile's face index.
            int my_i = 0;
            if (t.GetChild(1).gameObject.activeInHierarchy)
            {
                t.GetChild(0).gameObject.SetActive(false);
                my_i = 1;
            }
            t.GetChild(my_i).DOScale(new Vector3(0f, 0f, 0f), 0.2f).SetDelay((i++) * 0.075f).SetEase(Ease.OutBounce).OnComplete(() =>
            {
                t.GetChild(my_i).gameObject.SetActive(false);
                t.GetChild(2).gameObject.SetActive(true);   
                t.GetChild(3).gameObject.SetActive(true);
                t.GetChild(2).localScale = Vector3.zero;
        
                t.GetChild(2).DOScale(new Vector3(1.35f, 1.35f, 1f), 0.4f).OnComplete(() =>
                {
                    t.GetChild(2).DOScale(Vector3.one, 0.15f).SetEase(Ease.OutBounce).OnComplete(() =>
                    {
                        // A zero-length tween with a 1 s delay acts only as a timer for hiding
                        // child 3.
                        t.GetChild(2).DOScale(Vector3.one, 0f).SetDelay(1f).OnComplete(() =>
                        {
                            t.GetChild(3).gameObject.SetActive(false);
                        });

                    });
                });
            });
        }
        
        SoundController.Sound.audiosource.PlayOneShot(SoundController.Sound.acCorrect);
       

        TypingPanelAnimation(word, Color.green);
        // Delayed so the popup appears after the tile reveal has begun.
        Invoke("DisplayWinText", 0.8f);
        array_transform.gameObject.tag = "FoundedAlready";
    }

    void DisplayWinText()
    {
        // The praise popup is skipped when the saved found-word count equals the level's word
        // count.
        if (GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_WORDS.Count != availableWords.Count)
        {
            // Stops an earlier popup's tweens so a fast second word restarts the popup from zero
            // scale.
            winText.DOKill();
            winText.localScale = Vector3.zero;
            winText.GetChild(0).GetComponent<TMP_Text>().text = popupWords[Random.Range(0, popupWords.Count)];
            winText.GetComponent<Image>().DOFade(1f, 0f);
            winText.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
           {
               winText.GetComponent<Image>().DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete(() =>
               {
                   winText.localScale = Vector3.zero;
               });
           });
        }
    }

    /// <summary>
    /// Moves tile g into p without its Image, then gives p a short punch scale. moreDelay is not
    /// used.
    /// </summary>
    void TileReached(Transform p, Transform g, int moreDelay) {

		g.transform.localScale = Vector3.one;
		Destroy (g.transform.GetComponent<Image> ());
		g.SetParent(p);
		p.DOPunchScale (new Vector3 (0.35f, 0.35f, 1f), 0.25f, 10, 1f).SetDelay(0.1f).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Flashes the typing bar in clr and fades it back to white over 0.5 s; word is not used.
	/// </summary>
	public void TypingPanelAnimation(string word, Color clr) {
		GameObject.Find ("TypingMasterParent").transform.GetComponent<Image> ().color = clr;
        GameObject.Find ("TypingMasterParent").transform.GetComponent<Image> ().DOColor (Color.white, 0.5f);
	}

	public void already_fonded_animation(string word) {
		TypingPanelAnimation (word, Color.gray);
	}

	void ChangeTileColor(GameObject g) {
		Destroy (g);
	}

	/// <summary>
	/// Adds the word's length to the unused bonus points and saves at once. Each typed letter is
	/// then copied, placed 135 units above its slot and flown to the bucket.
	/// </summary>
	public void unused_word_fonded(string word) {
		TypingPanelAnimation (word, Color.yellow);
		GameControlScript.instance.UNUSED_BONUS_POINTS += word.Length;
        GameControlScript.instance.Save();
        int i = 0;
		// Counted before the loop, so every arrival shows the number of typed tiles.
		int howManyCoins = GameObject.Find ("Typing").transform.childCount;
		foreach (Transform t in GameObject.Find ("Typing").transform) {
			GameObject go = Instantiate (typingButton, GameObject.Find ("Typing").transform.GetChild (i).localPosition, Quaternion.identity);
			go.transform.GetChild (0).GetComponent <Image> ().sprite = t.transform.GetChild (0).GetComponent <Image> ().sprite;
			go.transform.SetParent (GameObject.Find ("UnusedBucketTemps").transform);
			go.transform.localPosition = GameObject.Find ("Typing").transform.GetChild(i).localPosition + new Vector3(0f, 135f, 0f);
			
			go.transform.DOMove (GameObject.Find ("UnusedBucket").transform.position, 0.75f).SetDelay(0.1f).OnComplete (()=>{
				// Each arriving letter turns on the first inactive coin particle, so several
				// letters use successive particles until none are left.
				foreach (Transform u in GameObject.Find ("UnusedCoinParticles").transform) {
					if (!u.gameObject.activeInHierarchy) {
						u.gameObject.SetActive (true);
						break;
					}
				}
				GameObject.Find ("UnusedBucket").transform.Find ("Bucket").GetChild (2).localScale = Vector3.zero;
				GameObject.Find ("UnusedBucket").transform.Find ("Bucket").GetChild (2).GetChild (0).GetComponent<TMP_Text> ().text = word;
				GameObject.Find ("HowManyPoints").GetComponent<TMP_Text> ().text = howManyCoins.ToString ();
				// Runs once per arriving letter, replaying the bucket label pop each time.
				Invoke ("ShowUnusedWord", 0.1f);
				Destroy (go);
			});
			i++;
		}
	}

	void ShowUnusedWord() {
		// Pops the bucket's word label to 0.75 scale, then hides it after 0.75 s.
		GameObject.Find ("UnusedBucket").transform.Find ("Bucket").GetChild (2).DOScale (new Vector3(0.75f, 0.75f, 1f), 0.25f).OnComplete (() => {
			GameObject.Find ("UnusedBucket").transform.Find ("Bucket").GetChild (2).DOScale(Vector3.zero, 0f).SetDelay(0.75f);
		});
	}

	public void unused_already_fonded_animation(string word) {
		TypingPanelAnimation (word, Color.gray);
	}
}
