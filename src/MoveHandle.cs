/*
 * Runs a three-reel bonus slot in the UI. StartManually sets the subheading for the context,
 * rebuilds each reel with 20 number tiles, and stores the first row's digits, which become the
 * reward. Spin chains the reels: each reel's tween completion starts the next, and the last one
 * schedules RewardSpinAmount. RewardSpinAmount shows the amount and flies a coin image to the
 * diamond image, then AddCoins credits REMAINING_HINTS, saves, and resets the dialog. The last_n
 * fields carry the digits between these steps, so StartManually must run before Spin.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using System;

public class MoveHandle : MonoBehaviour
{
    public GameObject slot1;
    public GameObject slot2;
    public GameObject slot3;
    public GameObject spinnerNumberTile;
    public Transform canvas;
    public Transform spin3Button;

    /// <summary>
    /// Digits of tile row 0, written by StartManually and read by RewardSpinAmount. n3 is the
    /// hundreds digit, n2 the tens and n1 the units.
    /// </summary>
    private int last_n1;
    private int last_n2;
    private int last_n3;
    /// <summary>
    /// Prepares the bonus reels. The subheading reads the current section's name during play,
    /// "Welcome Bonus" while FIRST_LOAD is false, and "Daily Bonus" otherwise.
    /// </summary>
    public void StartManually()
    {
        SoundController.Sound.audiosource.PlayOneShot (SoundController.Sound.acSectionCompleted);

        if (GameControlScript.instance.gameScreen.activeInHierarchy)
        {
            // Ten levels per section, counted from 1. For example, level 23 gives 22 / 10 + 1 = 3,
            // which matches the section whose seq is 2.
            int SECTION_NO = (GameControlScript.instance.CURRENT_LEVEL - 1) / 10 + 1;
            foreach (CLASS_PACKS b in GameControlScript.instance.my_packs.packs)
            {
                foreach (CLASS_SECTIONS section in b.sections)
                {
                    if (section.seq == SECTION_NO - 1)
                    {
                        GameObject.Find ("Text_Bonus3SubHeading").transform.GetChild (0).gameObject.SetActive (true);
                        GameObject.Find ("Text_Bonus3SubHeading").GetComponent<TMP_Text>().text = section.name.ToUpper();
                    }
                }
            }
        }
        else
        {
            // A false FIRST_LOAD marks the first bonus, so the Add_Install_Count coroutine is also
            // started.
            if (!GameControlScript.instance.FIRST_LOAD)
            {
                GameObject.Find ("Text_Bonus3SubHeading").transform.GetChild (0).gameObject.SetActive (false);
                GameObject.Find ("Text_Bonus3SubHeading").GetComponent<TMP_Text>().text = "Welcome Bonus" ;
                StartCoroutine (GameControlScript.instance.Add_Install_Count ());
            }
            else
            {
                GameObject.Find ("Text_Bonus3SubHeading").transform.GetChild (0).gameObject.SetActive (false);
                GameObject.Find ("Text_Bonus3SubHeading").GetComponent<TMP_Text>().text = "Daily Bonus";
            }
        }

        // Clears the previous tiles so each reel is refilled from empty.
        foreach (Transform numberSlot1 in slot1.transform)
        {
            GameObject.Destroy(numberSlot1.gameObject);
        }

        foreach (Transform numberSlot2 in slot2.transform)
        {
            GameObject.Destroy(numberSlot2.gameObject);
        }

        foreach (Transform numberSlot3 in slot3.transform)
        {
            GameObject.Destroy(numberSlot3.gameObject);
        }

        // Zero-duration tweens put each reel back at its top position (y 1612) before new tiles
        // are added.
        slot1.transform.DOLocalMove(new Vector3(105, 1612, 0), 0);
        slot2.transform.DOLocalMove(new Vector3(0, 1612, 0), 0);
        slot3.transform.DOLocalMove(new Vector3(-105, 1612, 0), 0);

        // Tiles are random 0-9 because the int Range excludes its upper bound. Tile 19 is forced
        // to 7-7-7, and tile 0 holds the rewarded digits.
        for (int i = 0; i < 20; i++)
        {
            int n1 = UnityEngine.Random.Range(0, 10);
            int n2 = UnityEngine.Random.Range(0, 10);
            int n3 = UnityEngine.Random.Range(0, 10);

            if (i == 19)
            {
                n1 = 7;
                n2 = 7;
                n3 = 7;
            }

            if (i == 0)
            {
                // The tens digit is 4-9, so every reward is at least 40.
                n2 = UnityEngine.Random.Range(4, 10);

                // On the first bonus the hundreds digit is also 4-9, so the minimum reward is 4,
                // 4, 0 → 440. The flag is set and saved here, so later bonuses use GetLastRandom.
                if (!GameControlScript.instance.FIRST_LOAD)
                {
                    GameControlScript.instance.FIRST_LOAD = true;
                    GameControlScript.instance.Save();

                    n3 = UnityEngine.Random.Range(4, 10);
                }
                else
                {
                    n3 = GetLastRandom();
                }

                last_n1 = n1;
                last_n2 = n2;
                last_n3 = n3;
            }

            GameObject numberSlot1 = Instantiate(spinnerNumberTile);
            numberSlot1.transform.SetParent(slot1.transform);
            numberSlot1.transform.GetChild(1).GetComponent<TMP_Text>().text = n1.ToString();
            numberSlot1.transform.localScale = new Vector3(1, 1, 1);

            GameObject numberSlot2 = Instantiate(spinnerNumberTile);
            numberSlot2.transform.SetParent(slot2.transform);
            numberSlot2.transform.GetChild(1).GetComponent<TMP_Text>().text = n2.ToString();
            numberSlot2.transform.localScale = new Vector3(1, 1, 1);

            GameObject numberSlot3 = Instantiate(spinnerNumberTile);
            numberSlot3.transform.SetParent(slot3.transform);
            numberSlot3.transform.GetChild(1).GetComponent<TMP_Text>().text = n3.ToString();
            numberSlot3.transform.localScale = new Vector3(1, 1, 1);

            spin3Button.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Weighted hundreds digit for later bonuses. Range(1, 999) gives 1-998, which maps 1-100 → 0,
    /// 101-300 → 1, 301-500 → 2, 501-600 → 3, 601-800 → 4, 801-900 → 5 and 901-998 → 6. For
    /// example, rnd 650 returns 4, so the reward is in the 4xx range.
    /// </summary>
    int GetLastRandom()
    {
        int rnd = UnityEngine.Random.Range(1, 999);
        if(rnd > 900)
        {
            return 6;
        }
        else if(rnd > 800)
        {
            return 5;
        }
        else if (rnd > 600)
        {
            return 4;
        }
        else if (rnd > 500)
        {
            return 3;
        }
        else if (rnd > 300)
        {
            return 2;
        }
        else if (rnd > 100)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Each reel falls from y 1612 to -1612. Reels take 2, 1.75 and 1.5 s in turn, so the spin
    /// lasts about 5.25 s before the 0.5 s reward delay.
    /// </summary>
    public void Spin()
    {
        spin3Button.gameObject.SetActive(false);
        slot1.transform.DOLocalMove(new Vector3(105, -1612, 0), 2f).SetEase(Ease.InOutBack, 0.5f).OnComplete(delegate ()
        {
            Slot2();
        });
    }

    void Slot2()
    {
        SoundController.Sound.audiosource.PlayOneShot (SoundController.Sound.acWofLast);
        slot2.transform.DOLocalMove(new Vector3(0, -1612, 0), 1.75f).SetDelay(0).SetEase(Ease.InOutBack, 0.5f).OnComplete(delegate ()
        {
            Slot3();
        });


    }

    void Slot3()
    {
        SoundController.Sound.audiosource.PlayOneShot (SoundController.Sound.acWofLast);
        slot3.transform.DOLocalMove(new Vector3(-105, -1612, 0), 1.5f).SetDelay(0).SetEase(Ease.InOutBack, 0.5f).OnComplete(delegate ()
        {
            SoundController.Sound.audiosource.PlayOneShot (SoundController.Sound.acWofLast);
            // Invoke finds the method by its name string, so renaming RewardSpinAmount means
            // updating this string.
            Invoke ("RewardSpinAmount", 0.5f);

        });
    }

    void RewardSpinAmount()
    {
        GameObject.Find("BonusCollectDialog").transform.localScale = Vector3.one;
        GameObject.Find("BonusCollectDialogBG").transform.localScale = Vector3.one;

        GameControlScript.instance.CloseBonus3();

        int n1 = last_n1;
        int n2 = last_n2;
        int n3 = last_n3;

        // For example, n1 = 3, n2 = 5 and n3 = 2 give 253.
        int how_many_coins = n3 * 100 + n2 * 10 + n1;

        GameObject.Find("CoinAmountText").GetComponent<TMP_Text>().text = how_many_coins.ToString();

        GameObject.Find ("CoinAmountImage").transform.DOScale(new Vector3 (0.5f,0.5f,1f), 1.25f).SetDelay (1.5f);
        // Both tweens wait 1.5 s. Coins are credited only when the move to the diamond image
        // completes.
        GameObject.Find ("CoinAmountImage").transform.DOMove(GameObject.Find ("DiamondImage").transform.position, 1.25f).SetEase(Ease.InOutBack, 0.5f).SetDelay (1.5f).OnComplete (() => {
            AddCoins(how_many_coins);
        });
    }

    void AddCoins(int how_many_coins)
    {
        if (!GameControlScript.instance.FIRST_LOAD)
        {
            GameControlScript.instance.FIRST_LOAD = true;
            GameControlScript.instance.Save();
        }

        if (GameControlScript.instance.gameScreen.activeInHierarchy)
        {
            // During play, the game moves on to the pack view 0.25 s later through the name-based
            // Invoke.
            Invoke("TempGoToPack",0.25f);
        }

        GameObject.Find ("CoinParticle").GetComponent<ParticleSystem>().Emit(15);

        SoundController.Sound.audiosource.PlayOneShot (SoundController.Sound.acCoinCollect);

        // The amount is added and saved before the label is refreshed from the stored total.
        GameControlScript.instance.REMAINING_HINTS += how_many_coins;
        GameControlScript.instance.Save();

        GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text = GameControlScript.instance.REMAINING_HINTS.ToString();

        // The dialog is collapsed, then the coin image is restored to full size and moved back
        // onto BonusSpin3, ready for the next bonus.
        GameObject.Find("BonusCollectDialog").transform.DOScale(Vector3.zero, 0f).SetDelay(0f);
        GameObject.Find("BonusCollectDialogBG").transform.DOScale(Vector3.zero, 0f).SetDelay(0f);

        GameObject.Find("CoinAmountImage").transform.localScale = Vector3.one;
        GameObject.Find ("CoinAmountImage").transform.DOMove (GameObject.Find ("BonusSpin3").transform.position + new Vector3(0,0,0), 0f);

        GameObject.Find("ParentBonus3").transform.localScale = Vector3.one;

        // The score is parsed back from the label just written, so it equals the new
        // REMAINING_HINTS.
        StartCoroutine (FacebookScript.Instance.Add_Score_To_Facebook (GameControlScript.instance.LAST_LEVEL, int.Parse(GameObject.Find("RemainingHints").GetComponent<TMP_Text>().text)));
    }

    /// <summary>
    /// A named target for the Invoke call in AddCoins.
    /// </summary>
    void TempGoToPack()
    {
        GameControlScript.instance.GoToPack();
    }
}
