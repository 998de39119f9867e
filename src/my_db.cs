/*
 * Serializable level data kept in a ScriptableObject; each level has a seq, a characters string
 * and the words that CREATE_PACK_DB accepted for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MY_DB : ScriptableObject {
    public List<CLASS_LEVELS> levels;
}
[System.Serializable]
public class CLASS_LEVELS {
    public int seq;    
    public string characters;
    public CLASS_LEVEL_DETAILS level_details = new CLASS_LEVEL_DETAILS();
}
[System.Serializable]
public class CLASS_LEVEL_DETAILS {
    public List<string> words = new List<string>(); 
    public List<string> unused_words = new List<string>(); 
}
