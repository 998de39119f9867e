/*
 * Asset holding the flat spelling word list that CREATE_PACK_DB fills.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MY_WORDS", menuName = "", order = 1)]
public class MY_WORDS : ScriptableObject {
    public List<string> words;
}
