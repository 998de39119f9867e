using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>One test a job the game offers, through the player's scene and commands.</summary>
public class JobTests
{
    /// <summary>
    /// Coins are read from the RemainingHints label, the value the save stores as REMAINING_HINTS;
    /// int.Parse throws if the label is missing or not a number.
    /// </summary>
    static int Coins => int.Parse(Play.Text("RemainingHints"));

    [Fact]
    public void OpenTheGame()
    {
        var p = new Play();
        Assert.True(FB.IsInitialized);
        Assert.False(Play.Active("LoadingPanel"));
        Assert.True(Play.Active("HomePageButtons"));
        Assert.True(MusicController.Music.audiosource.isPlaying);
        Assert.Equal("acMenu", MusicController.Music.audiosource.clip.name);
        // With no save file this is a first start, so the bonus panel offers the welcome bonus
        // rather than the daily one.
        Assert.Equal("Welcome Bonus", Play.Text("Text_Bonus3SubHeading"));
    }

    [Fact]
    public void WelcomeAndDailyBonus()
    {
        // The install counter is static and shared by all tests on the one server, so the check
        // compares against the value taken before this start.
        int installs = ContentServer.installs;
        var p = new Play();
        // Spins the bonus wheel and waits for it to stop; any award that leaves coins between 440
        // and 999 passes.
        p.Do("click btnSpin3", "wait 9");
        Assert.InRange(Coins, 440, 999);
        Assert.Contains($"\"REMAINING_HINTS\":{Coins}", p.SaveFile);
        Assert.Equal(installs + 1, ContentServer.installs);
        Assert.False(Play.G.dialogs[3].gameObject.activeSelf);

        // Moves each occurrence of today's date in MM/dd/yyyy form back one day, so the restarted
        // game sees the last login as yesterday and offers the daily bonus.
        File.WriteAllText(Path.Combine(p.Saves, "gamedata.json"), p.SaveFile.Replace(DateTime.UtcNow.ToString("MM/dd/yyyy"), DateTime.UtcNow.AddDays(-1).ToString("MM/dd/yyyy")));
        int before = Coins;
        // Restarts on the same saves folder; the p.Do calls below drive this new game.
        new Play(saves: p.Saves);
        Assert.Equal("Daily Bonus", Play.Text("Text_Bonus3SubHeading"));
        p.Do("click btnSpin3", "wait 9");
        Assert.InRange(Coins - before, 40, 699);
        // A further start on the same day, after the daily bonus was taken, must show no bonus
        // dialog.
        new Play(saves: p.Saves);
        Assert.False(Play.G.dialogs[3].gameObject.activeSelf);
    }

    [Fact]
    public void PacksAndSections()
    {
        // SaveAt writes LAST_LEVEL as the larger of level and lastLevel, here 12. The test expects
        // the first pack's certificate shown and the second pack's "Five Letters" section locked.
        var p = new Play(Play.SaveAt(1, lastLevel: 12));
        p.Do("click btnPlay");
        var rows = Find("PackContent").Cast<Transform>().ToList();
        Assert.Equal(new[] { "First Words", "Word Builders" }, rows.Select(r => r.Find("Header/TextPackName").GetComponent<TMPro.TMP_Text>().text));
        Assert.True(rows[0].Find("Header/ImageCertificate").gameObject.activeSelf);
        Assert.False(rows[1].Find("Header/ImageCertificate").gameObject.activeSelf);
        Assert.Equal("Five Letters", rows[1].Find("Sections/Section2/TextSection").GetComponent<TMPro.TMP_Text>().text);
        Assert.False(rows[1].Find("Sections/Section2/btnSection2").GetComponent<UnityEngine.UI.Button>().interactable);
        p.Do("click btnPackHome", "wait 2");
        // Without a Facebook login, only the logged-out prompt is shown, while share and like stay
        // hidden.
        Assert.Equal(new[] { true, false, false }, new[] { "FBNotLoggedIn", "FBShare", "FBLike" }.Select(Play.Active));

        p.Do("click btnPlay", "click btnSection1 2");
        // The chosen section's first button is level 11. With LAST_LEVEL 12, buttons 11 and 12 are
        // open and 13 and 14 are locked.
        Assert.Equal("11", Find("SectionLevels").GetChild(0).GetChild(0).GetComponent<TMPro.TMP_Text>().text);
        var levels = Find("SectionLevels").Cast<Transform>().Select(b => b.GetComponent<UnityEngine.UI.Button>().interactable).ToList();
        Assert.Equal(new[] { true, true, false, false }, levels.Take(4));
    }

    [Fact]
    public void PlayALevel()
    {
        var p = new Play(Play.SaveAt(2));
        p.Open(2);
        Assert.Equal("Level 2", Play.Text("TextLevel"));
        Assert.Equal(12, Tiles.Count);
        Assert.Equal(new[] { "DOG", "GOD" }, Find("TopMiddle").Cast<Transform>().Select(t => t.name));
        // Captured before spelling so the last check can confirm the tiles used for DOG were
        // removed; if there is no path yet, the list is empty.
        var path = Play.PathOf("DOG") ?? new string[0];
        var before = path.Select(n => Find("GemsParent").Find(n)).ToList();
        p.Spell("DOG");
        // Each letter slot of DOG must have its third child active once the word is found.
        Assert.True(Find("TopMiddle").Find("DOG").Cast<Transform>().All(slot => slot.GetChild(2).gameObject.activeSelf));
        Assert.Contains("\"CURRENT_STATE_FOUNDED_WORDS\":[\"DOG\"]", p.SaveFile);
        Assert.All(before, t => Assert.True(t == null));
    }

    [Fact]
    public void Hint()
    {
        // Starting with 120 coins, the first hint costs 50 (120 to 70) and the second takes 70 to
        // 20. The third, with fewer than 50 left, keeps coins at 20 and opens the first dialog
        // instead.
        var p = new Play(Play.SaveAt(2, coins: 120));
        p.Open(2);
        p.Do("click btnHint");
        Assert.Equal(70, Coins);
        Assert.True(Find("TopMiddle").Find("DOG").GetChild(0).GetChild(1).gameObject.activeSelf);
        // The hint reveals D, the first letter of DOG, and the save records it under that word.
        Assert.Contains("\"CURRENT_STATE_HINTS\":{\"DOG\":\"D\"}", p.SaveFile);
        p.Do("click btnHint", "click btnHint");
        Assert.Equal(20, Coins);
        Assert.True(Play.G.dialogs[0].gameObject.activeSelf);
    }

    [Fact]
    public void Helpers()
    {
        // The helpers are used in turn on one board, so each later step sees the tiles the earlier
        // ones removed or changed.
        var p = new Play(Play.SaveAt(11, coins: 100));
        p.Open(11);
        var gems = Find("GemsParent");
        // References are taken before a helper acts so the check can see the tile gone afterwards.
        var tile = gems.Find("1,1");
        p.Do("click btnSingleHammer", "tap 1,1");
        Assert.True(tile == null);
        Assert.False(GridManager.Instance.isSingleHammerActive);

        string letter = Play.Letter(gems.Find("2,1"));
        // Collects every tile carrying the same letter as tile 2,1; the multiple hammer must
        // remove all of them.
        var same = Tiles.Where(t => Play.Letter(t) == letter).ToList();
        p.Do("click btnMultipleHammer", "tap 2,1");
        Assert.All(same, t => Assert.True(t == null));

        p.Do("click btnWildCard", "tap 3,1");
        Assert.Equal("*", Play.Letter(gems.Find("3,1")));
        p.Do("click btnWildCard");

        var positions = Tiles.ToDictionary(t => t, t => t.position);
        p.Do("click btnSuffle", "wait 1");
        // Passes when at least one tile's position changed after the shuffle.
        Assert.Contains(positions, kv => kv.Key.position != kv.Value);

        var old = Tiles;
        p.Do("click btnMore");
        Assert.True(Play.Active("MoreButtonsPanel"));
        // Replacing with the candy set swaps every board tile for a new one and closes the extra
        // buttons panel; the first new tile uses sprite C004_Up.
        p.Do("click btnReplace", "click btnCandy", "click btnLess", "wait 1");
        Assert.All(old, t => Assert.True(t == null));
        Assert.False(Play.Active("MoreButtonsPanel"));
        Assert.Equal("C004_Up", gems.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);

        var row = Find("MiddlePanel").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.position).ToList();
        // A fixed seed for the engine's random source makes the word jump repeatable, so the
        // row-position check gives the same result on each run.
        UnityEngine.Random.rng = new System.Random(3);
        p.Do("click btnJumpWords", "wait 1");
        Assert.NotEqual(row, Find("MiddlePanel").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.position).ToList());
    }

    [Fact]
    public void FinishALevel()
    {
        // SaveAt's JSON has a single closing brace, so Replace appends a CURRENT_LEVEL_STATE in
        // which level 2 already has DOG found; spelling GOD then finishes the level. Starting at
        // zero coins lets the later check show the wheel paid out.
        var p = new Play(Play.SaveAt(2, coins: 0).Replace("}", ",\"CURRENT_LEVEL_STATE\":{\"2\":{\"CURRENT_STATE_FOUNDED_WORDS\":[\"DOG\"]}}}"));
        p.Open(2);
        p.Spell("GOD");
        p.Do("wait 3");
        Assert.All(Tiles, t => Assert.True(t.GetChild(2).GetChild(0).gameObject.activeSelf));
        Assert.Equal(Vector3.one, Find("FortuneWheelPanel").localScale);
        p.Do("click btnSpinWheel", "wait 20");
        Assert.True(Coins > 0);
        Assert.Equal("Completed!!!", Play.Text("TempCompletedText"));
        // Finishing level 2 sets CURRENT_LEVEL to 3 before the next level is opened.
        Assert.Equal(3, Play.G.CURRENT_LEVEL);
        p.Do("click btnNextLevel", "wait 2");
        Assert.Equal("Level 3", Play.Text("TextLevel"));
        Assert.Equal(new[] { "NET", "TEN" }, Find("TopMiddle").Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void KeepProgress()
    {
        // 300 coins minus one 50-coin hint gives the 250 checked after the restart.
        var p = new Play(Play.SaveAt(2, coins: 300));
        p.Open(2);
        p.Spell("DOG");
        p.Do("click btnHint");
        // Snapshot of each board tile's name and letter, compared with the board that the restart
        // restores.
        var board = Find("GemsParent").Cast<Transform>().ToDictionary(t => t.name, Play.Letter);
        new Play(saves: p.Saves);
        p.Open(2);
        Assert.Equal(250, Coins);
        Assert.Equal(2, Play.G.LAST_LEVEL);
        Assert.True(Find("TopMiddle").Find("DOG").GetChild(0).GetChild(2).gameObject.activeSelf);
        Assert.True(Find("TopMiddle").Find("GOD").GetChild(0).GetChild(1).gameObject.activeSelf);
        // Snapshot entries holding a wildcard are dropped, and the restored board is limited to
        // names found in the snapshot; the two lists, sorted by name, must match.
        Assert.Equal(board.Where(kv => kv.Value != "*").OrderBy(kv => kv.Key), Find("GemsParent").Cast<Transform>().Where(t => board.ContainsKey(t.name)).ToDictionary(t => t.name, Play.Letter).OrderBy(kv => kv.Key));
    }

    [Fact]
    public void SoundAndMusic()
    {
        var p = new Play(Play.SaveAt(1));
        // Turning music and sound off mutes both audio sources; the restart below must keep both
        // muted and show MusicOff in the settings dialog.
        p.Do("click btnSettings", "click btnMusic", "click btnSound");
        Assert.True(MusicController.Music.audiosource.mute);
        Assert.True(SoundController.Sound.audiosource.mute);
        new Play(saves: p.Saves);
        Assert.True(MusicController.Music.audiosource.mute);
        Assert.True(SoundController.Sound.audiosource.mute);
        Assert.True(Play.G.dialogs[6].Find("Panel/MusicOff").gameObject.activeSelf);
        // Toggling music again unmutes it.
        p.Do("click btnSettings", "click btnMusic");
        Assert.False(MusicController.Music.audiosource.mute);
    }

    [Fact]
    public void Store()
    {
        var p = new Play(Play.SaveAt(1, coins: 10));
        // Capture collects the engine log during the attempts. Purchases fail by default, so coins
        // stay at 10, no-ads is not bought, and OnPurchaseFailed is logged.
        var log = Play.Capture(() => p.Do("click btnStore", "click btnBuyCoin1", "click btnBuyNoAds", "wait 3"));
        Assert.Equal("Not for sale", Play.Text("TextPrice1"));
        Assert.Equal(10, Coins);
        Assert.False(Play.G.BOUGHT_ADS);
        Assert.Contains("OnPurchaseFailed", log);
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", Play.Capture(() => IAPManager.Instance.RestorePurchases()));
        // Once the purchase stub approves, coin pack 1 takes coins from 10 to 250, a gain of 240.
        UnityEngine.Purchasing.UnityPurchasing.approvePurchases = true;
        p.Do("click btnBuyCoin1", "wait 3");
        Assert.Equal(250, Coins);
    }

    [Fact]
    public void Facebook()
    {
        // Scores live in the server's shared static dictionary. Removing this user first means the
        // login must create the entry, which then holds the uploaded level 4.
        ContentServer.scores.Remove("3003");
        // The user id comes before the colon and the profile name after it, as the checks on
        // scores["3003"] and profileName show; the login raises coins from 100 to 600.
        var p = new Play(Play.SaveAt(4, coins: 100), fbUser: "3003:Ann Lee");
        p.Do("click btnSettings", "click btnFBLogin", "click btnSettingsClose", "wait 6");
        Assert.Equal("Ann Lee", Play.G.profileName);
        Assert.NotNull(Play.G.profilePic);
        Assert.Equal(600, Coins);
        Assert.Equal("4", ContentServer.scores["3003"].level_number);

        // Like and share each set fb_status on the server, to 1 and then 2, and pay coins: 600 to
        // 1100 for the like, then 1100 to 1350 for the share.
        p.Do("click btnLike", "wait 4");
        Assert.Equal("1", ContentServer.scores["3003"].fb_status);
        Assert.Equal(1100, Coins);
        p.Do("click btnShare", "wait 4");
        Assert.Equal("2", ContentServer.scores["3003"].fb_status);
        Assert.Equal(1350, Coins);
        p.Do("click btnInvite");
        Assert.Single(FB.requests);

        p.Do("click btnSettings", "click btnFBLogout", "click btnLogoutYes", "click btnSettingsClose", "wait 2");
        Assert.False(FB.IsLoggedIn);
        // After logout, either the logged-out prompt or the like panel is accepted.
        Assert.True(Play.Active("FBNotLoggedIn") || Play.Active("FBLike"));
    }

    [Fact]
    public void Dictionary()
    {
        var p = new Play(Play.SaveAt(1));
        p.Do("click btnDictionary");
        // The show output quotes each displayed string, which the checks below look for.
        var shown = p.Do("show ParentDictionary");
        Assert.Equal(Vector3.one, Find("ParentDictionaryPanel").localScale);
        foreach (var text in new[] { "Etynomology 1", "Etynomology 2", "Noun", "Verb", "A railway carriage.", "Sense Of: vehicle", "Automobile", "Wagon", "Antonym(s)", "Walk" })
            Assert.Contains("\"" + text + "\"", shown);
        p.Do("click btnDictionaryClose");
        Assert.Equal(0, Find("ParentDictionary").childCount);
        // Caching the car entry under "auto" gives OpenDictionary data for that word; the heading
        // must show the word that was asked for.
        Resources.cache["Dictionary/auto"] = Resources.Load<MY_DICT>("Dictionary/car");
        Find("GameControl").GetComponent<DictionaryManager>().OpenDictionary("auto");
        Assert.Equal("auto", Text("MainDictWord"));
    }

    [Fact]
    public void Help()
    {
        var p = new Play(Play.SaveAt(1));
        // Calls PlayLevel directly instead of Open, because Open closes the help that this test
        // checks.
        Play.G.PlayLevel(1);
        p.Do("wait 1");
        Assert.True(Play.G.dialogs[1].gameObject.activeSelf);
        p.Do("wait 2");
        // Two seconds later, the moving hand sits exactly on child 6 of SuffleGems.
        Assert.Equal(Find("SuffleGems").GetChild(6).position, Find("MovingHand").position);
    }

    [Fact]
    public void LevelMenu()
    {
        var p = new Play(Play.SaveAt(3));
        Assert.Equal("1. Kinder Garden", Play.Text("SectionHeading"));
        var buttons = GameObjectSearcher.Instance.actors.Select(a => a.GetComponent<UnityEngine.UI.Button>()).ToList();
        // With current level 3, the first three level buttons are open and the fourth is locked.
        Assert.Equal(new[] { true, true, true, false }, buttons.Take(4).Select(b => b.interactable));
        // Do returns each command's output; a click on an inactive button returns this message
        // instead of acting.
        Assert.Equal("no active button btnNextSection", p.Do("click btnNextSection"));
        p.Do("click btnMenuNextPage");
        Assert.Equal("2. Class 1", Play.Text("SectionHeading"));
        p.Do("click btnMenuPrevPage", "click btnMenuLevel2");
        Assert.Equal(new[] { "D", "G", "O" }, Find("PopupWordPanel").Cast<Transform>().Select(t => t.GetChild(0).GetComponent<UnityEngine.UI.Text>().text));
        p.Do("click btnPopupClose", "wait 1");
        // After closing, the popup's height must match the bottom holder's to 2 decimal places.
        Assert.Equal(Find("PopupHolderBottom").position.y, Find("GamePopup").position.y, 2);
        var before = Play.G;
        p.Do("click btnMenuLevel3", "click btnPopupPlay", "wait 2");
        // Playing from the popup gives a different GameControlScript instance, now at level 3.
        Assert.NotSame(before, Play.G);
        Assert.Equal(3, Play.G.CURRENT_LEVEL);

        // A level-26 save with LEVEL_COMPLETED appended through the single closing brace. Button
        // 26 (index 25) starts locked with the next-section button shown; after paging, the
        // next-section click opens it and shows page 2 and the second section.
        p = new Play(Play.SaveAt(26).Replace("}", ",\"LEVEL_COMPLETED\":true}"));
        Assert.False(GameObjectSearcher.Instance.actors[25].GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Equal(Vector3.one, Find("btnNextSection").localScale);
        p.Do("click btnMenuNextPage", "click btnMenuPrevPage", "click btnNextSection");
        Assert.True(GameObjectSearcher.Instance.actors[25].GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.True(Find("Page2").gameObject.activeSelf);
        Assert.Equal("2. Class 1", Play.Text("SectionHeading"));
    }

    [Fact]
    public void Import()
    {
        var p = new Play(Play.SaveAt(1));
        // The three import keys are followed by checks that read back the MY_DB, MY_PACKS and
        // MY_WORDS resources and the car dictionary.
        p.Do("key F8", "key F9", "key F10");
        var db = Resources.Load<MY_DB>("MY_DB");
        Assert.Equal(new[] { "CAT", "DOG", "STOP" }, db.levels.Select(l => l.characters));
        Assert.Equal(new[] { 1, 2, 3 }, db.levels.Select(l => l.seq));
        Assert.Equal(new[] { "CAT", "ACT" }, db.levels[0].level_details.words);
        Assert.Equal(new[] { "DOG" }, db.levels[1].level_details.words);
        var packs = Resources.Load<MY_PACKS>("MY_PACKS").packs;
        Assert.Equal(new[] { "Little Words", "Four Letters", "Five Letters" }, packs.SelectMany(k => k.sections).Select(s => s.name));
        Assert.Equal(new[] { 1, 2, 3 }, packs.SelectMany(k => k.sections).Select(s => s.seq));
        // The imported word list is lower case and in alphabetical order.
        Assert.Equal(new[] { "act", "art", "cat", "dog", "spot", "stop" }, Resources.Load<MY_WORDS>("MY_WORDS").words);
        var dict = Resources.Load<MY_DICT>("Dictionary/car");
        Assert.Equal(new[] { "Noun", "Noun" }, dict.etynomoly[0].pos.Select(x => x.pos_name));
        Assert.Equal(new[] { "A wheeled vehicle." }, dict.etynomoly[0].pos[1].definations);
        Assert.Equal(new[] { "walk" }, dict.etynomoly[1].pos[1].antonyms);
    }

    [Fact]
    public void ScreenHelpers()
    {
        var p = new Play(Play.SaveAt(2));
        // At the default screen size, the IPHONE_X object is hidden at zero scale.
        Assert.Equal(Vector3.zero, Find("IPHONE_X").localScale);
        Assert.Contains("FPS: 60", GUI.Labels);
        Assert.NotEqual(0f, Find("Canvas").Find("LoadingPanel/LoadingCircle").eulerAngles.z);
        p.Open(2);
        p.Spell("DOG");
        // Spelling a word leaves at least one active ParticleSystemAutoDestroy; two seconds later,
        // none is active.
        Assert.Contains(Host.All<ParticleSystemAutoDestroy>(), c => c.gameObject.activeInHierarchy);
        p.Do("wait 2");
        Assert.DoesNotContain(Host.All<ParticleSystemAutoDestroy>(), c => c.gameObject.activeInHierarchy);
        p.Do("click btnVirtualParent");
        // The first click shows the middle two of the four virtual children; the second click
        // hides all of them.
        Assert.Equal(new[] { false, true, true, false }, Find("VirtualChildren").Cast<Transform>().Select(t => t.gameObject.activeSelf));
        p.Do("click btnVirtualParent");
        Assert.All(Find("VirtualChildren").Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));

        // GAME_SCREEN sets a 1125x2436 screen for the next start, and the finally clears it so
        // later tests get the default screen.
        Environment.SetEnvironmentVariable("GAME_SCREEN", "1125x2436");
        try
        {
            new Play(Play.SaveAt(1));
            Assert.Equal(Vector3.one, Find("IPHONE_X").localScale);
            // At that size, HintsPanel must sit at height 1750 to one decimal place.
            Assert.Equal(1750, Find("HintsPanel").position.y, 1);
        }
        finally { Environment.SetEnvironmentVariable("GAME_SCREEN", null); }
    }
}
