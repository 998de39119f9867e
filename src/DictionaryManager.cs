/*
 * Builds a scrollable dictionary entry for one word from a MY_DICT asset and shows it on a pop-up
 * panel. OpenDictionary loads the asset from Resources and walks its etymologies, parts of speech,
 * definitions, synonyms and antonyms. At each level it instantiates one prefab and nests it under
 * the object created just before it. The panel is hidden by scaling it to zero and is shown or
 * hidden with DOTween scale animations. CloseDictionary must run between two opens, because only
 * its completion callback clears the generated entries.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class DictionaryManager : MonoBehaviour {


    /// <summary>
    /// Text object whose label is set to the looked-up word; parentDictionary is the content
    /// container that receives every top-level etymology block. The other GameObject fields are
    /// prefabs cloned once per entry.
    /// </summary>
    public GameObject mainDictWord;
    public GameObject parentDictionary;
    public GameObject ETYNOMOLOGY;
    public GameObject EtynomologyHeader;
    public GameObject POS;
    public GameObject ParentDEFINATIONS;
    public GameObject DEFINATIONS;
    public GameObject DefinationsHeader;
    public GameObject Defination;
    public GameObject ParentSYNONYMS;
    public GameObject SynonymsHeader;
    public GameObject ParentSENSEOF;
    public GameObject SenseOf;
    public GameObject SYNONYMS;
    public GameObject Synonym;

    /// <summary>
    /// Canvas scale, captured on each open and copied onto every created object before it is
    /// parented.
    /// </summary>
    Vector3 _CANVAS_SCALE;

    void Start() {
        // The panel starts hidden at zero scale; OpenDictionary tweens it up to full size.
        GameObject.Find("ParentDictionaryPanel").transform.localScale = Vector3.zero;
    }
    void Update() {

    }

    public void OpenDictionary(string dictWord) {
        print(dictWord);
        // Instantiate gives objects no parent, so their local scale is also their world scale.
        // Setting it to the canvas scale and then calling SetParent, which keeps the world
        // transform by default, sizes them like the canvas's own content.
        _CANVAS_SCALE = GameObject.Find("Canvas").gameObject.transform.localScale;
        mainDictWord.GetComponent<Text>().text = dictWord;
        // The asset path is Dictionary/ followed by the word exactly as passed, so each word needs
        // its own asset named after it.
        MY_DICT myDict = Resources.Load<MY_DICT>("Dictionary/" + dictWord);
        // Each etymology gets its own block: a numbered header followed by one block per part of
        // speech.
        foreach (CLASS_DICT_ETYNOMOLY etynomologyItems in myDict.etynomoly) {
            GameObject eachETYNOMOLOGY = Instantiate(ETYNOMOLOGY);
            eachETYNOMOLOGY.transform.localScale = _CANVAS_SCALE;
            eachETYNOMOLOGY.transform.SetParent(parentDictionary.transform);

            GameObject eachEtynomologyHeader = Instantiate(EtynomologyHeader);
            eachEtynomologyHeader.transform.GetChild(0).GetComponent<Text>().text =
                "Etynomology " + etynomologyItems.etynomolyIndex;
            eachEtynomologyHeader.transform.localScale = _CANVAS_SCALE;
            eachEtynomologyHeader.transform.SetParent(eachETYNOMOLOGY.transform);

            // Part-of-speech blocks sit directly under the etymology block, after its header;
            // definition, synonym and antonym sections are nested inside each one in that order.
            foreach (CLASS_DICT_POS posItems in etynomologyItems.pos) {
                GameObject eachPOS = Instantiate(POS);
                eachPOS.transform.GetChild(0).GetComponent<Text>().text = posItems.pos_name;
                eachPOS.transform.localScale = _CANVAS_SCALE;
                eachPOS.transform.SetParent(eachETYNOMOLOGY.transform);


                // The definitions section, with its header and list container, is created only
                // when the list has entries; each string becomes one Defination clone.
                if (posItems.definations.Count > 0) {
                    GameObject eachParentDEFINATIONS = Instantiate(ParentDEFINATIONS);
                    eachParentDEFINATIONS.transform.localScale = _CANVAS_SCALE;
                    eachParentDEFINATIONS.transform.SetParent(eachPOS.transform);

                    GameObject eachDefinationHeader = Instantiate(DefinationsHeader);
                    eachDefinationHeader.transform.GetChild(0).GetComponent<Text>().text = "Defination(s)";
                    eachDefinationHeader.transform.localScale = _CANVAS_SCALE;
                    eachDefinationHeader.transform.SetParent(eachParentDEFINATIONS.transform);


                    GameObject eachDEFINATIONS = Instantiate(DEFINATIONS);
                    eachDEFINATIONS.transform.localScale = _CANVAS_SCALE;
                    eachDEFINATIONS.transform.SetParent(eachParentDEFINATIONS.transform);

                    foreach (string defItem in posItems.definations) {
                        GameObject eachDefination = Instantiate(Defination);
                        eachDefination.transform.GetChild(0).GetComponent<Text>().text = defItem;
                        eachDefination.transform.localScale = _CANVAS_SCALE;
                        eachDefination.transform.SetParent(eachDEFINATIONS.transform);
                    }
                }

                // The synonyms section appears only when the list is non-empty and its first entry
                // is not an empty string. Later entries are not checked here; blank pipe-separated
                // items are skipped further down.
                if (posItems.synonyms.Count > 0 && posItems.synonyms[0] != string.Empty) {
                    GameObject eachParentSYNONYMS = Instantiate(ParentSYNONYMS);
                    eachParentSYNONYMS.transform.localScale = _CANVAS_SCALE;
                    eachParentSYNONYMS.transform.SetParent(eachPOS.transform);

                    GameObject eachSynonymsHeader = Instantiate(SynonymsHeader);
                    eachSynonymsHeader.transform.GetChild(0).GetComponent<Text>().text = "Synonym(s)";
                    eachSynonymsHeader.transform.localScale = _CANVAS_SCALE;
                    eachSynonymsHeader.transform.SetParent(eachParentSYNONYMS.transform);

                    // Each synonyms entry is one sense group, and synonyms_sense is read at the
                    // same index i to label it.
                    for (int i = 0; i < posItems.synonyms.Count; i++) {

                        GameObject eachParentSENSEOF = Instantiate(ParentSENSEOF);
                        eachParentSENSEOF.transform.localScale = _CANVAS_SCALE;
                        eachParentSENSEOF.transform.SetParent(eachParentSYNONYMS.transform);

                        // The Sense Of label is added only when the sense text has non-whitespace
                        // content; the group's synonym list is created either way.
                        if (posItems.synonyms_sense[i].Trim() != string.Empty) {
                            GameObject eachSenseOf = Instantiate(SenseOf);
                            eachSenseOf.transform.GetChild(0).GetComponent<Text>().text =
                                "Sense Of: " + posItems.synonyms_sense[i];
                            eachSenseOf.transform.localScale = _CANVAS_SCALE;
                            eachSenseOf.transform.SetParent(eachParentSENSEOF.transform);
                        }

                        GameObject eachSYNONYMS = Instantiate(SYNONYMS);
                        eachSYNONYMS.transform.localScale = _CANVAS_SCALE;
                        eachSYNONYMS.transform.SetParent(eachParentSENSEOF.transform);

                        // Each entry holds several synonyms joined by '|'. For example, 'big|
                        // large|' splits into 'big', ' large' and '', and the blank piece is
                        // skipped below.
                        string[] synos = posItems.synonyms[i].Split('|');

                        foreach (string synoItems in synos) {

                            if (synoItems.Trim() != string.Empty) {
                                GameObject eachSynonym = Instantiate(Synonym);
                                eachSynonym.transform.GetChild(0).GetComponent<Text>().text =
                                    synoItems.Trim().First().ToString().ToUpper() + synoItems.Trim().Substring(1);
                                eachSynonym.transform.localScale = _CANVAS_SCALE;
                                eachSynonym.transform.SetParent(eachSYNONYMS.transform);
                            }
                        }
                    }
                }
                // Antonyms reuse the synonym prefabs under an Antonym(s) header, but all of them
                // go into one unlabeled group with no sense text.
                if (posItems.antonyms.Count > 0) {
                    GameObject eachParentSYNONYMS = Instantiate(ParentSYNONYMS);
                    eachParentSYNONYMS.transform.localScale = _CANVAS_SCALE;
                    eachParentSYNONYMS.transform.SetParent(eachPOS.transform);

                    GameObject eachSynonymsHeader = Instantiate(SynonymsHeader);
                    eachSynonymsHeader.transform.GetChild(0).GetComponent<Text>().text = "Antonym(s)";
                    eachSynonymsHeader.transform.localScale = _CANVAS_SCALE;
                    eachSynonymsHeader.transform.SetParent(eachParentSYNONYMS.transform);


                    GameObject eachParentSENSEOF = Instantiate(ParentSENSEOF);
                    eachParentSENSEOF.transform.localScale = _CANVAS_SCALE;
                    eachParentSENSEOF.transform.SetParent(eachParentSYNONYMS.transform);

                    GameObject eachSYNONYMS = Instantiate(SYNONYMS);
                    eachSYNONYMS.transform.localScale = _CANVAS_SCALE;
                    eachSYNONYMS.transform.SetParent(eachParentSENSEOF.transform);
                    foreach (string antyItems in posItems.antonyms) {
                        if (antyItems.Trim() != string.Empty) {
                            GameObject eachSynonym = Instantiate(Synonym);
                            eachSynonym.transform.GetChild(0).GetComponent<Text>().text =
                                antyItems.Trim().First().ToString().ToUpper() + antyItems.Trim().Substring(1);
                            eachSynonym.transform.localScale = _CANVAS_SCALE;
                            eachSynonym.transform.SetParent(eachSYNONYMS.transform);
                        }
                    }
                }
            }
        }


        // Zero offsets stretch the panel to fill its parent's rect before it grows from zero to
        // full scale over half a second.
        GameObject.Find("ParentDictionaryPanel").GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        GameObject.Find("ParentDictionaryPanel").GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        GameObject.Find("ParentDictionaryPanel").transform.DOScale(Vector3.one, 0.5f);
        // Resets the content container's position to the origin each time an entry opens.
        parentDictionary.GetComponent<RectTransform>().position = new Vector2(0, 0);
    }
    void OpenNextLevelMenu() {

    }
    void ShakeMe() {
    }
    public void CloseDictionary() {
        // Shrinks the panel over 0.25 seconds; the generated entries are destroyed only once this
        // tween completes.
        GameObject.Find("ParentDictionaryPanel").transform.DOScale(Vector3.zero, 0.25f).OnComplete(RemoveChilds);
    }

    /// <summary>
    /// Destroys every direct child of the content container, and with them all nested entry
    /// objects; Unity carries out the destruction at the end of the frame.
    /// </summary>
    void RemoveChilds() {
        foreach (Transform child in parentDictionary.transform) {
            Destroy(child.gameObject);
        }
    }
}
