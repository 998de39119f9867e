/*
 * Downloads a JSON dictionary when F8 is pressed and merges it into the MY_DICT asset. Entries are
 * grouped by etymology, and each etymology holds part-of-speech entries with definitions,
 * synonyms, antonyms and derived terms. Update starts the LoadData coroutine, which waits for the
 * download and then walks the JSON two levels deep. Each inner key has the form "index|part", so
 * all parts of speech sharing an index end up under one etymology entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;

public class CREATE_DICT_DB : MonoBehaviour {

    public MY_DICT dict;

	void Update() {
		if (Input.GetKeyDown (KeyCode.F8)) {
            StartCoroutine (LoadData());
            print("DATA SAVED");
        }
	}

    /// <summary>
    /// Waits for the download and then parses it; if the request reports an error, nothing is
    /// added.
    /// </summary>
    IEnumerator LoadData() {
        string url = "http://192.168.2.12:8080/wikparser/index.php"; 
        WWW wordData = new WWW(url);
        yield return wordData;
        if (wordData.error == null) {
            JsonData itemData = JsonMapper.ToObject(wordData.text);
            foreach(KeyValuePair<string, JsonData> pair in itemData) {
                foreach(KeyValuePair<string, JsonData> pos in pair.Value) {
                    CLASS_DICT_ETYNOMOLY etynomoly = new CLASS_DICT_ETYNOMOLY();
                    CLASS_DICT_POS pos_c = new CLASS_DICT_POS();
                    string key = pos.Key;
                    // keys[0] is the etymology number and keys[1] the part-of-speech name, so
                    // "2|Noun" gives index 2 and part "Noun"; int.Parse throws if the first
                    // segment is not a number.
                    string[] keys = pos.Key.Split('|');
                    bool newEty = true;
                    // Checks the existing etymologies so that a further part of speech with an
                    // already stored index joins that entry instead of creating a second one.
                    foreach(var ety in dict.etynomoly) {
                        if(ety.etynomolyIndex==int.Parse(keys[0])) {
                            newEty = false;
                            etynomoly.etynomolyIndex = int.Parse(keys[0]);
                        }
                    }
                    pos_c.pos_name = keys[1];
                    
                    foreach(KeyValuePair<string, JsonData> info in pos.Value) {
                        if(info.Key == "Definations") {
                            for(int d = 0;d<info.Value.Count;d++) {
                                // Definitions that are empty or only whitespace are skipped, and
                                // the kept ones are stored trimmed.
                                if(info.Value[d].ToString().Trim()!=string.Empty) {
                                    pos_c.definations.Add(info.Value[d].ToString().Trim());
                                }   
                            }
                        } else if(info.Key == "Synonyms") {
                            // Synonyms arrive as a JSON object; each key goes to synonyms_sense
                            // and its value to synonyms, so the two lists stay parallel by
                            // position.
                            foreach(KeyValuePair<string, JsonData> syn in info.Value) {
                                pos_c.synonyms.Add(syn.Value.ToString());   
                                pos_c.synonyms_sense.Add(syn.Key);
                            }
                        } else if(info.Key == "Antonyms") {
                            foreach(JsonData ant in info.Value) {
                                pos_c.antonyms.Add(ant.ToString());
                            }   
                        } else if(info.Key == "Derived terms") {
                            foreach(JsonData der in info.Value) {
                                pos_c.derived_terms.Add(der.ToString());
                            }   
                        }
                    }
                    // New and existing etymologies are both reached by list position index minus
                    // one, so this relies on indices numbered from 1 in list order; index 3 must
                    // sit at position 2.
                    if(newEty) {
                        etynomoly.etynomolyIndex = int.Parse(keys[0]);
                        dict.etynomoly.Add(etynomoly);
                        dict.etynomoly[int.Parse(keys[0])-1].pos.Add(pos_c);
                    }
                    else {
                        dict.etynomoly[int.Parse(keys[0])-1].pos.Add(pos_c);
                    }
                }
            }
        }
    }
}
