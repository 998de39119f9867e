/*
 * Rebuilds three ScriptableObject assets from web endpoints on key presses: F8 loads levels into
 * MY_DB, F9 loads packs and their sections into MY_PACKS, and F10 loads spelling words into
 * MY_WORDS. Each key clears its target list before starting its coroutine, so a reload replaces
 * the earlier content instead of appending to it. Every coroutine yields on each request, so each
 * follow-up request for sections or level details waits for the one before it, and results are
 * stored in server order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;

public class CREATE_PACK_DB : MonoBehaviour {

    public MY_DB db;  
    public MY_PACKS packs;
    public MY_WORDS words_db;  
    /// <summary>
    /// Holds the most recent split response inside LoadSpellingData; no other method reads it.
    /// </summary>
    private string[] words;

	void Update() {
		if (Input.GetKeyDown (KeyCode.F8)) {
            db.levels.Clear();
            StartCoroutine (LoadData());
            print("DATA SAVED");
        }
        if (Input.GetKeyDown (KeyCode.F9)) {
            packs.packs.Clear();
            StartCoroutine (LoadPacksData());
            print("DATA SAVED");
        }
        if (Input.GetKeyDown (KeyCode.F10)) {
            words_db.words.Clear();
            StartCoroutine (LoadSpellingData());
            print("DATA SAVED");
        }
	}

    /// <summary>
    /// A response of two characters or fewer, such as "[]", is treated as no data and only the
    /// request error is logged.
    /// </summary>
    IEnumerator LoadPacksData() {
        string url = "http://192.168.2.12:8080/wordchocolates/get_packs.php"; 
        WWW packsData = new WWW(url);
        yield return packsData;
        int pack_i = 0;
        int section_i = 0;
        
        if(packsData.text.Length > 2) {
            JsonData itemData = JsonMapper.ToObject(packsData.text);
            for (int i = 0; i < itemData.Count; i ++) {
                CLASS_PACKS pack = new CLASS_PACKS();
                // The server's seq is used only to request this pack's sections; the stored seq is
                // renumbered 1, 2, 3 by position.
                int p_seq = int.Parse (itemData[i]["seq"].ToString());
                pack.seq = ++pack_i;
                pack.name = itemData[i]["name"].ToString();
                
                packs.packs.Add(pack);
                url = "http://192.168.2.12:8080/wordchocolates/get_sections.php?pack_seq=" + p_seq;
                WWW sectionsData = new WWW(url);
                yield return sectionsData;
                JsonData jsSectionData = JsonMapper.ToObject(sectionsData.text);
                for (int j = 0; j < jsSectionData.Count; j ++) {
                    CLASS_SECTIONS section = new CLASS_SECTIONS();
                    // Section numbering carries on across packs instead of restarting, so packs
                    // with 3 and 2 sections get seq 1–3 and then 4–5.
                    section.seq = ++section_i;
                    section.name = jsSectionData[j]["name"].ToString();                    
                    // Index i points at the pack just added only because Update cleared the list
                    // before this coroutine started.
                    packs.packs[i].sections.Add(section);
                }
            }
        }
        else {
            Debug.Log("WWW Error: "+ packsData.error);
        }
    }

	/// <summary>
	/// Loads the level list and then makes one details request per level, adding each level's
	/// accepted words to that level.
	/// </summary>
	IEnumerator LoadData() {
        string url = "http://192.168.2.12:8080/WC/get_levels.php"; 
        WWW levelsData = new WWW(url);
        yield return levelsData;
        if(levelsData.text.Length > 2) {
            JsonData jsLevelData = JsonMapper.ToObject(levelsData.text);
            for (int i = 0; i < jsLevelData.Count; i ++) {
                CLASS_LEVELS level = new CLASS_LEVELS();
                level.seq = int.Parse (jsLevelData[i]["seq"].ToString());
                // The URL is built from the server's seq before the next line overwrites seq with
                // the 1-based position, so these two steps must stay in this order.
                url = "http://192.168.2.12:8080/WC/get_level_details.php?level_seq=" + level.seq;
                level.seq= i+1;
                level.characters =  jsLevelData[i]["characters"].ToString();
                db.levels.Add(level);
                if(level.characters == "PLASTIC") {
                    print("L SEQ ::: " + level.seq);
                }
                print(url);
                WWW levelDetailsData = new WWW(url);
                yield return levelDetailsData;
                 if(levelDetailsData.text.Length > 2) {
                    JsonData jsLevelDetailsData = JsonMapper.ToObject(levelDetailsData.text);
                    for (int j = 0; j < jsLevelDetailsData.Count; j ++) {
                        CLASS_LEVEL_DETAILS details = new CLASS_LEVEL_DETAILS();
                        for (int k = 0; k < jsLevelDetailsData[j].Count; k ++) {
                            // Each detail value is split on underscores into a word and two Y/N
                            // flags, and the word is kept only when both flags are "Y". "CAT_Y_Y"
                            // adds CAT, while "CAT_N_Y" adds nothing. A value with fewer than
                            // three parts throws.
                            string[] wordsLevelData = jsLevelDetailsData[j][k].ToString().Split ('_');
                            if(wordsLevelData[2] == "Y") {
                                if(wordsLevelData[1] == "Y") {
                                     // levels[i] is the level added above, since the list was
                                     // cleared in Update.
                                     db.levels[i].level_details.words.Add(wordsLevelData[0]);
                                }
                                else if(wordsLevelData[1] == "N") {
                                }
                            }
                        }
                    }
                 }
            }
        }
        else {
            Debug.Log("WWW Error: "+ levelsData.error);
        }
	}

    /// <summary>
    /// Requests one list per letter from A to Z, because (char)(65+i) gives 'A' at 0 and 'Z' at 25.
    /// Each response is split on semicolons, empty pieces such as those from a trailing ';' are
    /// skipped, and count totals the words added across all letters.
    /// </summary>
    IEnumerator LoadSpellingData() {
        int count = 0;
        for (int i = 0; i < 26; i ++) {
            string url = "http://localhost:8080/spellings/index.php?char_id=" + (char)(65+i);
            WWW spellingData = new WWW(url);
            yield return spellingData;
            string spellingDataString = spellingData.text;
            words = spellingDataString.Split(';');
            for (int j = 0; j < words.Length; j ++) {
                if(words[j] != string.Empty) {
                    count++;
                    words_db.words.Add(words[j]);
                }
            }
        }
        print("COUNT: " + count);
    }
}
