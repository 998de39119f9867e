using System;
using System.Collections.Generic;

[Serializable]
public class GameData
{
    /// <summary>
    /// Levels count from 1, so a new save starts with both the current and the last level on the
    /// first.
    /// </summary>
    public int CURRENT_LEVEL = 1;
    public int LAST_LEVEL = 1;
    public bool FIRST_LOAD = false;
    public bool BOUGHT_ADS = false;
    public bool LEVEL_COMPLETED = false;
    public bool NO_MORE_LEVELS = false;
    public int REMAINING_HINTS = -1;
    public int UNUSED_BONUS_POINTS = 0;

    public string LANG = "en";
    public string LAST_KNOWN_FB_ID = string.Empty;

    /// <summary>
    /// This is set in UTC when the object is built, so a fresh save holds its own creation time.
    /// </summary>
    public DateTime LAST_LOGIN_DATE_TIME = DateTime.UtcNow;

    /// <summary>
    /// Every collection starts empty rather than null, so a new save can be read and filled without
    /// null checks.
    /// </summary>
    public Dictionary<string, CurrentLevelDetails> CURRENT_LEVEL_STATE = new Dictionary<string, CurrentLevelDetails>();
    // States of saved Levels
    public Dictionary<string, SavedLevelDetails> SAVED_LEVEL_STATE = new Dictionary<string, SavedLevelDetails>();

    // Dictionary for unused found words per level
    public Dictionary<string, List<string>> UNUSED_DICT_WORDS = new Dictionary<string, List<string>>();
}

[Serializable]
public class CurrentLevelDetails
{
    // Current State of Tiles per level
    public Dictionary<string, string> CURRENT_STATE_TILES = new Dictionary<string, string>();
    // Current State of Hints per level
    public Dictionary<string, string> CURRENT_STATE_HINTS = new Dictionary<string, string>();
    // Current State of Founds Words per level
    public List<string> CURRENT_STATE_FOUNDED_WORDS = new List<string>();
    // Current State of Founds Unused Words per level
    public List<string> CURRENT_STATE_FOUNDED_UNUSED_WORDS = new List<string>();
}

[Serializable]
public class SavedLevelDetails
{
    public bool IS_COMPLETED = false;
}
