/*
 * Builds and spins a weighted reward wheel whose sectors show gem sprite names and reward values.
 * StartWheelManually resets the rotation and collects the distinct sprite names of the gems on the
 * board. It then labels each sector with one of them in turn plus its reward, creating the label
 * objects or relabelling existing ones. TurnWheelButtonClick hides the button and picks a sector
 * at random by weight. Update eases the Circle to that sector's angle over up to four seconds,
 * while LateUpdate plays a tick for every 30 degrees turned. One second after the spin stops,
 * UpdateCoinsAmount hides the panel and passes the winning word and reward to
 * GridManager.ProcessLastStep.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
public class FortuneWheelSector
{

    [Tooltip("Value of reward")]
    public int RewardValue = 100;

    /// <summary>
    /// Used as a relative weight against the sum over all sectors: weights 100, 100, 50 give the
    /// third sector 50/250 = 20%. A weight of 0 is never picked.
    /// </summary>
    [Tooltip("Chance that this sector will be randomly selected")]
    [Range(0, 100)]
    public int Probability = 100;

}

public class FortuneWheelManager : MonoBehaviour
{
    [Header("Game Objects for some elements")]
    public Button FreeTurnButton;
    public GameObject Circle;
    public Text DeltaCoinsText;
    public Text CurrentCoinsText;
    public GameObject NextTurnTimerWrapper;
    public Text NextFreeTurnTimerText;

    [Header("Params for each sector")]
    public FortuneWheelSector[] Sectors;


    [Header("How much currency one paid turn costs")]
    public int TurnCost = 300;

    private bool _isStarted;
    private float _finalAngle;
    /// <summary>
    /// After each spin this becomes _finalAngle % 360, so the next spin starts where the wheel
    /// stopped.
    /// </summary>
    private float _startAngle;
    private float _currentLerpRotationTime;
    private int _previousCoinsAmount;
    private FortuneWheelSector _finalSector;
    private int _currentCoinsAmount = 1000;

    public Transform wof_rewards;
    public GameObject wof_part;
    /// <summary>
    /// Index of the winning sector; also used as the child index into WOF_Rewards to read the
    /// winning word.
    /// </summary>
    private int _finalIndex;
    /// <summary>
    /// Distinct gem sprite names in first-seen order; sector labels cycle through them.
    /// </summary>
    List<string> bonusTimeTiles = new List<string>();
    private string bonusWord = string.Empty;
    // Use this for initialization

    private void Awake()
    {
        _isStarted = false;
    }

    public void StartWheelManually()
    {
        GameObject.Find("FortuneWheelWindow").GetComponent<FortuneWheelManager>().Circle.transform.eulerAngles = new Vector3(0, 0, 0);
        _startAngle = 0;
        _finalAngle = 0;
        _finalIndex = 0;
        _isStarted = false;
        bonusTimeTiles = new List<string>();
        foreach (Transform xx in GameObject.Find("GemsParent").transform)
        {

            if (xx.tag != "TopGem")
            {
                // The Contains check keeps each sprite name once, however many gems share it.
                if (bonusTimeTiles.Contains(xx.GetChild(0).GetComponent<SpriteRenderer>().sprite.name) == false)
                {

                    bonusTimeTiles.Add(xx.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
                }
            }
        }
        _previousCoinsAmount = _currentCoinsAmount;
        int z = 0;
        int b = 0;
        // With fewer than 5 existing labels, all are destroyed and one is created per sector.
        // Otherwise the existing children are relabelled in sector order.
        if (wof_rewards.childCount < 5)
        {
            foreach (Transform x in wof_rewards)
            {
                Destroy(x.gameObject);
            }

            foreach (FortuneWheelSector a in Sectors)
            {
                GameObject newObj = Instantiate(wof_part, Vector3.zero, Quaternion.identity);
                // z cycles through the names: 3 names over 6 sectors label them A, B, C, A, B, C.
                newObj.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = (bonusTimeTiles[z]);
                newObj.transform.GetChild(1).GetComponent<TMP_Text>().text = (a.RewardValue.ToString());

                newObj.transform.localScale = GameObject.Find("Canvas").transform.localScale;

                // Each index b turns its label 30 degrees further clockwise, starting at 60 and
                // wrapping through -180 to 150, 120, 90. Indices above 11 keep the identity
                // rotation from Instantiate.
                if (b == 0)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, 60);

                }
                else if (b == 1)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, 30);

                }
                else if (b == 2)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, 0);

                }
                else if (b == 3)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, -30);

                }
                else if (b == 4)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, -60);

                }
                else if (b == 5)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, -90);

                }
                else if (b == 6)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, -120);

                }
                else if (b == 7)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, -150);

                }
                else if (b == 8)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, -180);

                }
                else if (b == 9)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, 150);
                }
                else if (b == 10)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, 120);
                }
                else if (b == 11)
                {
                    newObj.transform.eulerAngles = new Vector3(0, 0, 90);
                }

                // Placed at the screen point of the world origin before parenting; SetParent keeps
                // that world position.
                newObj.transform.position = Camera.main.WorldToScreenPoint(Vector3.zero);
                newObj.transform.SetParent(wof_rewards);
                z++;

                if (z == bonusTimeTiles.Count)
                {
                    z = 0;
                }
                b++;
            }
        }
        else
        {
            foreach (FortuneWheelSector a in Sectors)
            {
                // Relies on child b of wof_rewards belonging to sector b.
                wof_rewards.transform.GetChild(b).GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = bonusTimeTiles[z];
                wof_rewards.transform.GetChild(b).GetChild(1).GetComponent<TMP_Text>().text = a.RewardValue.ToString();
                z++;

                if (z == bonusTimeTiles.Count)
                {
                    z = 0;
                }
                b++;
            }
        }
        ShowFreeTurnButton();
        // Matches the zeroed rotation, so the first tick comes after the first 30 degrees of turn.
        lastAngle = 0;
    }

    private void TurnWheelForFree()
    {
        TurnWheel(true);
    }

    private void TurnWheel(bool isFree)
    {
        _currentLerpRotationTime = 0f;

        // Calculate the angle of each sector
        int[] sectorsAngles = new int[Sectors.Length];
        for (int i = 1; i <= Sectors.Length; i++)
        {
            // Integer division: 12 sectors give 30, 60, ... 360, but 7 give steps of 51, ending at
            // 357.
            sectorsAngles[i - 1] = (360 / Sectors.Length) * i;
        }

        // Generate random number weighted by the sectors' probabilities
        int randomNumber = UnityEngine.Random.Range(1, Sectors.Sum(sector => sector.Probability) + 1);

        int _rewardPercent = 0;

        // Set angle and sector as a last
        int _rewardAngle = sectorsAngles[0];
        _finalSector = Sectors[0];

        _finalIndex = 0;
        for (int i = 0; i < Sectors.Length; i++)
        {
            _rewardPercent += Sectors[i].Probability;

            if (randomNumber <= _rewardPercent)
            {
                _rewardAngle = sectorsAngles[i];
                _finalSector = Sectors[i];
                _finalIndex = i;
                break;
            }
        }

        // Here you can set up rotation amount
        int _lapAngle = 5 * 360;


        // Five full laps back plus the sector angle, e.g. sector 4 of 12: -1800 + 120 = -1680, so
        // the lerp turns the wheel clockwise.
        _finalAngle = -_lapAngle + _rewardAngle;
        _isStarted = true;
        _previousCoinsAmount = _currentCoinsAmount;
    }

    public void TurnWheelButtonClick()
    {

        HideFreeTurnButton();
        TurnWheelForFree();
    }
    float lastAngle = 0;
    private void LateUpdate()
    {
        // eulerAngles.z is read back in 0..360, so crossing zero (355 to 5) gives a difference of
        // 350, which still counts as a tick.
        float cAngle = Circle.transform.eulerAngles.z - lastAngle;
        if (cAngle < 0)
        {
            cAngle *= -1;
        }
        if (cAngle > 30)
        {
            lastAngle = Circle.transform.eulerAngles.z;
            SoundController.Sound.audiosource.PlayOneShot(SoundController.Sound.acWofTick);
        }
    }

    private void Update()
    {

        if (!_isStarted)
        {
            return;
        }
        float maxLerpRotationTime = 4f;

        // increment timer once per frame
        _currentLerpRotationTime += Time.deltaTime;
        // Ends the spin once the four-second timer runs out.
        if (_currentLerpRotationTime > maxLerpRotationTime || Circle.transform.eulerAngles.z == _finalAngle)
        {
            _currentLerpRotationTime = maxLerpRotationTime;
            _isStarted = false;
            // C# % keeps the sign: -1680 % 360 = -240, the same orientation as 120.
            _startAngle = _finalAngle % 360;
            SoundController.Sound.audiosource.PlayOneShot(SoundController.Sound.acWofLast);
            // Invoke finds the method by name, so renaming UpdateCoinsAmount breaks the payout.
            Invoke("UpdateCoinsAmount", 1.0f);

        }
        else
        {
            float t = _currentLerpRotationTime / maxLerpRotationTime;
            // Smootherstep 6t^5 - 15t^4 + 10t^3 starts and ends with zero speed; t = 0.25 maps to
            // about 0.10, and t = 0.5 stays 0.5.
            t = t * t * t * (t * (6f * t - 15f) + 10f);

            float angle = Mathf.Lerp(_startAngle, _finalAngle, t);
            Circle.transform.eulerAngles = new Vector3(0, 0, angle);
        }

    }



    private void UpdateCoinsAmount()
    {
        // Hides the panel by scaling it to zero rather than deactivating it.
        GameObject.Find("FortuneWheelPanel").transform.localScale = Vector3.zero;
        // The text on the winning sector's label becomes the bonus word passed on with its reward
        // value.
        bonusWord = (GameObject.Find("WOF_Rewards").transform.GetChild(_finalIndex).GetChild(0).GetChild(0).GetComponent<TMP_Text>().text);
        int wofReward = _finalSector.RewardValue;
        StartCoroutine(GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().ProcessLastStep(bonusWord, wofReward));

    }

    public void ShowFreeTurnButton()
    {
        FreeTurnButton.gameObject.SetActive(true);
    }

    private void HideFreeTurnButton()
    {
        FreeTurnButton.gameObject.SetActive(false);
    }
}
