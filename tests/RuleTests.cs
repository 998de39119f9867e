/*
 * Exercises game rules and failure handling through a scripted player. Each test builds a Play
 * from a save made by Play.SaveAt, optionally extended with extra JSON. It then opens a level and
 * drives input through Do, Spell or the Hold helper. Finally it checks scene text, the static
 * Play.G state and the written save file. Because that state is static and shared, each test
 * starts by constructing its own Play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Grid tiles are children of GemsParent named by coordinates such as "1,0", the form the tests
    /// below pass in.
    /// </summary>
    static Transform Tile(string name) => Find("GemsParent").Find(name);
    /// <summary>
    /// The null-conditional access gives null when no clip has played yet, so a sound assertion
    /// then fails on comparison instead of throwing.
    /// </summary>
    static string LastSound => SoundController.Sound.audiosource.lastPlayed?.name;

    /// <summary>Holds the mouse on each tile in turn, without releasing.</summary>
    static void Hold(params string[] tiles)
    {
        // The button stays down across all tiles, so they form one continuous drag that is never
        // released or submitted.
        foreach (var t in tiles)
        {
            // The tile's world position is turned into a screen point before being passed as the
            // mouse position.
            Host.SetMouse(true, Camera.main.WorldToScreenPoint(Tile(t).position));
            for (int i = 0; i < 3; i++) Host.Frame();
        }
    }

    /// <summary>
    /// Covers three outcomes at level 4: letters that spell no word, an extra dictionary word found
    /// twice, and a grid word found twice, after which the level must still be 4.
    /// </summary>
    [Fact]
    public void WordChecks()
    {
        var p = new Play(Play.SaveAt(4));
        p.Open(4);
        // Ensure yields tile names for the letters; mapping them to transforms lets the test check
        // that the tiles still exist after the wrong word.
        var wrong = p.Ensure("AMR").Select(Tile).ToList();
        p.Do("drag " + string.Join(" ", wrong.Select(t => t.name)));
        Assert.Equal("acIncorrect", LastSound);
        Assert.All(wrong, t => Assert.True(t != null));

        var extra = p.Ensure("MAR").Select(Tile).ToList();
        p.Spell("MAR");
        Assert.All(extra, t => Assert.True(t != null));
        // Extra words are stored under the local date written as the upper-case invariant month
        // name, a space, the unpadded day, a comma, a space and the year; the key is rebuilt here
        // the same way.
        var today = DateTime.Now.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture).ToUpper() + " " + DateTime.Now.Day + ", " + DateTime.Now.Year;
        Assert.Equal(new[] { "MAR" }, Play.G.UNUSED_DICT_WORDS[today]);
        Assert.Contains("\"CURRENT_STATE_FOUNDED_UNUSED_WORDS\":[\"MAR\"]", p.SaveFile);
        p.Do("wait 2");
        p.Spell("MAR");
        Assert.Equal("You've already found this extra credit word!", Play.Text("TextMessage"));

        p.Do("wait 2");
        // ARM is spelled twice; only the second attempt must produce the duplicate message.
        p.Spell("ARM");
        p.Do("wait 2");
        p.Spell("ARM");
        Assert.Equal("Word already found.", Play.Text("TextMessage"));
        Assert.Equal(4, Play.G.CURRENT_LEVEL);
    }

    /// <summary>
    /// Tiles 1,0 and 3,2 are not adjacent, so holding across both leaves a single letter in Typing.
    /// </summary>
    [Fact]
    public void SelectionFollowsAdjacentTiles()
    {
        var p = new Play(Play.SaveAt(11));
        p.Open(11);
        Hold("1,0", "3,2");
        Assert.Equal(1, Find("Typing").childCount);
        // Moving back onto 1,1 after 1,2 drops 1,2 from the selection, leaving two letters and
        // only 1,1 tagged Green.
        Hold("1,1", "1,2", "1,1");
        Host.Frame();
        Assert.Equal(2, Find("Typing").childCount);
        Assert.Equal("Green", Tile("1,1").tag);
        Assert.NotEqual("Green", Tile("1,2").tag);
    }

    [Fact]
    public void WildCardWord()
    {
        // With 100 coins, the wild card applied to the third tile of the path and then a drag of
        // the whole path record ARM and leave 90 coins, with wildCardStatus back at 0.
        var p = new Play(Play.SaveAt(4, coins: 100));
        p.Open(4);
        var path = p.Ensure("ARM");
        p.Do("click btnWildCard", "tap " + path[2], "drag " + string.Join(" ", path));
        Assert.Equal(new[] { "ARM" }, Play.G.CURRENT_LEVEL_STATE["4"].CURRENT_STATE_FOUNDED_WORDS);
        Assert.Equal(90, Play.G.REMAINING_HINTS);
        Assert.Equal(0, GridManager.Instance.wildCardStatus);

        new Play(Play.SaveAt(4, coins: 9));
        p.Open(4);
        // With 9 coins the wild card stays inactive and the first dialog opens instead.
        p.Do("click btnWildCard");
        Assert.Equal(0, GridManager.Instance.wildCardStatus);
        Assert.True(Play.G.dialogs[0].gameObject.activeSelf);
    }

    [Fact]
    public void WheelPicksByWeightAndBonusMultipliersRise()
    {
        // String.Replace changes every closing brace, so this extension fits only a save with a
        // single one; NAP is pre-found so that PAN finishes level 5.
        var p = new Play(Play.SaveAt(5).Replace("}", ",\"CURRENT_LEVEL_STATE\":{\"5\":{\"CURRENT_STATE_FOUNDED_WORDS\":[\"NAP\"]}}}"));
        p.Open(5);
        p.Spell("PAN");
        p.Do("wait 3");
        var wheel = Find("FortuneWheelWindow").GetComponent<FortuneWheelManager>();
        // Sector 3 gets probability 1 and every other sector 0, forcing the spin onto the reward
        // that the lucky word is compared against below.
        foreach (var (s, i) in wheel.Sectors.Select((s, i) => (s, i))) s.Probability = i == 3 ? 1 : 0;
        p.Do("click btnSpinWheel", "wait 5.5");
        var seen = new List<string>();
        // Runs up to 1800 frames, 30 seconds at 60 frames each, until CompletedDialog appears,
        // recording each multiplier text only when it changes.
        for (int i = 0; i < 60 * 30 && !Play.Active("CompletedDialog"); i++)
        {
            Host.Frame();
            var m = Play.Text("txtMultiplier");
            if (m != null && (seen.Count == 0 || seen[^1] != m)) seen.Add(m);
        }
        Assert.Equal(Find("WOF_Rewards").GetChild(3).GetChild(0).GetChild(0).GetComponent<TMPro.TMP_Text>().text, Play.Text("TextLuckyWord"));
        var steps = new[] { "X 10", "X 25", "X 50", "X 100", "X 250", "X 500", "X 1000" };
        // Only the shared prefix is compared, so the run may stop at any step; for example, seen
        // holding X 10, X 25, X 50 must match the first three steps.
        Assert.Equal(steps.Take(seen.Count), seen.Take(steps.Length));
        Assert.True(Play.G.SAVED_LEVEL_STATE["5"].IS_COMPLETED);
    }

    [Fact]
    public void TenthLevelEndsTheSectionAndThePack()
    {
        // With 0 coins and PIT pre-found, spelling TIP completes level 10.
        var p = new Play(Play.SaveAt(10, coins: 0).Replace("}", ",\"CURRENT_LEVEL_STATE\":{\"10\":{\"CURRENT_STATE_FOUNDED_WORDS\":[\"PIT\"]}}}"));
        p.Open(10);
        p.Spell("TIP");
        p.Do("wait 5");
        Assert.Equal("LITTLE WORDS", Play.Text("Text_Bonus3SubHeading"));
        p.Do("click btnSpin3", "wait 10");
        // Since coins start at 0, the balance after the spin must land between 40 and 699.
        Assert.InRange(Play.G.REMAINING_HINTS, 40, 699);
        Assert.True(Play.Active("PackScreen"));
        Assert.Equal("First Words", Play.Text("TextPack"));
        Assert.Equal(11, Play.G.LAST_LEVEL);
    }

    [Fact]
    public void LastLevelLeadsToNoMoreLevels()
    {
        // Levels 29 and 30 each start one word short: SMILE completes 29 and BREAD completes 30,
        // after which NO_MORE_LEVELS must be saved.
        var p = new Play(Play.SaveAt(29).Replace("}", ",\"CURRENT_LEVEL_STATE\":{\"29\":{\"CURRENT_STATE_FOUNDED_WORDS\":[\"LIME\",\"MILE\",\"SLIME\"]},\"30\":{\"CURRENT_STATE_FOUNDED_WORDS\":[\"BAD\",\"BED\",\"BEARD\"]}}}"));
        p.Open(29);
        p.Spell("SMILE");
        p.Do("wait 5", "click btnNextLevel", "wait 2");
        p.Spell("BREAD");
        p.Do("wait 5");
        Assert.Contains("\"NO_MORE_LEVELS\":true", p.SaveFile);
        Assert.Equal("FIVE LETTERS", Play.Text("Text_Bonus3SubHeading"));
        p.Do("click btnSpin3", "wait 10");
        Assert.True(Play.Active("PackScreen"));
        p.Do("click ImageCertificate 2");
        Assert.Equal("Word Builders", Play.Text("TextPack"));
    }

    [Fact]
    public void CancelledLogin()
    {
        var p = new Play(Play.SaveAt(1));
        var log = Play.Capture(() => p.Do("click btnSettings", "click btnFBLogin", "wait 2"));
        Assert.Contains("User cancelled login", log);
        Assert.False(FB.IsLoggedIn);
        Assert.Equal("", Play.G.profileName);
    }

    [Fact]
    public void AnotherAccountAsksBeforeReplacingProgress()
    {
        // The server score for the logging-in account differs from the local save, whose
        // LAST_KNOWN_FB_ID names another account, which triggers the replace prompt.
        ContentServer.scores["104729385610274"] = new Score { level_number = "7", total_coins = "900" };
        string save = Play.SaveAt(3, coins: 50).Replace("}", ",\"LAST_KNOWN_FB_ID\":\"999999\"}");
        var p = new Play(save, fbUser: "104729385610274:Bo Day");
        p.Do("click btnSettings", "click btnFBLogin", "click btnSettingsClose", "wait 3");
        Assert.Equal("Level: 7", Play.Text("TextFBLevelReplace"));
        Assert.Equal("Coin: 900", Play.Text("TextFBCoinReplace"));
        // Declining logs the account out and keeps the local level 3.
        p.Do("click btnReplaceNo", "wait 2");
        Assert.False(FB.IsLoggedIn);
        Assert.Equal(3, Play.G.LAST_LEVEL);

        // A fresh run from the same save accepts the replacement, so level, coins and the stored
        // account id all take the server values.
        p = new Play(save, fbUser: "104729385610274:Bo Day");
        p.Do("click btnSettings", "click btnFBLogin", "click btnSettingsClose", "wait 3", "click btnReplaceYes", "wait 3");
        Assert.Equal(7, Play.G.LAST_LEVEL);
        Assert.Equal(900, Play.G.REMAINING_HINTS);
        Assert.Contains("\"LAST_KNOWN_FB_ID\":\"104729385610274\"", p.SaveFile);
    }

    [Fact]
    public void UnreachableServer()
    {
        // With the server unreachable, the request logs a WWW Error and the loaded pack list stays
        // empty.
        var p = new Play(Play.SaveAt(1), offline: true);
        var log = Play.Capture(() => p.Do("key F9", "wait 1"));
        Assert.Contains("WWW Error", log);
        Assert.Empty(Resources.Load<MY_PACKS>("MY_PACKS").packs);
    }

    [Fact]
    public void ASceneThatIsNotThere()
    {
        var p = new Play(Play.SaveAt(1));
        var game = Play.G;
        // Loading the missing Localization scene fails; the same game instance must remain and the
        // fader must not be left active.
        var log = Play.Capture(() => p.Do("click btnLanguage", "wait 3"));
        Assert.Contains("Scene 'Localization' couldn't be loaded", log);
        Assert.Same(game, Play.G);
        Assert.False(Play.Active("Fader"));
    }
}
