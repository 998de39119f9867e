/*
 * Asset holding dictionary entries grouped by etymology index. Within each part-of-speech entry,
 * synonyms and synonyms_sense are parallel lists that CREATE_DICT_DB fills in pairs, so an item
 * and its sense share the same position.
 */
using System.Collections.Generic;
using UnityEngine;

public class MY_DICT : ScriptableObject {
    public List<CLASS_DICT_ETYNOMOLY> etynomoly = new List<CLASS_DICT_ETYNOMOLY>();
}
[System.Serializable]
public class CLASS_DICT_ETYNOMOLY {
    public int etynomolyIndex;
    public List<CLASS_DICT_POS> pos = new List<CLASS_DICT_POS>();
}
[System.Serializable]
public class CLASS_DICT_POS { 
    public string pos_name; 
    public List<string> definations = new List<string>(); 
    public List<string> synonyms_sense = new List<string>(); 
    public List<string> synonyms = new List<string>(); 
    public List<string> antonyms = new List<string>(); 
    public List<string> derived_terms = new List<string>(); 
}
