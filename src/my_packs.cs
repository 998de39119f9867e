/*
 * Asset listing packs with their sections; CREATE_PACK_DB numbers pack seq per pack and section
 * seq continuously across all packs.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MY_PACKS", menuName = "", order = 1)]
public class MY_PACKS : ScriptableObject {
    public List<CLASS_PACKS> packs;
}

[System.Serializable]
public class CLASS_PACKS {
    public int seq;
    public string name;
    public List<CLASS_SECTIONS> sections = new List<CLASS_SECTIONS>();
}

[System.Serializable]
public class CLASS_SECTIONS {
    public int seq;
    public string name;
}
