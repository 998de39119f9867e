using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using TMPro;
using DG.Tweening;
using frame8.ScrollRectItemsAdapter.MainExample;

/// <summary>
/// Holds the player's progress (the fields of GameData, saved as JSON under persistentDataPath), the
/// game's data assets, and the screens and dialogs that the other scripts open. Dialogs: 0 store,
/// 1 help, 2 level completed, 3 slot-machine bonus, 4 replace Facebook account, 5 Facebook log out,
/// 6 settings, 7 message, 8 certificate.
/// </summary>
public class GameControlScript : MonoBehaviour {

    public static GameControlScript instance;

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
    public DateTime LAST_LOGIN_DATE_TIME = DateTime.UtcNow;
    public Dictionary<string, CurrentLevelDetails> CURRENT_LEVEL_STATE = new Dictionary<string, CurrentLevelDetails>();
    public Dictionary<string, SavedLevelDetails> SAVED_LEVEL_STATE = new Dictionary<string, SavedLevelDetails>();
    public Dictionary<string, List<string>> UNUSED_DICT_WORDS = new Dictionary<string, List<string>>();

    public MY_WORDS my_words;
    public MY_PACKS my_packs;
    public Sprite wildSprite;

    public GameObject homeScreen;
    public GameObject packScreen;
    public GameObject sectionScreen;
    public GameObject gameScreen;
    public List<Transform> dialogs;

    public MoveHandle moveHandle;
    public HelpController helpController;
    public PacksControllerUI packsControllerUI;
    /// <summary>The section screen's ten level buttons, each with its number in child 0.</summary>
    public Transform sectionLevels;

    public bool is_chapter_bonus = false;
    public bool is_pack_completed = false;
    public int current_pack = 1;
    public int current_section = 1;
    public int tempCertiPackId = -1;
    public string profileName = string.Empty;
    public Sprite profilePic;

    string SavePath { get { return Path.Combine(Application.persistentDataPath, "gamedata.json"); } }

    void Awake()
    {
        instance = this;
        my_words = Resources.Load<MY_WORDS>("MY_WORDS");
        my_packs = Resources.Load<MY_PACKS>("MY_PACKS");
        Load();
    }

    /// <summary>
    /// Shows the coins. Once the welcome bonus is taken, the first start on a later UTC day opens the daily bonus.
    /// </summary>
    void Start()
    {
        ShowCoins();
        if (FIRST_LOAD && DateTime.UtcNow.Date > LAST_LOGIN_DATE_TIME.Date)
        {
            LAST_LOGIN_DATE_TIME = DateTime.UtcNow;
            Save();
            OpenBonus3();
        }
    }

    public void Save()
    {
        GameData data = new GameData();
        foreach (var field in typeof(GameData).GetFields())
        {
            field.SetValue(data, GetType().GetField(field.Name).GetValue(this));
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonMapper.ToJson(data));
    }

    /// <summary>
    /// Reads the save, or a fresh GameData where there is none, and makes sure the current level has
    /// its entries in CURRENT_LEVEL_STATE and SAVED_LEVEL_STATE.
    /// </summary>
    public void Load()
    {
        GameData data = File.Exists(SavePath) ? JsonMapper.ToObject<GameData>(File.ReadAllText(SavePath)) : new GameData();
        foreach (var field in typeof(GameData).GetFields())
        {
            GetType().GetField(field.Name).SetValue(this, field.GetValue(data));
        }
        if (REMAINING_HINTS < 0)
        {
            REMAINING_HINTS = 0;
        }
        string key = CURRENT_LEVEL.ToString();
        if (!CURRENT_LEVEL_STATE.ContainsKey(key))
        {
            CURRENT_LEVEL_STATE[key] = new CurrentLevelDetails();
        }
        if (!SAVED_LEVEL_STATE.ContainsKey(key))
        {
            SAVED_LEVEL_STATE[key] = new SavedLevelDetails();
        }
    }

    /// <summary>
    /// Fresh progress, saved. The welcome bonus stays taken.
    /// </summary>
    public void ResetManually()
    {
        bool firstLoad = FIRST_LOAD;
        File.Delete(SavePath);
        Load();
        FIRST_LOAD = firstLoad;
        Save();
    }

    public void AddCoins(int how_many)
    {
        REMAINING_HINTS += how_many;
        ShowCoins();
        Save();
        GameObject.Find("BonusCollectDialog").transform.localScale = Vector3.zero;
        GameObject.Find("BonusCollectDialogBG").transform.localScale = Vector3.zero;
    }

    public void ReduceCoins(int how_many)
    {
        REMAINING_HINTS -= how_many;
        ShowCoins();
        Save();
    }

    void ShowCoins()
    {
        GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text = REMAINING_HINTS.ToString();
    }

    /// <summary>
    /// Ten levels a section, numbered on across packs: the last level reached gives the section, and the
    /// pack that holds that section. Past the last pack, the pack after it.
    /// </summary>
    public void CalculateCurrentPositions()
    {
        current_section = (LAST_LEVEL - 1) / 10 + 1;
        current_pack = my_packs.packs.Count + 1;
        foreach (CLASS_PACKS pack in my_packs.packs)
        {
            if (pack.sections.Exists(section => section.seq == current_section))
            {
                current_pack = pack.seq;
            }
        }
    }

    public void RepositionPackScreen(int packIndex)
    {
        if (packsControllerUI.Adapter != null)
        {
            packsControllerUI.Adapter.SmoothScrollTo(packIndex, 0.5f);
        }
    }

    void ShowOnly(GameObject screen)
    {
        homeScreen.SetActive(false);
        packScreen.SetActive(false);
        sectionScreen.SetActive(false);
        gameScreen.SetActive(false);
        StartCoroutine(AnimationManager.Instance.EnableScreen(screen.transform));
    }

    public void GoToPack()
    {
        ShowOnly(packScreen);
    }

    /// <summary>
    /// Fills the section screen with its ten levels; levels above the last one reached are locked, and
    /// levels that the data does not hold are hidden.
    /// </summary>
    public void GoToSection_2(int section_seq)
    {
        MY_DB db = Resources.Load<MY_DB>("MY_DB");
        for (int i = 0; i < sectionLevels.childCount; i++)
        {
            int level = (section_seq - 1) * 10 + i + 1;
            Transform levelButton = sectionLevels.GetChild(i);
            levelButton.gameObject.SetActive(db.levels.Exists(l => l.seq == level));
            levelButton.GetChild(0).GetComponent<TMP_Text>().text = level.ToString();
            levelButton.GetComponent<Button>().interactable = level <= LAST_LEVEL;
            levelButton.GetComponent<Button>().onClick.RemoveAllListeners();
            levelButton.GetComponent<Button>().onClick.AddListener(() => PlayLevel(level));
        }
    }

    /// <summary>
    /// Opens the game screen on the level and starts the board and the word panel.
    /// </summary>
    public void PlayLevel(int level)
    {
        CURRENT_LEVEL = level;
        Save();
        Load();
        homeScreen.SetActive(false);
        packScreen.SetActive(false);
        sectionScreen.SetActive(false);
        gameScreen.SetActive(true);
        GridManager.Instance.StartManually();
        WordsPanelManager.Instance.StartManually();
    }

    void OpenDialog(int index)
    {
        dialogs[index].gameObject.SetActive(true);
        dialogs[index].localScale = Vector3.one;
    }

    /// <summary>
    /// Closes the dialog, at once or after a short scale-out, and with goHome shows the home screen.
    /// </summary>
    public void CloseDialog(int index, bool instant, bool goHome)
    {
        Transform dialog = dialogs[index];
        if (instant)
        {
            dialog.gameObject.SetActive(false);
        }
        else
        {
            dialog.DOScale(Vector3.zero, 0.25f).OnComplete(() => dialog.gameObject.SetActive(false));
        }
        if (goHome)
        {
            ShowOnly(homeScreen);
        }
    }

    public void OpenStoreDialog()
    {
        OpenDialog(0);
    }

    public void OpenHelpDialog()
    {
        OpenDialog(1);
        helpController.StartManually();
    }

    public void OpenCompletedDialog()
    {
        OpenDialog(2);
    }

    public void OpenBonus3()
    {
        OpenDialog(3);
        moveHandle.StartManually();
    }

    public void CloseBonus3()
    {
        CloseDialog(3, true, false);
    }

    public void OpenFBReplaceDialog()
    {
        OpenDialog(4);
    }

    public void CloseFBReplaceDialog()
    {
        CloseDialog(4, true, false);
    }

    public void CloseFBLogoutDialog()
    {
        CloseDialog(5, true, false);
    }

    public void RewardCoinsDialog(int how_many)
    {
        IAPManager.Instance.OpenCoinDialog(how_many, false);
    }

    /// <summary>
    /// Shows the message for a moment.
    /// </summary>
    public void DisplayAllMessagePanel(string message)
    {
        OpenDialog(7);
        dialogs[7].GetChild(1).GetChild(0).GetComponent<TMP_Text>().text = message;
        CancelInvoke();
        Invoke("HideMessagePanel", 1.5f);
    }

    void HideMessagePanel()
    {
        CloseDialog(7, true, false);
    }

    /// <summary>
    /// Fills the certificate with the player's name and picture and the pack; -1 is the pack just
    /// completed, the one before the current pack.
    /// </summary>
    public void CreateCertificate(int packSeq)
    {
        CalculateCurrentPositions();
        if (packSeq == -1)
        {
            packSeq = current_pack - 1;
        }
        CLASS_PACKS pack = my_packs.packs.Find(p => p.seq == packSeq);
        if (pack == null)
        {
            return;
        }
        tempCertiPackId = packSeq;
        is_pack_completed = false;
        OpenDialog(8);
        Transform certificate = dialogs[8].GetChild(1);
        certificate.Find("TextName").GetComponent<TMP_Text>().text = profileName;
        certificate.Find("ImagePic").GetComponent<Image>().sprite = profilePic;
        certificate.Find("TextPack").GetComponent<TMP_Text>().text = pack.name;
    }

    /// <summary>
    /// Reports one install to the score server.
    /// </summary>
    public IEnumerator Add_Install_Count()
    {
        WWWForm form = new WWWForm();
        form.AddField("platform", Application.platform.ToString());
        UnityWebRequest www = UnityWebRequest.Post("https://www.lannovex.example/sdata/add_install_count.php", form);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
    }
}
