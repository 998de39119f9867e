/*
 * Connects the game to the Facebook SDK and keeps the player's level and coin count in step with a
 * remote score service keyed by the Facebook user id. Start shows a loading panel and schedules
 * LateStart, which initializes the SDK. InitCallback, AuthCallback and the public login and logout
 * methods all end in the DealWithFBMenus coroutine. That coroutine toggles the login panels,
 * fetches the profile name and picture, and starts GetMyScore, whose branch is chosen by the
 * scoreType field it sets. Progress, profile data and dialogs live on GameControlScript.instance,
 * which both sides read and write, and like and share actions report a status to the service and
 * grant coins.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FacebookScript : MonoBehaviour
{

    /// <summary>
    /// Panels swapped by login and like state in DealWithFBMenus and Update_FB_status.
    /// </summary>
    public GameObject UIFBNotLoggedIn;
    public GameObject FB_amount_panel;

    public GameObject UIFBIsLoggedInShare;
    public GameObject UIFBIsLoggedInLike;

    public GameObject SettingsLogIn;
    public GameObject loadingPanel;
    public GameObject homePageButtons;
    public GameObject FB_CenterLogin;

    private static FacebookScript _instance;

    /// <summary>
    /// Read permissions requested by LogInButton.
    /// </summary>
    List<string> perms = new List<string>() { "public_profile", "user_friends" };

    List<System.Object> scoresList = null;
    public GameObject ScoreEntryPanel;
    public GameObject ScoreScrollList;

    /// <summary>
    /// Taken from the current access token after login; Add_Score_To_Facebook sends nothing while
    /// it is null or empty.
    /// </summary>
    public string fb_user_id;

    /// <summary>
    /// Chooses how GetMyScore uses the server's data. 1 means a different account than
    /// LAST_KNOWN_FB_ID logged in, so the player is asked before anything is replaced; 2 means that
    /// replacement was confirmed, so local progress is overwritten; 3 means the same or no previous
    /// account, so the higher level is kept. It stays -1 until DealWithFBMenus sets it.
    /// </summary>
    int scoreType = -1;

    /// <summary>
    /// Set when the like page is opened and consumed by OnApplicationFocus, so the like status is
    /// sent once the app regains focus.
    /// </summary>
    bool fb_like_called = false;

    /// <summary>
    /// Last level and coin count known to be on the server; Add_Score_To_Facebook uploads only
    /// levels above myFBScore.
    /// </summary>
    public int myFBScore;
    public int myFBCoins = 0;

    /// <summary>
    /// Returns the registered instance, creating a new GameObject with this component when none
    /// exists; LateStart registers the scene object as the instance.
    /// </summary>
    public static FacebookScript Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("_FACEBOOK_MANAGER_");
                _instance = go.AddComponent<FacebookScript>();
            }
            return _instance;
        }
    }

    void Start()
    {
        homePageButtons.SetActive(false);
        loadingPanel.SetActive(true);
        // LateStart runs after a 0.05 second delay rather than inside Start.
        Invoke("LateStart", 0.05f);
        // A non-empty LAST_KNOWN_FB_ID hides FB_amount_panel, so GameControlScript.instance must
        // already exist when Start runs.
        if (GameControlScript.instance.LAST_KNOWN_FB_ID != string.Empty)
        {
            FB_amount_panel.SetActive(false);
        }
    }
    void LateStart()
    {
        // Registers this scene object so that Instance does not create a new one.
        _instance = this;

        // Before initialization, InitCallback drives the UI through DealWithFBMenus. When the SDK
        // is already initialized, no callback comes, so the else branch shows the home buttons and
        // hides the loading panel itself.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {

            FB.ActivateApp();
            if (!homePageButtons.activeInHierarchy)
            {
                homePageButtons.SetActive(true);
                StartCoroutine(AnimationManager.Instance.EnableScreen(GameControlScript.instance.homeScreen.transform));
            }
            loadingPanel.SetActive(false);
        }


        // The cached server values are zeroed here; GetMyScore fills them in after login.
        myFBScore = 0;
        myFBCoins = 0;
        FB_CenterLogin.SetActive(false);
    }
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }

        if (FB.IsLoggedIn)
        {
            StartCoroutine(DealWithFBMenus(true));
            Debug.Log("FB Logged In");
        }
        else
        {
            StartCoroutine(DealWithFBMenus(false));
        }
    }
    /// <summary>
    /// The SDK passes false when it covers the game; timeScale 0 freezes time-based updates until
    /// it passes true again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Only the login state is checked, not the result object, so a cancelled or a failed login
    /// both take the logged-out branch.
    /// </summary>
    void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            fb_user_id = aToken.UserId;

            StartCoroutine(DealWithFBMenus(true));
        }
        else
        {
            StartCoroutine(DealWithFBMenus(false));

            Debug.Log("User cancelled login");
        }
    }

    /// <summary>
    /// Shared end point of init, login, logout and the replace-dialog choices. isLoggedIn picks
    /// which panels show; forceReset marks that the player accepted a different account, which
    /// turns the score sync into a full overwrite.
    /// </summary>
    IEnumerator DealWithFBMenus(bool isLoggedIn, bool forceReset = false)
    {
        // Waits one second before reading the access token.
        yield return new WaitForSeconds(1f);
        if (isLoggedIn)
        {
            Facebook.Unity.AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            fb_user_id = aToken.UserId;
            //We need to check if the LAST_KNOWN_FB_ID is same if it is 
            // old then we need to show a warning
            // else just proceed
            if (GameControlScript.instance.LAST_KNOWN_FB_ID.Length > 5 &&
                GameControlScript.instance.LAST_KNOWN_FB_ID != fb_user_id && !forceReset)
            {
                scoreType = 1;
                // GetMyScore is started, not awaited, so it runs alongside the profile requests
                // below.
                StartCoroutine(GetMyScore());
            }
            else
            {
                if (forceReset)
                {
                    scoreType = 2;
                }
                else
                {
                    scoreType = 3;
                }
                StartCoroutine(GetMyScore());
                SettingsLogIn.SetActive(true);
            }
            UIFBNotLoggedIn.SetActive(false);
            FB.API("/me?fields=id,first_name,last_name,gender,email", HttpMethod.GET, graphCallback);
            // Profile picture request
            FB.API("/me/picture?g&width=256&height=256&redirect=false", Facebook.Unity.HttpMethod.GET,
                pictureResult =>
                {
                    var dict = Json.Deserialize(pictureResult.RawResult) as Dictionary<string, object>;
                    var data = dict["data"] as Dictionary<string, object>;
                    var imageUrl = data["url"] as string;
                    StartCoroutine(SetImage(imageUrl));
                }
                );

            UIFBIsLoggedInShare.SetActive(true);
            UIFBIsLoggedInLike.SetActive(false);
            SettingsLogIn.SetActive(false);
            UIFBNotLoggedIn.SetActive(false);
            yield return new WaitForSeconds(3f);
        }
        else
        {
            UIFBIsLoggedInShare.SetActive(false);
            UIFBIsLoggedInLike.SetActive(false);
            SettingsLogIn.SetActive(false);
            UIFBNotLoggedIn.SetActive(true);

        }

        // GetInt returns 0 when FB_LIKED was never stored. Until a like is recorded, the like
        // prompt therefore replaces whichever panel the branches above chose, logged in or not.
        if (PlayerPrefs.GetInt("FB_LIKED") == 0)
        {
            UIFBIsLoggedInShare.SetActive(false);
            UIFBIsLoggedInLike.SetActive(true);
            SettingsLogIn.SetActive(false);
            UIFBNotLoggedIn.SetActive(false);
        }
        yield return new WaitForSeconds(0.25f);
        // The rest runs for both states: it reveals the hints panel, shows the home buttons with
        // their animation if they are hidden, and drops the loading panel.
        GameObject.Find("HintsPanel").transform.localScale = Vector3.one;
        if (!homePageButtons.activeInHierarchy)
        {
            homePageButtons.SetActive(true);
            StartCoroutine(AnimationManager.Instance.EnableScreen(GameControlScript.instance.homeScreen.transform));
        }
        loadingPanel.SetActive(false);

        // An open dialogs[8] is rebuilt with -1 here; SetImage rebuilds it again with the picture
        // once it has downloaded.
        if (GameControlScript.instance.dialogs[8].gameObject.activeInHierarchy)
        {
            GameControlScript.instance.CreateCertificate(-1);
        }
        if (!GameControlScript.instance.FIRST_LOAD)
        {
            GameControlScript.instance.OpenBonus3();
        }
        yield return null;

    }


    /// <summary>
    /// Builds profileName as the first name, a space, then the last name. A missing first name
    /// leaves a leading space, and a missing last name adds nothing.
    /// </summary>
    void graphCallback(IGraphResult result)
    {
        GameControlScript.instance.profileName = string.Empty;
        string name;
        if (Utilities.TryGetValue(result.ResultDictionary, "first_name", out name))
        {
            GameControlScript.instance.profileName += name;
        }

        string lname;
        if (Utilities.TryGetValue(result.ResultDictionary, "last_name", out lname))
        {
            GameControlScript.instance.profileName += " " + lname;
        }
    }

    /// <summary>
    /// Call this when the login is confirmed
    /// to set the flag and reinitialize the scores
    /// </summary>
    public void LoggedInWithNewFB_ID()
    {
        // A forceReset of true makes DealWithFBMenus choose scoreType 2, so GetMyScore overwrites
        // local progress with the server's.
        StartCoroutine(DealWithFBMenus(true, true));
    }


    /// <summary>
    /// Call this to turn off the flag
    /// and log out
    /// </summary>
    public void DontLogInWithNewFB_ID()
    {
        // Logs out and rebuilds the panels as logged out, then closes the replace dialog; local
        // progress is left untouched.
        FB.LogOut();
        StartCoroutine(DealWithFBMenus(false, false));
        GameControlScript.instance.CloseFBReplaceDialog();
    }

    public void LogInButton()
    {
        // The result arrives in AuthCallback.
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }
    public void LogOutButton()
    {
        FB.LogOut();
        StartCoroutine(DealWithFBMenus(false));
        GameControlScript.instance.CloseFBLogoutDialog();
        Debug.Log("User logged out");
    }


    public void AppInvite()
    {
        FB.AppRequest(
            "Hey! Come and play this awesome game!",
             null,
             null,
             null,
             null,
             string.Empty,
             "Game Invite",
             null
         );
    }

    public void FacebookAppRequest()
    {
    }

    public void FB_Like()
    {
        fb_like_called = true;
        // Marks the like so that OnApplicationFocus can report it after the external page returns
        // control.
        Application.OpenURL("https://www.facebook.com/examplegamepage/");
    }

    void OnApplicationFocus(bool focus)
    {
        // The flag is cleared before reporting, so each FB_Like call sends status 1 at most once.
        if (focus && fb_like_called)
        {
            fb_like_called = false;
            StartCoroutine(Update_FB_status(1));
        }
    }
    public void ShareFacebook()
    {
        FB.ShareLink(new Uri("http://www.lannovex.example/wu/sharefb.php"),
                   string.Empty,
                   string.Empty,
                   null, ShareCallback);
    }

    /// <summary>
    /// Only a share that is neither cancelled nor errored and has a non-empty raw result sends
    /// status 2 and earns its reward.
    /// </summary>
    void ShareCallback(IResult result)
    {
        if (result.Cancelled)
        {
            Debug.Log("Share Cancelled");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Error on share!");
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            StartCoroutine(Update_FB_status(2));
            Debug.Log("Success on share");
        }
    }


    IEnumerator LoadImage(string urlString, Image img)
    {
        WWW url = new WWW(urlString);
        Texture2D textFb = new Texture2D(128, 128, TextureFormat.DXT1, false);
        yield return url;
        url.LoadImageIntoTexture(textFb);
        Rect rec = new Rect(0, 0, textFb.width, textFb.height);
        img.GetComponent<Image>().sprite = Sprite.Create(textFb, rec, new Vector2(0, 0), 0.01f);
    }

    IEnumerator SetImage(string urlString)
    {
        WWW url = new WWW(urlString);
        // The initial size is replaced, because LoadImageIntoTexture resizes the texture to the
        // downloaded image; that is why the sprite rect reads the width and height back.
        Texture2D textFb = new Texture2D(256, 256, TextureFormat.DXT1, false);
        yield return url;
        url.LoadImageIntoTexture(textFb);
        Rect rec = new Rect(0, 0, textFb.width, textFb.height);
        // Pivot at the bottom-left corner, with 0.01 pixels per unit.
        GameControlScript.instance.profilePic = Sprite.Create(textFb, rec, new Vector2(0, 0), 0.01f);
        // An open certificate dialog is rebuilt so it picks up the new picture.
        if (GameControlScript.instance.dialogs[8].gameObject.activeInHierarchy)
        {
            GameControlScript.instance.CreateCertificate(GameControlScript.instance.tempCertiPackId);
        }
    }


    public IEnumerator GetMyScore()
    {
        string url = "https://www.lannovex.example/sdata/get_score.php?user_id=" + fb_user_id;
        WWW scoresData = new WWW(url);
        yield return scoresData;
        int fb_status = 0;
        // A length of 2 or less, such as an empty '[]' array or an empty response, counts as no
        // record, and local progress is uploaded instead.
        if (scoresData.text.Length > 2)
        {
            JsonData scoreData = JsonMapper.ToObject(scoresData.text);

            if (scoreData.Count > 0)
            {
                // Only the first row is read, and its level_number, total_coins and fb_status must
                // parse as integers.
                myFBScore = int.Parse(scoreData[0]["level_number"].ToString());
                myFBCoins = int.Parse(scoreData[0]["total_coins"].ToString());
                fb_status = int.Parse(scoreData[0]["fb_status"].ToString());
            }
            else
            {
                // Data that parses but holds no rows counts as a new player and grants 500 coins.
                GameControlScript.instance.RewardCoinsDialog(500);
                myFBScore = 0;
                myFBCoins = 0;
            }


            // For a different account, the replace dialog shows the server's level and coins and
            // waits for LoggedInWithNewFB_ID or DontLogInWithNewFB_ID.
            if (scoreType == 1)
            {
                GameControlScript.instance.OpenFBReplaceDialog();
                GameObject.Find("TextFBLevelReplace").GetComponent<TMP_Text>().text = "Level: " + myFBScore;
                GameObject.Find("TextFBCoinReplace").GetComponent<TMP_Text>().text = "Coin: " + myFBCoins;
            }
            else
            {
                if (scoreType == 2)
                {


                    // Local progress is reset, then replaced by the server's level, its coins and
                    // the new id; Save followed by Load applies the values.
                    GameControlScript.instance.ResetManually();

                    GameControlScript.instance.LAST_LEVEL = myFBScore;
                    GameControlScript.instance.CURRENT_LEVEL = myFBScore;
                    GameControlScript.instance.REMAINING_HINTS = myFBCoins;

                    GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text = myFBCoins.ToString();
                    GameControlScript.instance.LAST_KNOWN_FB_ID = fb_user_id;
                    GameControlScript.instance.Save();
                    GameControlScript.instance.Load();
                    GameControlScript.instance.CloseFBReplaceDialog();
                }
                else if (scoreType == 3)
                {
                    // The higher level wins. A server level of 12 over a local 8 adopts 12 with
                    // the server's coins; a local 15 over a server 12 uploads 15 with the local
                    // coins; equal levels change nothing.
                    if (myFBScore > GameControlScript.instance.LAST_LEVEL)
                    {
                        GameControlScript.instance.LAST_LEVEL = myFBScore;
                        GameControlScript.instance.CURRENT_LEVEL = myFBScore;
                        GameControlScript.instance.REMAINING_HINTS = myFBCoins;

                        GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text = myFBCoins.ToString();
                        GameControlScript.instance.LAST_KNOWN_FB_ID = fb_user_id;
                        GameControlScript.instance.Save();
                        GameControlScript.instance.Load();
                    }
                    else if (GameControlScript.instance.LAST_LEVEL > myFBScore)
                    {
                        StartCoroutine(Add_Score_To_Facebook(GameControlScript.instance.LAST_LEVEL,
                            GameControlScript.instance.REMAINING_HINTS));
                    }
                }
                // The cache now mirrors local progress, so the next upload happens only after the
                // player passes this level.
                myFBScore = GameControlScript.instance.LAST_LEVEL;
                myFBCoins = GameControlScript.instance.REMAINING_HINTS;
            }
        }
        else
        {
            // Zeroing the cache lets the upload below pass its level check whenever the local
            // level is above 0.
            myFBScore = 0;
            myFBCoins = 0;

            StartCoroutine(Add_Score_To_Facebook(GameControlScript.instance.LAST_LEVEL,
                        GameControlScript.instance.REMAINING_HINTS));

            Debug.Log("Error fetching score");
        }
    }


    public IEnumerator Add_Score_To_Facebook(int level, int coins)
    {
        print("FB ID ::" + fb_user_id + "::");
        // The upload runs only for progress above the cached server level and only with a known
        // user id. For example, with 10 cached, level 10 is skipped and level 11 is sent.
        if (level > myFBScore && !string.IsNullOrEmpty(fb_user_id))
        {
            WWWForm form = new WWWForm();
            form.AddField("user_id", fb_user_id);
            form.AddField("level_number", level);
            form.AddField("total_coins", coins);
            UnityWebRequest www = UnityWebRequest.Post("https://www.lannovex.example/sdata/set_score.php", form);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                // The cache moves only on success, so a failed upload leaves the old level cached
                // and a later call with a higher level posts again.
                myFBScore = level;
                myFBCoins = coins;
                Debug.Log("Form upload complete!");
            }
        }
    }

    /// <summary>
    /// Reports a like (1) or a share (2) for the user; a network or HTTP error changes nothing and
    /// grants no reward.
    /// </summary>
    public IEnumerator Update_FB_status(int status)
    {
        //User_Id is FB_USER_ID
        WWWForm form = new WWWForm();
        form.AddField("user_id", fb_user_id);
        form.AddField("fb_status", status);
        UnityWebRequest www = UnityWebRequest.Post("https://www.lannovex.example/sdata/update_fb_status.php", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            UIFBNotLoggedIn.SetActive(false);
            // For a like, the share prompt returns only for logged-in players, FB_LIKED stops
            // DealWithFBMenus from showing the like prompt again, and 500 coins are granted.
            if (status == 1)
            {
                if (FB.IsLoggedIn)
                {
                    UIFBIsLoggedInShare.SetActive(true);
                    UIFBNotLoggedIn.SetActive(false);
                }
                else
                {
                    UIFBIsLoggedInShare.SetActive(false);
                    UIFBNotLoggedIn.SetActive(true);
                }
                UIFBIsLoggedInLike.SetActive(false);
                PlayerPrefs.SetInt("FB_LIKED", 1);
                GameControlScript.instance.RewardCoinsDialog(500);
            }
            else if (status == 2)
            {
                // For a share, both prompts are hidden and 250 coins are granted.
                UIFBIsLoggedInShare.SetActive(false);
                UIFBIsLoggedInLike.SetActive(false);
                GameControlScript.instance.RewardCoinsDialog(250);
            }
        }

    }


}
