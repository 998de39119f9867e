/*
 * Runs the board of a letter-tile word game. LoadStart builds a column-offset grid of tiles named
 * "col,row" with random letters taken from the level's characters, then restores any saved
 * letters. CastRay adds tiles to a selection kept in affectedCols, affectedColCells and
 * wordToFind. On mouse release, Update calls ProcessNow, which checks the word, removes the tiles,
 * slides the tiles above down and drops new ones in from the top; Update then saves every tile's
 * letter. The hammer, wild-card and replace actions use the same CastRay and ProcessNow path with
 * forced removal, and shuffle swaps tile names and positions. Once all level words are found,
 * isGameOver and goToNext drive a coin bonus phase and the move to the next level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Globalization;
using UnityEngine.Purchasing;

/// <summary>
/// Awake stores a single live instance in _instance, and LoadStart resets most of the state below
/// for each level.
/// </summary>
public class GridManager : MonoBehaviour
{

    static GridManager _instance;

    /// <summary>
    /// LoadStart overwrites both grid sizes from the level's letter count, so the inspector values
    /// only matter until a level loads.
    /// </summary>
    public int col;
    public int row;
    /// <summary>
    /// LoadStart sets the localScale of these referenced objects directly, so every later
    /// Instantiate of gem, including the refill tiles in ProcessNow, inherits gemSize.
    /// </summary>
    public GameObject gem;
    public GameObject blankGem;

    /// <summary>
    /// Holds the world position of each tile slot, keyed by its "col,row" name. ProcessNow moves
    /// falling and new tiles to these y values, so the table describes slots rather than particular
    /// tile objects.
    /// </summary>
    public Dictionary<string, Vector3> allPositions;

    /// <summary>
    /// Counts the distinct tiles in the current selection; ProcessNow needs at least 2 for a normal
    /// word.
    /// </summary>
    int totalSelectedGems = 0;
    /// <summary>
    /// Holds the level's letters. Each tile letter is picked from these with duplicates kept, so a
    /// letter that appears twice is twice as likely.
    /// </summary>
    string levelWord = string.Empty;

    public string USER_ID = string.Empty;
    /// <summary>
    /// Key into CURRENT_LEVEL_STATE and SAVED_LEVEL_STATE: the current level number as text.
    /// </summary>
    string level_name_key = string.Empty;
    public float gemSize = 0.55f;
    /// <summary>
    /// Skin number used in resource paths; ChangeCandy cycles it through 1 to TotalCandies.
    /// </summary>
    int CandyIndex = 3;
    int TotalCandies = 7;

    GameObject gemsParent;
    GameObject blankGemsParent;
    List<char> levelWordArray;
    /// <summary>
    /// Holds the words that count for the level; finding all of them ends it.
    /// </summary>
    List<string> availableWords;
    List<string> availableUnUsedWords;
    public GameObject UI_Typing_Button;
    private Button UI_Suffle_Button;
    MY_DB lvl;
    public bool isGameOver = false;
    /// <summary>
    /// State flag read by Update. Empty means normal play, "A" means the end-of-level coroutine has
    /// started, "B" means ProcessLastStep is done and the level should be saved as completed, and
    /// "C" means that has happened. Any non-empty value stops input handling.
    /// </summary>
    string goToNext = string.Empty;
    Transform parentCoins;
    public Transform movingCoins;
    public Transform bonusMiddleText;

    /// <summary>
    /// Letters of the current selection in order, with "*" for a wild tile. Contains may replace it
    /// with the matched word.
    /// </summary>
    string wordToFind = string.Empty;

    /// <summary>
    /// Outcome chosen by ProcessNow when a level ends: "L" for a next level, "AC" for a replayed
    /// level and "NML" when no further level exists. It is passed to WordsPanelManager.NextLevel.
    /// </summary>
    string nextWhat = string.Empty;

    public GameObject moreButtonsPanel;
    public bool isSingleHammerActive = false;
    public bool isMultipleHammerActive = false;
    /// <summary>
    /// 0 means off, 1 means armed and waiting for a tile, and 2 means a tile has been made wild;
    /// see WildCard.
    /// </summary>
    public int wildCardStatus = 0;
    bool wildTileUsed = false;

    /// <summary>
    /// Tile names in selection order, used to detect dragging back onto the previous tile.
    /// </summary>
    List<string> currentWords = new List<string>();

    /// <summary>
    /// Returns the instance registered by Awake. If none exists it makes a new object; AddComponent
    /// runs Awake at once on an active object, which sets _instance before it is returned.
    /// </summary>
    public static GridManager Instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject("GridManager").AddComponent<GridManager>();
            }
            return _instance;
        }
    }

    Sprite[] _sprite;
    Sprite[] _sprite_128;

    public Transform helpPanel;
    /// <summary>
    /// Selected tiles grouped by column. affectedCols lists columns in first-touch order, and
    /// affectedColCells maps each column to its selected row indices. ProcessNow sorts each list to
    /// find the lowest removed row.
    /// </summary>
    List<int> affectedCols;
    Dictionary<int, List<int>> affectedColCells;

    /// <summary>
    /// Coin multiplier; every coin that lands adds this value to REMAINING_HINTS in ResetCoin.
    /// </summary>
    int bonusCounter;
    bool IS_GAME_STARTED;
    string zName;
    Vector3 lPos;
    public ParticleSystem tileExplodeParticle;
    /// <summary>
    /// Set once a normal word has sent a coin; it lets ResetCoin raise a zero bonusCounter to 1.
    /// </summary>
    bool normalBonusDone;
    /// <summary>
    /// Position of the last accepted tile; CastRay measures adjacency from it.
    /// </summary>
    Vector3 lastPosition;
    int t;

    /// <summary>
    /// Registers this component as the shared instance. Gameplay in Update stays off until
    /// LoadStart sets IS_GAME_STARTED.
    /// </summary>
    void Awake()
    {
        _instance = this;
        IS_GAME_STARTED = false;
    }


    /// <summary>
    /// Opens the extra buttons panel and removes the collider from the Finger object. Update
    /// re-adds the collider on a press only if the panel is closed.
    /// </summary>
    public void ShowMoreButtons()
    {
        moreButtonsPanel.SetActive(true);
        DestroyImmediate(GameObject.Find("Finger").GetComponent<CircleCollider2D>());
    }

    /// <summary>
    /// Restores the Finger collider only when it is missing, so a second one is never added, then
    /// closes the panel.
    /// </summary>
    public void HideMoreButtons()
    {
        if (GameObject.Find("Finger").GetComponent<CircleCollider2D>() == null)
        {
            GameObject.Find("Finger").AddComponent<CircleCollider2D>();
        }
        moreButtonsPanel.SetActive(false);
    }

    /// <summary>
    /// Cycles the skin and reloads sprites for all tiles and backings. CandyIndex starts at 3, so
    /// the first call loads skin 4; after 7 it wraps to 1. Paths are "Candies/C00" plus the number
    /// plus "_Up", "_Middle" or "_Blank".
    /// </summary>
    public void ChangeCandy()
    {
        if (++CandyIndex > TotalCandies)
        {
            CandyIndex = 1;
        }
        foreach (Transform item in gemsParent.transform)
        {
            item.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Candies/C00" + CandyIndex + "_Up");
            item.GetChild(1).GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Candies/C00" + CandyIndex + "_Middle");
        }
        foreach (Transform item in GameObject.Find("BlankGemsParent").transform)
        {
            item.GetChild(0).GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Candies/C00" + CandyIndex + "_Blank");
        }
    }

    /// <summary>
    /// Toggles single-hammer mode. Any other active tool is switched off first by calling its own
    /// toggle, so at most one tool mode is on afterwards. While the mode is on, Update ignores
    /// mouse input and the button pulses in an endless punch loop.
    /// </summary>
    public void SingleHammer()
    {
        if (isGameOver)
        {
            return;
        }

        if (isMultipleHammerActive)
        {
            MultipleHammer();
        }

        if (wildCardStatus > 0)
        {
            WildCard();
        }


        isSingleHammerActive = !isSingleHammerActive;

        if (isSingleHammerActive)
        {
            GameObject.Find("btnSingleHammer").transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 1.25f, 1, 0.05f).SetLoops(-1);
        }
        else
        {
            // DOKill stops the looping punch, which can leave the button mid-pulse, so its scale
            // is reset to one.
            GameObject.Find("btnSingleHammer").transform.DOKill();
            GameObject.Find("btnSingleHammer").transform.localScale = Vector3.one;
        }

        // Shows or hides the hammer overlay on every playable tile and skips the spare tiles.
        // Clearing lastClickedObect means a tile must be clicked after the mode is turned on.
        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag != "TopGem")
            {
                item.Find("ActiveSingleHammer").gameObject.SetActive(isSingleHammerActive);
                if (isSingleHammerActive)
                {
                    Animator ani = item.Find("ActiveSingleHammer").gameObject.GetComponent<Animator>();
                    ani.Play("SingleHammerFade", 0, 0);
                    lastClickedObect = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Breaks the tile named by lastClickedObect. CastRay with isValid true adds it to the
    /// selection without adjacency or word checks, and ProcessNow(true) removes it and refills its
    /// column. The selection state and typed letters are then cleared for the next input.
    /// </summary>
    public void BreakSingleHammerTile()
    {
        CastRay(gemsParent.transform.Find(lastClickedObect).gameObject, true);
        ProcessNow(true);

        affectedCols = new List<int>();
        affectedColCells = new Dictionary<int, List<int>>();
        totalSelectedGems = 0;
        wordToFind = string.Empty;
        foreach (Transform item in GameObject.Find("Typing").transform)
        {
            Destroy(item.gameObject);
        }
    }

    public void MultipleHammer()
    {
        if (isGameOver)
        {
            return;
        }
        if (isSingleHammerActive)
        {
            SingleHammer();
        }

        if (wildCardStatus > 0)
        {
            WildCard();
        }

        isMultipleHammerActive = !isMultipleHammerActive;

        if (isMultipleHammerActive)
        {
            GameObject.Find("btnMultipleHammer").transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 1.25f, 1, 0.05f).SetLoops(-1);
        }
        else
        {
            GameObject.Find("btnMultipleHammer").transform.DOKill();
            GameObject.Find("btnMultipleHammer").transform.localScale = Vector3.one;
        }

        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag != "TopGem")
            {
                item.Find("ActiveMultipleHammer").gameObject.SetActive(isMultipleHammerActive);
                if (isMultipleHammerActive)
                {
                    Animator ani = item.Find("ActiveMultipleHammer").gameObject.GetComponent<Animator>();
                    ani.Play("SingleHammerFade", 0, 0);
                    lastClickedObect = string.Empty;
                }
            }
        }
    }


    /// <summary>
    /// Breaks every playable tile whose letter sprite matches the clicked tile's. Each match is
    /// added with a forced CastRay, and all of them go through one ProcessNow(true), so a column
    /// with several hits collapses once. Example: clicking an "E" removes every "E" tile on the
    /// board.
    /// </summary>
    public void BreakMultipleHammerTile()
    {
        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag != "TopGem")
            {
                if (GameObject.Find(lastClickedObect).transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name == item.GetChild(0).GetComponent<SpriteRenderer>().sprite.name)
                {
                    CastRay(item.gameObject, true);
                }
            }
        }
        ProcessNow(true);

        affectedCols = new List<int>();
        affectedColCells = new Dictionary<int, List<int>>();
        totalSelectedGems = 0;
        wordToFind = string.Empty;
        foreach (Transform item in GameObject.Find("Typing").transform)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Steps the wild-card state. From 0 it needs at least 10 REMAINING_HINTS, otherwise the store
    /// opens; it then arms (1) and pulses the button, and the 10 are charged later in IsValidWord
    /// when a wild word is accepted. From 1 it goes to 2 if a tile was made wild, or back to 0
    /// otherwise; from 2 it returns to 0 and stops the pulse.
    /// </summary>
    public void WildCard()
    {
        if (isGameOver)
        {
            return;
        }
        if (wildCardStatus == 0 && GameControlScript.instance.REMAINING_HINTS < 10)
        {
            GameControlScript.instance.OpenStoreDialog();
            return;
        }

        if (isSingleHammerActive)
        {
            SingleHammer();
        }

        if (isMultipleHammerActive)
        {
            MultipleHammer();
        }

        if (wildCardStatus == 0)
        {
            GameObject.Find("btnWildCard").transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 1.25f, 1, 0.05f).SetLoops(-1);
            wildCardStatus = 1;
            wildTileUsed = false;
        }
        else if (wildCardStatus == 1)
        {
            wildCardStatus = 2;
            if (!wildTileUsed)
            {
                GameObject.Find("btnWildCard").transform.DOKill();
                GameObject.Find("btnWildCard").transform.localScale = Vector3.one;
                wildCardStatus = 0;
            }
        }
        else if (wildCardStatus == 2)
        {
            GameObject.Find("btnWildCard").transform.DOKill();
            GameObject.Find("btnWildCard").transform.localScale = Vector3.one;
            wildCardStatus = 0;
        }
        // Overlays show only while armed. Every playable tile's letter child is retagged "White"
        // and shown again, which undoes any "Black" wild marking each time this runs, including
        // the reset that IsValidWord triggers after a wild word.
        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag != "TopGem")
            {
                if (wildCardStatus == 1)
                {
                    item.Find("ActiveWildCard").gameObject.SetActive(true);
                }
                else
                {
                    item.Find("ActiveWildCard").gameObject.SetActive(false);
                }
                item.GetChild(0).tag = "White";
                item.GetChild(0).gameObject.SetActive(true);
                if (wildCardStatus == 1)
                {
                    Animator ani = item.Find("ActiveWildCard").gameObject.GetComponent<Animator>();
                    ani.Play("SingleHammerFade", 0, 0);
                    lastClickedObect = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Makes the clicked tile wild: its letter child is tagged "Black" and hidden, which CastRay
    /// reads as "*". Only that tile keeps its overlay, and the status becomes 2, so the next
    /// WildCard call turns the mode off.
    /// </summary>
    public void WildCardTile()
    {
        wildTileUsed = true;
        gemsParent.transform.Find(lastClickedObect).gameObject.transform.GetChild(0).tag = "Black";
        gemsParent.transform.Find(lastClickedObect).gameObject.transform.GetChild(0).gameObject.SetActive(false);
        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag != "TopGem")
            {
                if (item.name != lastClickedObect)
                {
                    item.Find("ActiveWildCard").gameObject.SetActive(false);
                }
            }
        }
        wildCardStatus = 2;

        affectedCols = new List<int>();
        affectedColCells = new Dictionary<int, List<int>>();
        totalSelectedGems = 0;
        wordToFind = string.Empty;
        foreach (Transform item in GameObject.Find("Typing").transform)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Level entry point. Old tiles are destroyed first. Destroy completes only at the end of the
    /// frame, so LoadStart builds the new grid a quarter second later, when name lookups in
    /// gemsParent no longer find the old tiles.
    /// </summary>
    public void StartManually()
    {
        if (GameControlScript.instance.CURRENT_LEVEL == 1)
        {
            GameControlScript.instance.OpenHelpDialog();
        }
        gemsParent = GameObject.Find("GemsParent");
        blankGemsParent = GameObject.Find("BlankGemsParent");
        foreach (Transform item in gemsParent.transform)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in blankGemsParent.transform)
        {
            Destroy(item.gameObject);
        }
        GameObject.Find("txtFeatureComplete").transform.localScale = Vector3.zero;
        GameObject.Find("FortuneWheelWindow").GetComponent<FortuneWheelManager>().enabled = false;

        Invoke("LoadStart", 0.25f);
    }


    /// <summary>
    /// Builds the level in this order: it loads the level database and letter sprites, picks grid
    /// size and tile scale from the letter count and screen size, lays out the tiles and restores
    /// saved letters. It then centres the board and prepares the coin pool, and only after that
    /// sets IS_GAME_STARTED so Update takes input.
    /// </summary>
    void LoadStart()
    {
        isGameOver = false;
        levelWordArray = new List<char>();
        availableWords = new List<string>();
        availableUnUsedWords = new List<string>();
        UI_Suffle_Button = GameObject.Find("btnSuffle").GetComponent<Button>();
        lvl = Resources.Load("MY_DB") as MY_DB;
        _sprite = Resources.LoadAll<Sprite>("Alphabet");
        _sprite_128 = Resources.LoadAll<Sprite>("Alphabet_128_white");

        GameControlScript.instance.Load();
        level_name_key = GameControlScript.instance.CURRENT_LEVEL.ToString();

        gemsParent.transform.position = Vector3.zero;
        blankGemsParent.transform.position = Vector3.zero;

        bonusMiddleText.transform.localScale = Vector3.zero;

        HideMoreButtons();

        float y_join = 5.25f * 100;
        // Finds the entry whose seq equals CURRENT_LEVEL; if several match, the last one wins. A
        // 1125 by 2436 screen uses the first size table and any other screen the second. Letter
        // counts below 3 or above 7 fall to the last branch of each table.
        foreach (CLASS_LEVELS cls in lvl.levels)
        {
            if (cls.seq == GameControlScript.instance.CURRENT_LEVEL)
            {
                levelWord = cls.characters;
                availableWords = cls.level_details.words;
                availableUnUsedWords = cls.level_details.unused_words;
                if (Screen.width == 1125 && Screen.height == 2436)
                {
                    if (levelWord.Length == 3)
                    {
                        row = 4;
                        col = 5;
                        gemSize = 0.8f;
                        y_join = 7 * 100;
                    }
                    else if (levelWord.Length == 4)
                    {
                        row = 5;
                        col = 5;
                        gemSize = 0.75f;
                        y_join = 6.5f * 100;
                    }
                    else if (levelWord.Length == 5)
                    {
                        row = 5;
                        col = 7;
                        gemSize = 0.6f;
                        y_join = 8f * 100;
                    }
                    else if (levelWord.Length == 6)
                    {
                        row = 6;
                        col = 7;
                        gemSize = 0.6f;
                        y_join = 8f * 100;
                    }
                    else if (levelWord.Length == 7)
                    {
                        row = 6;
                        col = 7;
                        gemSize = 0.6f;
                        y_join = 8f * 100;
                    }
                    else
                    {
                        row = 6;
                        col = 7;
                        gemSize = 0.75f;
                        y_join = 8f * 100;
                    }
                    y_join = 8 * 100;
                }
                else
                {
                    if (levelWord.Length == 3)
                    {
                        row = 4;
                        col = 5;
                        gemSize = 0.9f;
                        y_join = 6.5f * 100;
                    }
                    else if (levelWord.Length == 4)
                    {
                        row = 5;
                        col = 5;
                        gemSize = 0.8f;
                        y_join = 6.5f * 100;
                    }
                    else if (levelWord.Length == 5)
                    {
                        row = 5;
                        col = 7;
                        gemSize = 0.75f;
                        y_join = 8f * 100;
                    }
                    else if (levelWord.Length == 6)
                    {
                        row = 6;
                        col = 7;
                        gemSize = 0.75f;
                        y_join = 8f * 100;
                    }
                    else if (levelWord.Length == 7)
                    {
                        row = 6;
                        col = 7;
                        gemSize = 0.75f;
                        y_join = 8f * 100;
                    }
                    else
                    {
                        row = 6;
                        col = 7;
                        gemSize = 0.75f;
                        y_join = 8f * 100;
                    }
                    y_join = 8 * 100;
                }

            }
        }
        gem.transform.localScale = new Vector3(gemSize, gemSize, 1f);
        blankGem.transform.localScale = new Vector3(gemSize, gemSize, 1f);

        for (int i = 0; i < levelWord.ToCharArray().Length; i++)
        {
            levelWordArray.Add(levelWord.ToCharArray()[i]);
        }
        allPositions = new Dictionary<string, Vector3>();

        // px starts left of zero, and each column adds four fifths of a tile width, so the columns
        // overlap. Example: with a tile width of 1, column 0 sits at 0.25 and column 1 at 1.05.
        float px = -0.55f;
        float py = 0f;

        for (int i = 0; i < col; i++)
        {
            px = px + gem.GetComponent<Renderer>().bounds.size.x - gem.GetComponent<Renderer>().bounds.size.x / 5;
            // The base y of the lowest row depends on the letter count. Even columns are then
            // lowered by half a tile, which gives the offset layout that the neighbour tables in
            // Check_Naighbours follow.
            if (levelWord.Length == 3)
            {
                py = -7.9f;
            }
            else if (levelWord.Length == 4)
            {
                py = -8.5f;
            }
            else if (levelWord.Length == 5)
            {
                py = -8.5f;
            }
            else
            {
                py = -9.35f;
            }
            if ((i % 2) == 0)
            {
                py -= gem.GetComponent<Renderer>().bounds.size.y / 2;
            }
            for (int j = 0; j < row; j++)
            {
                Vector3 v = new Vector3(px, py, 0f);
                GameObject g = Instantiate(gem, v, Quaternion.identity);
                g.transform.parent = gemsParent.transform;
                // The letter index is the char minus 'A', so the level letters must be uppercase A
                // to Z; for example, 'C' gives sprite 2.
                int rnd = UnityEngine.Random.Range(0, levelWordArray.Count);
                int charIndex = levelWordArray[rnd] - 65;
                Sprite _sprite_temp = _sprite[charIndex];
                g.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = _sprite_temp;
                // Every other method finds a tile by its "col,row" name, so renaming a tile moves
                // it to another slot as far as the logic is concerned.
                g.name = i + "," + j;
                // The top row, and in even columns also the bottom row, become "TopGem" spares.
                // They are pushed back in z, get no backing tile, and are skipped by selection,
                // tools and shuffle. Example with row 5: column 0 has spares at rows 0 and 4, and
                // column 1 only at row 4.
                if (j + 1 == row || (j == 0 && (i % 2) == 0))
                {
                    g.transform.position += new Vector3(0, 0, -100f);
                    g.tag = "TopGem";
                }
                else
                {
                    GameObject bg = Instantiate(blankGem, v, Quaternion.identity);
                    bg.transform.SetParent(blankGemsParent.transform);
                }
                py += gem.GetComponent<Renderer>().bounds.size.y;
            }
        }

        affectedCols = new List<int>();
        affectedColCells = new Dictionary<int, List<int>>();
        totalSelectedGems = 0;

        Sprite[] _sprite_array = Resources.LoadAll<Sprite>("Alphabet");

        // Saved letters override the random ones; the first char of each saved value gives the
        // sprite index.
        foreach (KeyValuePair<string, string> item in GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_TILES)
        {
            int _index = item.Value[0] - 65;
            gemsParent.transform.Find(item.Key).GetChild(0).GetComponent<SpriteRenderer>().sprite = _sprite_array[_index];
        }
        // Centres the board horizontally by shifting it so that the middle child lands at x 0,
        // then fixes its height at y 2. The backing parent copies the same position.
        gemsParent.transform.position += new Vector3(gemsParent.transform.GetChild(gemsParent.transform.childCount / 2).transform.position.x * -1, 0, 0);
        gemsParent.transform.position = new Vector3(gemsParent.transform.position.x, 2, gemsParent.transform.position.z);
        blankGemsParent.transform.position = gemsParent.transform.position;
        // Spare tiles are hidden by zero scale and moved to y 0. allPositions is filled after
        // this, so it holds the final, centred positions.
        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag == "TopGem")
            {
                item.transform.localScale = new Vector3(0f, 0f, 0f);
                item.transform.position = new Vector3(item.transform.position.x, 0, item.transform.position.z);
            }
        }
        foreach (Transform item in gemsParent.transform)
        {
            allPositions[item.name] = item.transform.position;
        }


        // A pool of 25 coin objects is made on the first load and reused afterwards; each coin's
        // label starts at 1.
        parentCoins = GameObject.Find("ParentCoins").transform;
        if (parentCoins.childCount == 0)
        {
            for (int i = 0; i < 25; i++)
            {
                GameObject go = Instantiate(movingCoins.gameObject);
                go.transform.GetChild(0).GetComponent<TMP_Text>().text = "1";
                go.transform.SetParent(parentCoins);
            }
        }
        else
        {
            foreach (Transform item in parentCoins.transform)
            {
                item.GetChild(0).GetComponent<TMP_Text>().text = "1";
            }
        }

        IS_GAME_STARTED = true;

        GameControlScript.instance.is_chapter_bonus = false;
        GameControlScript.instance.is_pack_completed = false;

        goToNext = string.Empty;
        GameObject.Find("Typing").transform.localScale = Vector3.one;
        GameObject.Find("TextLevel").GetComponent<TMP_Text>().text = "Level " + GameControlScript.instance.CURRENT_LEVEL;
        // Sets every tile to zero scale, then runs ZoomGems after 0.75 seconds.
        foreach (Transform item in gemsParent.transform)
        {
            item.localScale = Vector3.zero;
        }
        Invoke("ZoomGems", 0.75f);
    }

    /// <summary>
    /// Starts AnimationManager's enable coroutine on the game screen transform.
    /// </summary>
    void ZoomGems()
    {
        StartCoroutine(AnimationManager.Instance.EnableScreen(GameControlScript.instance.gameScreen.transform));
    }

    /// <summary>
    /// End-of-level bonus coroutine; the clearing runs only when the level is not yet saved as
    /// completed. It keeps clearing every playable tile that shows bonusWord, letting refills bring
    /// more, until none remain, and each round raises the multiplier. Both branches end by setting
    /// goToNext to "B", which Update turns into saving completion and moving on.
    /// </summary>
    public IEnumerator ProcessLastStep(string bonusWord, int startCoinValue)
    {
        GameObject.Find("FortuneWheelWindow").GetComponent<FortuneWheelManager>().enabled = false;
        if (!GameControlScript.instance.SAVED_LEVEL_STATE[level_name_key].IS_COMPLETED)
        {
            GameObject.Find("Typing").transform.localScale = Vector3.zero;

            yield return new WaitForSeconds(0.5f);
            normalBonusDone = false;
            bonusCounter = startCoinValue;
            while (true)
            {
                List<string> bonusTimeTiles = new List<string>();
                // All playable tiles are retagged "Gem" before matching, and the tiles whose
                // letter sprite name equals bonusWord are collected.
                foreach (Transform item in gemsParent.transform)
                {
                    if (item.tag != "TopGem")
                    {
                        item.tag = "Gem";
                        if (item.GetChild(0).GetComponent<SpriteRenderer>().sprite.name == bonusWord)
                        {
                            bonusTimeTiles.Add(item.name);
                        }
                    }
                }
                if (bonusTimeTiles.Count > 0)
                {
                    GameObject.Find("BonusCounter").transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                    GameObject.Find("TextLuckyWord").transform.GetComponent<TMP_Text>().text = gemsParent.transform.Find(bonusTimeTiles[0]).GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
                    GameObject.Find("txtMultiplier").GetComponent<Text>().text = "X " + bonusCounter;
                    GameObject.Find("ImageMultiplier").GetComponent<TMP_Text>().text = bonusCounter.ToString();
                    yield return new WaitForSeconds(0.15f);
                    // Forced CastRay calls add each tile to the selection, and one
                    // ProcessNow(true) removes them together. Because refill letters are random,
                    // new matches can appear, and the loop then repeats.
                    foreach (string bName in bonusTimeTiles)
                    {
                        yield return new WaitForSeconds(0.05f);
                        CastRay(gemsParent.transform.Find(bName).gameObject, true);
                    }
                    yield return new WaitForSeconds(0.25f);
                    ProcessNow(true);
                    affectedCols = new List<int>();
                    affectedColCells = new Dictionary<int, List<int>>();
                    totalSelectedGems = 0;
                    wordToFind = string.Empty;
                    currentWords = new List<string>();
                    bonusTimeTiles.Clear();

                    yield return new WaitForSeconds(1.5f);

                    // Multiplier ladder: 1, 2, 5, 10, 25, 50, 100, 250, 500, 1000, then it holds
                    // at 1000. A start value off the ladder, such as 3, jumps straight to 1000.
                    if (bonusCounter == 1)
                    {
                        bonusCounter = 2;
                    }
                    else if (bonusCounter == 2)
                    {
                        bonusCounter = 5;
                    }
                    else if (bonusCounter == 5)
                    {
                        bonusCounter = 10;
                    }
                    else if (bonusCounter == 10)
                    {
                        bonusCounter = 25;
                    }
                    else if (bonusCounter == 25)
                    {
                        bonusCounter = 50;
                    }
                    else if (bonusCounter == 50)
                    {
                        bonusCounter = 100;
                    }
                    else if (bonusCounter == 100)
                    {
                        bonusCounter = 250;
                    }
                    else if (bonusCounter == 250)
                    {
                        bonusCounter = 500;
                    }
                    else if (bonusCounter == 500)
                    {
                        bonusCounter = 1000;
                    }
                    else
                    {
                        bonusCounter = 1000;
                    }
                }
                else
                {
                    break;
                }
            }

            // The feature text scales in and snaps back to zero when that tween completes.
            GameObject.Find("txtFeatureComplete").transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack).OnComplete(() => {
                GameObject.Find("txtFeatureComplete").transform.DOScale(Vector3.zero, 0f).SetEase(Ease.InBack);
            });
            yield return new WaitForSeconds(0.05f);

            GameObject.Find("BonusCounter").transform.localScale = Vector3.zero;
            bonusMiddleText.transform.localScale = Vector3.zero;
            bonusMiddleText.transform.GetChild(0).GetComponent<TMP_Text>().text = "Completed";
            bonusMiddleText.transform.DOScale(Vector3.one, 0.05f).OnComplete(TextToOne);

            // Starts a score-submission coroutine with LAST_LEVEL and the number shown in
            // RemainingHints; int.Parse throws if that text is not a plain integer.
            StartCoroutine(FacebookScript.Instance.Add_Score_To_Facebook(GameControlScript.instance.LAST_LEVEL, int.Parse(GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text)));
            yield return new WaitForSeconds(0.25f);
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
        }
        goToNext = "B";
    }

    /// <summary>
    /// Maps a ladder multiplier to its position, 0 to 9; any other value gives 9. Example: 25 gives
    /// 4.
    /// </summary>
    int GetCounterIndex(int bCounter)
    {
        if (bCounter == 1)
        {
            return 0;
        }
        if (bCounter == 2)
        {
            return 1;
        }
        if (bCounter == 5)
        {
            return 2;
        }
        if (bCounter == 10)
        {
            return 3;
        }
        if (bCounter == 25)
        {
            return 4;
        }
        if (bCounter == 50)
        {
            return 5;
        }
        if (bCounter == 100)
        {
            return 6;
        }
        if (bCounter == 250)
        {
            return 7;
        }
        if (bCounter == 500)
        {
            return 8;
        }
        if (bCounter == 1000)
        {
            return 9;
        }

        return 9;
    }


    /// <summary>
    /// Zero offsets make the wheel panel fill its anchors. The panel is then shown and the wheel
    /// started.
    /// </summary>
    void OpenWheelBonus()
    {
        GameObject.Find("FortuneWheelPanel").transform.localScale = Vector3.zero;
        GameObject.Find("FortuneWheelPanel").GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
        GameObject.Find("FortuneWheelPanel").GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
        GameObject.Find("FortuneWheelPanel").transform.localScale = Vector3.one;
        GameObject.Find("FortuneWheelWindow").GetComponent<FortuneWheelManager>().StartWheelManually();
    }

    /// <summary>
    /// Per-frame driver, and the order of checks matters. Nothing runs before LoadStart or while
    /// the game screen is hidden, and the goToNext flow takes priority over everything else. Game
    /// over starts the bonus once, and any tool mode swallows mouse input.
    /// </summary>
    void Update()
    {

        if (!IS_GAME_STARTED)
        {
            return;
        }

        if (!GameControlScript.instance.gameScreen.activeInHierarchy)
        {
            return;
        }

        // Once goToNext is set, input is ignored. "B" is handled a single time: it marks the level
        // completed, saves, asks the words panel to advance with nextWhat, and moves the flag to
        // "C".
        if (goToNext != string.Empty)
        {
            if (goToNext == "B")
            {
                GameControlScript.instance.SAVED_LEVEL_STATE[level_name_key].IS_COMPLETED = true;
                GameControlScript.instance.Save();
                WordsPanelManager.Instance.NextLevel(nextWhat);
                goToNext = "C";
            }
            return;
        }


        // Setting goToNext to "A" makes the early return above catch every later frame, so
        // Bonus_Time_Animation starts only once per level.
        if (isGameOver)
        {
            DestroyImmediate(GameObject.Find("Finger").GetComponent<CircleCollider2D>());
            goToNext = "A";
            StartCoroutine(Bonus_Time_Animation());
            return;
        }


        if (isSingleHammerActive)
        {
            return;
        }

        if (isMultipleHammerActive)
        {
            return;
        }


        // A release submits the selection unless a dialog is open. Either way, the remaining
        // selected tiles are unhighlighted and all selection state and typed letters are cleared.
        // If the level is still running, every tile's letter is then saved under its name, so
        // LoadStart can restore the board.
        if (Input.GetMouseButtonUp(0))
        {
            //To block gameplay if any panel is opened.
            bool isStopGameplay = false;
            foreach (Transform item in GameControlScript.instance.dialogs)
            {
                if (item.gameObject.activeInHierarchy)
                {
                    isStopGameplay = true;
                    break;
                }
            }
            if (!isStopGameplay)
            {
                if (affectedCols.Count > 0)
                {
                    ProcessNow();
                }
            }

            for (int i = 0; i < affectedCols.Count; i++)
            {
                List<int> _tmpList = affectedColCells[affectedCols[i]];
                _tmpList.Sort();
                string _x = affectedCols[i].ToString();
                for (int j = 0; j < _tmpList.Count; j++)
                {
                    GameObject.Find(_x + "," + _tmpList[j]).GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
                    ScaleGem(GameObject.Find(_x + "," + _tmpList[j]).transform.GetChild(1).transform, 1, "A");
                    GameObject.Find(_x + "," + _tmpList[j]).tag = "White";
                }
            }
            affectedCols = new List<int>();
            affectedColCells = new Dictionary<int, List<int>>();
            totalSelectedGems = 0;
            wordToFind = string.Empty;
            currentWords = new List<string>();
            foreach (Transform item in GameObject.Find("Typing").transform)
            {
                Destroy(item.gameObject);
            }
            if (!isGameOver)
            {
                GameControlScript.instance.Load();
                foreach (Transform item in gemsParent.transform)
                {
                    GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_TILES[item.name] = item.GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
                }
                GameControlScript.instance.Save();
            }
        }

        // A press hides the bonus text and brings back the Finger collider, except while the
        // more-buttons panel is open.
        if (Input.GetMouseButtonDown(0))
        {
            bonusMiddleText.transform.DOKill();
            bonusMiddleText.transform.localScale = Vector3.zero;
            if (GameObject.Find("Finger").GetComponent<CircleCollider2D>() == null && !moreButtonsPanel.activeInHierarchy)
            {
                GameObject.Find("Finger").AddComponent<CircleCollider2D>();
            }
        }
    }

    /// <summary>
    /// Clears the whole board. Each playable tile is force-selected and ProcessNow(true) removes
    /// them all, so every column refills with new random letters. Tool modes are switched off
    /// first.
    /// </summary>
    public void replace_tiles()
    {
        if (isGameOver)
        {
            return;
        }
        if (wildCardStatus > 0)
        {
            WildCard();
        }

        if (isSingleHammerActive)
        {
            SingleHammer();
        }

        if (isMultipleHammerActive)
        {
            MultipleHammer();
        }


        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag != "TopGem")
            {
                CastRay(item.gameObject, true);
            }
        }
        ProcessNow(true);
        affectedCols = new List<int>();
        affectedColCells = new Dictionary<int, List<int>>();
        totalSelectedGems = 0;
        wordToFind = string.Empty;
        foreach (Transform item in GameObject.Find("Typing").transform)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Gives every tile, spares included, a random level letter in place without moving anything.
    /// </summary>
    void Change_All()
    {
        foreach (Transform item in gemsParent.transform)
        {
            int rnd = UnityEngine.Random.Range(0, levelWordArray.Count);
            int charIndex = levelWordArray[rnd] - 65;
            Sprite _sprite_temp = _sprite[charIndex];
            item.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = _sprite_temp;
        }
    }

    /// <summary>
    /// Shuffles the playable tiles by swapping their positions and names. The list is Fisher-Yates
    /// shuffled, then element i is paired with element i plus half the count. The Finger collider
    /// and the shuffle button stay off until the last pair's tween calls All_Tile_Moved.
    /// </summary>
    public void suffle()
    {
        if (isGameOver)
        {
            return;
        }
        float _tTime = 0.6f;
        Ease _ease = Ease.OutSine;
        DestroyImmediate(GameObject.Find("Finger").GetComponent<CircleCollider2D>());
        UI_Suffle_Button.interactable = false;

        List<string> _gObjects = new List<string>();
        int _middleVal = -1;
        foreach (Transform item in GameObject.Find("GemsParent").transform)
        {
            if (item.tag == "TopGem")
            {
                continue;
            }
            _gObjects.Add(item.name);
        }

        // Random.Range with ints excludes the upper bound, so r runs from i to the last index.
        for (int i = 0; i < _gObjects.Count; i++)
        {
            string tmp = _gObjects[i];
            int r = UnityEngine.Random.Range(i, _gObjects.Count);
            _gObjects[i] = _gObjects[r];
            _gObjects[r] = tmp;
        }

        int _itemsCount = -1;
        // With an odd count the last tile has no partner. It jumps to the position of the tile at
        // index half and tweens back to its own spot, so it only animates. Example: 7 tiles give
        // the pairs (0,3), (1,4) and (2,5), and tile 6 animates alone.
        if ((_gObjects.Count % 2) != 0)
        {
            _itemsCount = (_gObjects.Count - 1) / 2;
            lPos = GameObject.Find(_gObjects[_gObjects.Count - 1]).transform.position;
            GameObject.Find(_gObjects[_gObjects.Count - 1]).transform.position = GameObject.Find(_gObjects[_itemsCount]).transform.position;
            GameObject.Find(_gObjects[_gObjects.Count - 1]).transform.DOMove(lPos, _tTime).SetEase(_ease);
        }
        else
        {
            _itemsCount = (_gObjects.Count) / 2;
        }

        for (int i = 0; i < _itemsCount; i++)
        {
            GameObject _left = GameObject.Find(_gObjects[i]);
            GameObject _right = GameObject.Find(_gObjects[i + _itemsCount]);

            Vector3 _lp = _left.transform.position;

            // Names are swapped along with positions, so each "col,row" name stays tied to its
            // slot and only the letters move.
            string _tmpName = _left.name;
            _left.name = _right.name;
            _right.name = _tmpName;

            _left.transform.DOMove(_right.transform.position, _tTime).SetEase(_ease);
            // Only the last pair's tween carries the completion callback; all tweens share the
            // same duration and ease.
            if (i == (_itemsCount - 1))
            {
                _right.transform.DOMove(_lp, _tTime).SetEase(_ease).OnComplete(All_Tile_Moved);
            }
            else
            {
                _right.transform.DOMove(_lp, _tTime).SetEase(_ease);
            }
        }
    }

    /// <summary>
    /// Refreshes the slot positions from the moved tiles, restores the Finger collider and
    /// re-enables the shuffle button.
    /// </summary>
    void All_Tile_Moved()
    {
        foreach (Transform item in GameObject.Find("GemsParent").transform)
        {
            if (item.tag == "TopGem")
            {
                continue;
            }
            allPositions[item.name] = item.transform.position;
        }
        if (GameObject.Find("Finger").GetComponent<CircleCollider2D>() == null)
        {
            GameObject.Find("Finger").AddComponent<CircleCollider2D>();
        }
        UI_Suffle_Button.interactable = true;
    }

    /// <summary>
    /// Sends one pooled coin for each active marker under the tile's third child, and iValid picks
    /// the mode. In mode 2 it only saves and sends nothing. In mode 1 (a normal word) it labels the
    /// coin with the current bonusCounter, then sets bonusCounter to 1 and marks normalBonusDone.
    /// In mode 0 it labels the coin with bonusCounter and leaves the counter as it is. A counter of
    /// 0 is shown as 1.
    /// </summary>
    void Check_And_Move_Coin(Transform tile, int iValid)
    {
        GameControlScript.instance.Load();
        foreach (Transform child in tile.GetChild(2).transform)
        {
            if (child.gameObject.activeSelf)
            {
                // Takes the first coin tagged "CoinNormal". Tagging it "CoinInProgress" keeps it
                // from being picked again until ResetCoin returns it; if no coin is free, that
                // marker sends nothing.
                foreach (Transform t in parentCoins.transform)
                {

                    if (t.tag == "CoinNormal")
                    {
                        if (iValid == 2)
                        {
                            GameControlScript.instance.Save();
                            break;
                        }
                        t.GetComponent<RectTransform>().sizeDelta = GameObject.Find("DiamondImage").transform.GetComponent<RectTransform>().sizeDelta;
                        t.tag = "CoinInProgress";
                        t.localScale = Vector3.one;
                        // The marker's world position is converted to a screen point, and the coin
                        // is placed there.
                        t.position = Camera.main.WorldToScreenPoint(child.GetChild(0).position + new Vector3(0, 0, 50f));
                        if (bonusCounter == 0)
                        {
                            t.GetChild(0).GetComponent<TMP_Text>().text = "1";
                        }
                        else
                        {
                            t.GetChild(0).GetComponent<TMP_Text>().text = bonusCounter.ToString();
                        }
                        if (iValid == 1)
                        {
                            bonusCounter = 1;
                            GameControlScript.instance.Save();
                            normalBonusDone = true;
                        }
                        // Flight time is random between 0.75 and 1.25 seconds after a 0.1 second
                        // delay; on arrival, ResetCoin credits the reward.
                        t.DOMove(GameObject.Find("DiamondImage").transform.position + new Vector3(0, 0, 50f), UnityEngine.Random.Range(0.75f, 1.25f)).SetEase(Ease.OutCirc).SetDelay(0.1f).OnComplete(() => { ResetCoin(t); });
                        GameControlScript.instance.Save();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a landed coin to the pool and credits REMAINING_HINTS with bonusCounter as it is at
    /// landing, which can differ from the label. If a normal word has sent a coin and bonusCounter
    /// is still 0, it is first raised to 1. Example: a bonusCounter of 5 adds 5.
    /// </summary>
    void ResetCoin(Transform t)
    {
        GameObject.Find("CoinParticle").GetComponent<ParticleSystem>().Emit(15);
        t.tag = "CoinNormal";
        t.localScale = Vector3.zero;
        if ((bonusCounter == 0) && normalBonusDone)
        {
            bonusCounter = 1;
        }
        SoundController.Sound.audiosource.PlayOneShot(SoundController.Sound.acCoinCollect);
        GameControlScript.instance.REMAINING_HINTS += bonusCounter;
        GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text = GameControlScript.instance.REMAINING_HINTS.ToString();
        GameControlScript.instance.Save();
    }

    /// <summary>
    /// Resolves the current selection. With isValid true it forces removal with no word check;
    /// otherwise it checks the word and needs at least 2 tiles. Accepted tiles are destroyed, the
    /// tiles above them slide down and new tiles fall into the top free slots, while a rejected
    /// word is only unhighlighted. Afterwards, if all level words are found, it picks the next
    /// level, clears the saved state and sets isGameOver.
    /// </summary>
    void ProcessNow(bool isValid = false)
    {
        bool isValidWord = false;
        if (!isValid)
        {
            isValidWord = IsValidWord(wordToFind, isValid);
        }
        if (((totalSelectedGems >= 2) && isValidWord) || isValid)
        {
            for (int i = 0; i < affectedCols.Count; i++)
            {
                List<int> _tmpList = affectedColCells[affectedCols[i]];
                _tmpList.Sort();
                string _x = affectedCols[i].ToString();
                for (int j = 0; j < _tmpList.Count; j++)
                {
                    // Coin mode for each tile: 1 for a normal word, 0 for forced removal during
                    // game over, and 2 for forced removal otherwise (hammers, replace), which
                    // sends no coin.
                    if (!isValid || (isValid && isGameOver))
                    {
                        if (!isValid)
                        {
                            Check_And_Move_Coin(GameObject.Find(_x + "," + _tmpList[j]).transform, 1);
                        }
                        else
                        {
                            Check_And_Move_Coin(GameObject.Find(_x + "," + _tmpList[j]).transform, 0);
                        }
                    }
                    else
                    {
                        Check_And_Move_Coin(GameObject.Find(_x + "," + _tmpList[j]).transform, 2);
                    }
                    // A copy without its collider plays the shrink and is destroyed afterwards,
                    // while the real tile is destroyed so that its slot name can pass to the tiles
                    // sliding in.
                    GameObject g_temp = Instantiate(GameObject.Find(_x + "," + _tmpList[j]), GameObject.Find(_x + "," + _tmpList[j]).transform.position, Quaternion.identity);
                    g_temp.tag = "Untagged";
                    Destroy(g_temp.GetComponent<CircleCollider2D>());
                    Destroy(GameObject.Find(_x + "," + _tmpList[j]));
                    Instantiate(tileExplodeParticle, g_temp.transform.position, Quaternion.identity);
                    g_temp.transform.DOScale(Vector3.zero, 0.5f).SetDelay(0.1f).OnComplete(() => { Destroy(g_temp); });

                }
                // Survivors are the rows that were not removed, from the lowest removed row up to
                // row minus 2; the top spare at row minus 1 is excluded. They slide into
                // consecutive slots starting at the lowest removed row and take those slots'
                // names. Example with row 6 and rows 1 and 3 removed: rows 2 and 4 move to slots 1
                // and 2.
                List<int> _tmpList_s = new List<int>();
                for (int j = _tmpList[0]; j < row - 1; j++)
                {
                    if (!_tmpList.Contains(j))
                    {
                        _tmpList_s.Add(j);
                    }
                }

                for (int j = 0; j < _tmpList_s.Count; j++)
                {
                    GameObject g_tmp = GameObject.Find(_x + "," + _tmpList_s[j].ToString());
                    g_tmp.GetComponent<GemController>().MoveGem(allPositions[_x + "," + (_tmpList[0] + j).ToString()].y, 0, 1f);
                    g_tmp.name = _x + "," + (_tmpList[0] + j).ToString();
                }
                int _tmpIndex = _tmpList[0] + _tmpList_s.Count;
                // One new tile per removed tile fills the slots just below the top spare, from row
                // minus count minus 1 upwards; in the example above, that is slots 3 and 4. Each
                // starts above the column's spare, offset by the slot's y plus 6.5, and falls to
                // the slot's y.
                for (int j = 0; j < _tmpList.Count; j++)
                {
                    GameObject g = Instantiate(gem, GameObject.Find(_x + "," + (row - 1).ToString()).transform.position + new Vector3(0, allPositions[_x + "," + (row - _tmpList.Count + j - 1).ToString()].y + (6.5f), 100), Quaternion.identity);
                    g.GetComponent<GemController>().MoveGem(allPositions[_x + "," + (row - _tmpList.Count + j - 1).ToString()].y, 1, 1f);
                    g.name = _x + "," + (row - _tmpList.Count + j - 1).ToString();
                    g.transform.parent = gemsParent.transform;
                    // During game-over clearing, refill tiles get their coin marker switched on,
                    // so clearing them again sends coins.
                    if (isValid && isGameOver)
                    {
                        g.transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
                        GameControlScript.instance.Save();
                    }
                    int rnd = UnityEngine.Random.Range(0, levelWordArray.Count);
                    int charIndex = levelWordArray[rnd] - 65;
                    Sprite _sprite_temp = _sprite[charIndex];
                    g.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = _sprite_temp;
                }
            }
        }
        else
        {
            // Rejected word: plays the error sound, flashes the typed word red, and returns the
            // selected tiles to transparent and "White".
            SoundController.Sound.audiosource.PlayOneShot(SoundController.Sound.acIncorrect);
            WordsPanelManager.Instance.TypingPanelAnimation(wordToFind, Color.red);
            for (int i = 0; i < affectedCols.Count; i++)
            {
                List<int> _tmpList = affectedColCells[affectedCols[i]];
                _tmpList.Sort();
                string _x = affectedCols[i].ToString();
                for (int j = 0; j < _tmpList.Count; j++)
                {
                    GameObject.Find(_x + "," + _tmpList[j]).GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
                    GameObject.Find(_x + "," + _tmpList[j]).tag = "White";
                }
            }
        }

        // Level-end check: the found-word count must equal the level's word count. The next level
        // is the first entry, in list order, with a larger seq.
        if (!isGameOver)
        {
            if (GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_WORDS.Count == availableWords.Count)
            {
                nextWhat = string.Empty;
                foreach (CLASS_LEVELS cls1 in lvl.levels)
                {
                    if (cls1.seq > GameControlScript.instance.CURRENT_LEVEL)
                    {
                        GameControlScript.instance.CURRENT_LEVEL = cls1.seq;
                        nextWhat = "L";
                        break;
                    }
                }
                // On first moving past LAST_LEVEL, it records progress and sets the bonus flags
                // from completedLevel, taken as CURRENT_LEVEL minus 1. Example: moving to 11 gives
                // 10, which sets the chapter flag and, since 10 is in the list, the pack flag;
                // moving to 13 gives 12, which sets neither. A level already passed gives "AC".
                if (nextWhat == "L")
                {
                    if (GameControlScript.instance.CURRENT_LEVEL > GameControlScript.instance.LAST_LEVEL)
                    {
                        GameControlScript.instance.LAST_LEVEL = GameControlScript.instance.CURRENT_LEVEL;
                        nextWhat = "L";

                        GameControlScript.instance.LEVEL_COMPLETED = true;

                        int completedLevel = GameControlScript.instance.CURRENT_LEVEL - 1;
                        if(completedLevel % 10 == 0)
                        {
                            GameControlScript.instance.is_chapter_bonus = true;
                        }

                        int[] arrPackComplete = new int[16] { 10, 30, 50, 70, 100, 130, 160, 190, 220, 250, 280, 310, 340, 380, 420, 460 };
                        for (int count = 0; count < arrPackComplete.Length; count++)
                        {
                            if(completedLevel == arrPackComplete[count])
                            {
                                GameControlScript.instance.is_pack_completed = true;
                            }
                        }
                    }
                    else
                    {
                        nextWhat = "AC";
                    }
                }
                else
                {

                    // No later level exists: both counters still advance by one, both bonus flags
                    // and NO_MORE_LEVELS are set, and the state is saved and reloaded.
                    GameControlScript.instance.CURRENT_LEVEL = GameControlScript.instance.CURRENT_LEVEL + 1;
                    GameControlScript.instance.LAST_LEVEL = GameControlScript.instance.CURRENT_LEVEL;
                    GameControlScript.instance.is_chapter_bonus = true;
                    GameControlScript.instance.is_pack_completed = true;
                    GameControlScript.instance.NO_MORE_LEVELS = true;
                    GameControlScript.instance.Save();
                    GameControlScript.instance.Load();
                    nextWhat = "NML";
                }
                // The finished level's tile, hint and found-word state is cleared, so a replay
                // starts fresh.
                GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_TILES.Clear();
                GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_HINTS.Clear();
                GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_WORDS.Clear();
                GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_UNUSED_WORDS.Clear();
                GameControlScript.instance.Save();

                isGameOver = true;
            }
        }
        wordToFind = string.Empty;
    }

    /// <summary>
    /// Only waits a quarter second.
    /// </summary>
    IEnumerator WaitBeforeNewTile()
    {
        yield return new WaitForSeconds(0.25f);
    }

    /// <summary>
    /// Name of a tile in gemsParent. BreakSingleHammerTile, BreakMultipleHammerTile and
    /// WildCardTile act on it, and the tool toggles clear it.
    /// </summary>
    public string lastClickedObect;
    /// <summary>
    /// Adds a tile to the current selection, or on backtrack removes one. With isValid true any
    /// tile is accepted. Otherwise the first tile is always accepted, later ones must be unselected
    /// and adjacent to lastPosition, and touching the second-to-last selected tile undoes the last
    /// one. isRay ends false only when a tile was accepted, and only then is a letter typed and the
    /// selection maps updated.
    /// </summary>
    public void CastRay(GameObject hitObject, bool isValid = false)
    {
        if (!GameControlScript.instance.gameScreen.activeInHierarchy)
        {
            return;
        }
        bool isRay = true;
        if (isValid)
        {
            lastPosition = hitObject.transform.position;
            hitObject.gameObject.GetComponent<SpriteRenderer>().color = Color.green;
            ScaleGem(hitObject.transform.GetChild(1).transform, 0, "C");
            hitObject.gameObject.tag = "Green";
            isRay = false;
        }
        else
        {
            // Adjacency is the flat distance to the last tile, which must be non-zero and at most
            // the tile height plus 0.1. Example with width and height 0.55: a same-column
            // neighbour is 0.55 away and a side neighbour about 0.52 (0.44 across, 0.275 up), so
            // both are accepted, while two steps up is 1.1 and is refused.
            if (totalSelectedGems >= 1 && (hitObject.gameObject.tag == "White" || hitObject.gameObject.tag == "Gem"))
            {
                float _mag = Vector3.Distance(new Vector3(lastPosition.x, lastPosition.y, 0f), new Vector3(hitObject.transform.position.x, hitObject.transform.position.y, 0f));
                if (_mag != 0)
                {
                    if (_mag <= (hitObject.gameObject.GetComponent<Renderer>().bounds.size.y + 0.1f))
                    {
                        lastPosition = hitObject.transform.position;
                        hitObject.gameObject.GetComponent<SpriteRenderer>().color = Color.green;
                        ScaleGem(hitObject.transform.GetChild(1).transform, 0, "D");
                        hitObject.gameObject.tag = "Green";
                        currentWords.Add(hitObject.name);
                        isRay = false;
                    }
                }
            }
            else if (totalSelectedGems == 0)
            {
                lastPosition = hitObject.transform.position;
                hitObject.gameObject.GetComponent<SpriteRenderer>().color = Color.green;
                ScaleGem(hitObject.transform.GetChild(1).transform, 0, "F");
                hitObject.gameObject.tag = "Green";
                currentWords.Add(hitObject.name);
                isRay = false;
            }
            else if (currentWords.Count > 1 && hitObject.name == currentWords[currentWords.Count - 2])
            {
                lastPosition = GameObject.Find(currentWords[currentWords.Count - 2]).transform.position;
                GameObject.Find(currentWords[currentWords.Count - 1]).GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
                ScaleGem(GameObject.Find(currentWords[currentWords.Count - 1]).transform.GetChild(1).transform, 1, "E");
                GameObject.Find(currentWords[currentWords.Count - 1]).tag = "White";
                totalSelectedGems--;
                if ((wordToFind.Length - 1) >= 0)
                {
                    wordToFind = wordToFind.Substring(0, wordToFind.Length - 1);
                }
                string[] _val = GameObject.Find(currentWords[currentWords.Count - 1]).name.Split(',');
                List<int> _tmpList = affectedColCells[int.Parse(_val[0])];
                _tmpList.Remove(int.Parse(_val[1]));
                if (_tmpList.Count == 0)
                {
                    affectedColCells.Remove(int.Parse(_val[0]));
                    affectedCols.Remove(int.Parse(_val[0]));
                }
                else
                {
                    affectedColCells[int.Parse(_val[0])] = _tmpList;
                }
                currentWords.RemoveAt(currentWords.Count - 1);
                GameObject g = GameObject.Find("Typing").transform.GetChild(GameObject.Find("Typing").transform.childCount - 1).gameObject;
                Destroy(g);
                isRay = true;
            }
        }

        if (!isRay)
        {

            GameObject _go = Instantiate(UI_Typing_Button);
            _go.transform.localScale = GameObject.Find("Canvas").transform.localScale;
            // The typed button takes the 128 sprite for the tile's letter: the first char of the
            // tile's sprite name minus 'A'.
            _go.transform.GetChild(0).GetComponent<Image>().sprite = _sprite_128[hitObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name[0] - 65];
            _go.transform.SetParent(GameObject.Find("Typing").transform);
            string[] _val = hitObject.name.Split(',');
            if (!affectedCols.Contains(int.Parse(_val[0])))
            {
                affectedCols.Add(int.Parse(_val[0]));
            }
            List<int> _tmpList = new List<int>();
            // A cell already in the selection is not counted or appended again, so wordToFind and
            // totalSelectedGems stay the same, although a typing button was still created above.
            if (affectedColCells.ContainsKey(int.Parse(_val[0])))
            {
                _tmpList = affectedColCells[int.Parse(_val[0])];
                if (!_tmpList.Contains(int.Parse(_val[1])))
                {
                    _tmpList.Add(int.Parse(_val[1]));
                    totalSelectedGems++;
                    // A "Black" letter child marks a wild tile, which types "*" and shows the wild
                    // sprite.
                    if (hitObject.transform.GetChild(0).tag == "Black")
                    {
                        wordToFind += "*";
                        _go.transform.GetChild(0).GetComponent<Image>().sprite = GameControlScript.instance.wildSprite;
                    }
                    else
                    {
                        wordToFind += hitObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
                    }
                }
                affectedColCells[int.Parse(_val[0])] = _tmpList;
            }
            else
            {
                _tmpList.Add(int.Parse(_val[1]));
                affectedColCells[int.Parse(_val[0])] = _tmpList;
                totalSelectedGems++;
                if (hitObject.transform.GetChild(0).tag == "Black")
                {
                    wordToFind += "*";
                    _go.transform.GetChild(0).GetComponent<Image>().sprite = GameControlScript.instance.wildSprite;
                }
                else
                {
                    wordToFind += hitObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
                }
            }
        }
    }

    /// <summary>
    /// Highlights (iScale 0) or restores a tile, given its second child. Highlighting hides
    /// WinText, plays the tap sound, grows the tile by 0.04 over gemSize and whitens the inner
    /// sprite. Restoring acts only if isScalling is set, so restoring an unhighlighted tile does
    /// nothing; otherwise it kills the tweens, shrinks the tile back and sets the dark colour.
    /// </summary>
    void ScaleGem(Transform gScale, int iScale, string wh)
    {
        if (iScale == 0)
        {
            GameObject.Find("WinText").transform.DOKill();
            GameObject.Find("WinText").transform.localScale = Vector3.zero;
            SoundController.Sound.audiosource.PlayOneShot(SoundController.Sound.acTap);
            gScale.parent.GetComponent<GemController>().isScalling = true;
            gScale.parent.DOScale(new Vector3(gemSize + 0.04f, gemSize + 0.04f), 0.05f).SetEase(Ease.OutElastic);
            gScale.GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color32(255, 255, 255, 255), 0.05f);
        }
        else
        {
            if (gScale.parent.GetComponent<GemController>().isScalling)
            {
                gScale.parent.transform.DOKill();
                gScale.GetComponent<SpriteRenderer>().DOKill();
                gScale.parent.DOScale(new Vector3(gemSize, gemSize), 0.05f).SetEase(Ease.Linear);
                gScale.GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color32(41, 24, 24, 255), 0.05f);
                gScale.parent.GetComponent<GemController>().isScalling = false;
            }
        }
    }

    /// <summary>
    /// Checks a submitted word; true means its tiles should be removed. Contains rewrites
    /// wordToFind to the matched word, so a wild word is stored and shown with its real letter
    /// while word still holds "*". A level word is recorded once, and a repeat returns false with a
    /// message. A wild match costs 10 coins when REMAINING_HINTS is positive and then resets the
    /// wild card.
    /// </summary>
    bool IsValidWord(string word, bool skip = false)
    {
        if (skip)
        {
            return true;
        }
        if (Contains(availableWords, word))
        {
            if (!GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_WORDS.Contains(wordToFind))
            {
                GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_WORDS.Add(wordToFind);
                WordsPanelManager.Instance.word_fonded(wordToFind);
                if (word.Contains("*") && GameControlScript.instance.REMAINING_HINTS > 0)
                {
                    GameControlScript.instance.ReduceCoins(10);
                }
                GameControlScript.instance.Save();
            }
            else
            {
                WordsPanelManager.Instance.already_fonded_animation(wordToFind);
                GameControlScript.instance.DisplayAllMessagePanel("Word already found.");
                return false;
            }
            if (word.Contains("*"))
            {
                WildCard();
            }
            return true;
        }
        else if (!word.Contains("*") && word.Length > 2 && GameControlScript.instance.my_words.words.IndexOf(word.ToLower()) != -1)
        {
            if (!GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_UNUSED_WORDS.Contains(wordToFind))
            {
                WordsPanelManager.Instance.unused_word_fonded(wordToFind);
                GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_UNUSED_WORDS.Add(wordToFind);
                // Extra words are grouped under a key made of the English month name in capitals,
                // the day and the year, taken from the local clock.
                string _dictDate = DateTime.Now.ToString("MMMM", CultureInfo.CreateSpecificCulture("en")).ToUpper() + " " + DateTime.Now.Day.ToString() + ", " + DateTime.Now.Year.ToString();
                if (!GameControlScript.instance.UNUSED_DICT_WORDS.ContainsKey(_dictDate))
                {
                    GameControlScript.instance.UNUSED_DICT_WORDS.Add(_dictDate, new List<string>() { wordToFind.ToUpper() });
                }
                else
                {
                    GameControlScript.instance.UNUSED_DICT_WORDS[_dictDate].Add(wordToFind.ToUpper());
                }
                GameControlScript.instance.Save();
            }
            else
            {
                WordsPanelManager.Instance.unused_already_fonded_animation(wordToFind);
                GameControlScript.instance.DisplayAllMessagePanel("You've already found this extra credit word!");
            }
            if (word.Contains("*"))
            {
                WildCard();
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Looks for wordToSearch in list and, on a hit, sets wordToFind to it. With a "*", it tries
    /// the letters A to Z in order around the first "*"; the first match not yet found returns at
    /// once, otherwise the last already-found match is returned so that the caller reports a
    /// repeat. Example: "C*T", with CAT already found and COT not, gives COT.
    /// </summary>
    bool Contains(List<string> list, string wordToSearch)
    {
        if (wordToSearch.Contains("*"))
        {
            string _tmp = string.Empty;
            string[] _tmpArr = wordToSearch.Split('*');
            for (int i = 0; i < 26; i++)
            {
                char _c = (char)(i + 65);
                wordToSearch = _tmpArr[0] + _c + _tmpArr[1];
                foreach (var item in list)
                {
                    if (item == wordToSearch)
                    {
                        wordToFind = wordToSearch;
                        // The nested call has no "*", so it is a plain search; it also sets
                        // wordToFind to the same value.
                        if (!Contains(GameControlScript.instance.CURRENT_LEVEL_STATE[level_name_key].CURRENT_STATE_FOUNDED_WORDS, wordToSearch))
                        {
                            return true;
                        }
                        _tmp = wordToSearch;
                    }
                }
            }
            if (_tmp != string.Empty)
            {
                wordToFind = _tmp;
                return true;
            }
        }
        else
        {
            foreach (var item in list)
            {
                if (item == wordToSearch)
                {
                    wordToFind = wordToSearch;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Search state for Check_Naighbours: tuTiles is the path being tried, uTiles holds the tiles
    /// of paths already found, addSub is the offset table for the current column, and
    /// naighbour_words maps the word to uTiles.
    /// </summary>
    List<string> tuTiles = new List<string>();
    List<string> uTiles = new List<string>();
    List<string> addSub_odd = new List<string>();
    List<string> addSub_even = new List<string>();
    List<string> addSub = new List<string>();
    Dictionary<string, List<string>> naighbour_words = new Dictionary<string, List<string>>();
    /// <summary>
    /// Finds non-overlapping paths of adjacent tiles that spell final_WordToFind. Each playable
    /// tile that holds the first letter and is not yet used seeds a depth-first search. A found
    /// path's tiles go into uTiles so later searches skip them, and f_count counts the paths. The
    /// word needs at least two letters, since the second letter is read before searching.
    /// </summary>
    public void Check_Naighbours(string final_WordToFind)
    {
        tuTiles = new List<string>();
        uTiles = new List<string>();
        addSub_odd = new List<string>();
        addSub_even = new List<string>();
        addSub = new List<string>();
        ind = 0;
        f_count = 0;
        naighbour_words = new Dictionary<string, List<string>>();
        // Neighbour offsets as column,row. Both parities share the same-column and same-row steps;
        // even columns, which are lowered half a tile, reach diagonally to row minus 1, and odd
        // columns to row plus 1.
        addSub_odd.Add("0,1");
        addSub_odd.Add("0,-1");
        addSub_odd.Add("1,0");
        addSub_odd.Add("-1,0");
        addSub_odd.Add("-1,1");
        addSub_odd.Add("1,1");
        addSub_even.Add("0,1");
        addSub_even.Add("0,-1");
        addSub_even.Add("-1,-1");
        addSub_even.Add("1,-1");
        addSub_even.Add("-1,0");
        addSub_even.Add("1,0");
        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag == "TopGem" || uTiles.Contains(item.name))
            {
                continue;
            }
            ind = 0;
            if (item.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name == final_WordToFind[0].ToString())
            {
                tuTiles.Clear();
                tuTiles.Add(item.name);
                ind++;
                IsNeighbousExixts(item, final_WordToFind, final_WordToFind[ind].ToString());
            }
        }
    }

    /// <summary>
    /// ind counts the letters matched on the current path, and f_count counts the paths found.
    /// </summary>
    int ind = 0;
    int f_count = 0;
    /// <summary>
    /// Depth-first step. It tries each neighbour that holds the next letter and recurses, and
    /// returns true once the whole word is matched. When no neighbour leads to the whole word it
    /// drops its own tile from tuTiles and returns false. ind tracks how many letters have been
    /// matched, and 0 means stop.
    /// </summary>
    bool IsNeighbousExixts(Transform t, string final_WordToFind, string c)
    {
        if (ind == 0)
        {
            return true;
        }
        string[] _tmpArr = t.name.Split(',');
        if (int.Parse(_tmpArr[0]) % 2 == 0)
        {
            addSub = addSub_even;
        }
        else
        {
            addSub = addSub_odd;
        }
        foreach (string item in addSub)
        {
            string[] _valArr = item.Split(',');
            string _n = string.Concat(int.Parse(_tmpArr[0]) + int.Parse(_valArr[0]), ",", int.Parse(_tmpArr[1]) + int.Parse(_valArr[1]));
            if (gemsParent.transform.Find(_n))
            {
                Transform childT = gemsParent.transform.Find(_n);
                // Spares, and tiles already on this path or on a found path, are skipped.
                if (childT.tag == "TopGem" || tuTiles.Contains(_n) || uTiles.Contains(_n))
                {
                    continue;
                }
                if (childT.GetChild(0).GetComponent<SpriteRenderer>().sprite.name == c)
                {
                    tuTiles.Add(childT.name);
                    // The path's letters are rebuilt from its tiles each time and compared with
                    // the whole word. Example for "CAT": C followed by an adjacent A gives "CA",
                    // so the search recurses looking for "T".
                    string _check_string = string.Empty;
                    for (int i = 0; i < tuTiles.Count; i++)
                    {
                        _check_string += gemsParent.transform.Find(tuTiles[i]).GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
                    }
                    ind++;
                    if (_check_string == final_WordToFind)
                    {
                        // On a full match the path is committed to uTiles and ind is reset to 0,
                        // which makes any further call return true at once.
                        naighbour_words[final_WordToFind] = uTiles;
                        for (int i = 0; i < tuTiles.Count; i++)
                        {
                            uTiles.Add(tuTiles[i]);
                        }
                        f_count++;
                        ind = 0;
                        return true;
                    }
                    if (final_WordToFind.Length > ind && IsNeighbousExixts(childT, final_WordToFind, final_WordToFind[ind].ToString()))
                    {
                        return true;
                    }
                }
            }
        }
        ind--;
        tuTiles.RemoveAt(tuTiles.Count - 1);
        return false;
    }

    /// <summary>
    /// Game-over sequence started once by Update. It flips the items under TopMiddle's children,
    /// then turns on the coin marker of every playable tile and tags it "CoinNormal". After that it
    /// either opens the wheel bonus or moves to the next level.
    /// </summary>
    IEnumerator Bonus_Time_Animation()
    {
        yield return new WaitForSeconds(1.5f);
        foreach (Transform topT in GameObject.Find("TopMiddle").transform)
        {
            foreach (Transform item in topT)
            {
                item.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
                {
                    item.GetChild(3).gameObject.SetActive(true);
                    item.DOScale(Vector3.one, 1f);
                    // Subtracting a full alpha makes both images transparent at once.
                    item.GetChild(2).GetComponent<Image>().DOColor(item.GetChild(2).GetComponent<Image>().color - new Color32(0, 0, 0, 255), 0f);
                    item.GetChild(2).GetChild(0).GetComponent<Image>().DOColor(item.GetChild(2).GetChild(0).GetComponent<Image>().color - new Color32(0, 0, 0, 255), 0f)
                        .OnComplete(() =>
                        {
                        });
                });
            }
        }
        // ProcessNow has already advanced CURRENT_LEVEL, so this is the level just finished when
        // seq values are consecutive. A wheel bonus follows levels ending in 2, 5 or 8, except on
        // a replayed level ("AC"). Example: finishing 12 plays the bonus sound, while finishing 7
        // does not.
        int openBonusNext = GameControlScript.instance.CURRENT_LEVEL - 1;
        if(nextWhat != "AC")
        {
            if (openBonusNext % 10 == 2 || openBonusNext % 10 == 5 || openBonusNext % 10 == 8)
            {
                SoundController.Sound.audiosource.PlayOneShot(SoundController.Sound.acBonusTime);
            }
        }

        yield return new WaitForSeconds(0.25f);
        foreach (Transform item in gemsParent.transform)
        {
            if (item.tag != "TopGem")
            {
                item.GetChild(2).GetChild(0).gameObject.SetActive(true);
                item.GetChild(2).GetChild(0).gameObject.tag = "CoinNormal";
            }
        }

        yield return new WaitForSeconds(1f);
        // With the wheel, the coroutine stops without calling NextLevel; in this file, the other
        // route there is Update acting on goToNext "B", which ProcessLastStep sets.
        if (nextWhat != "AC")
        {
            if (openBonusNext % 10 == 2 || openBonusNext % 10 == 5 || openBonusNext % 10 == 8)
            {
                GameObject.Find("FortuneWheelWindow").GetComponent<FortuneWheelManager>().enabled = true;
                OpenWheelBonus();
                bonusMiddleText.transform.GetChild(0).GetComponent<TMP_Text>().text = "Bonus Time";
                bonusMiddleText.transform.DOScale(Vector3.one, 0.75f).SetDelay(0.05f).SetEase(Ease.OutBack);
                yield break;
            }
        }
        WordsPanelManager.Instance.NextLevel(nextWhat);
    }

    /// <summary>
    /// Empty completion callback used by the bonus text tween in ProcessLastStep.
    /// </summary>
    void TextToOne()
    {
    }
}
