using System.Collections;
using UnityEngine;
using DG.Tweening;

public class AnimationManager : MonoBehaviour {

    private static AnimationManager _instance = null;
    public static AnimationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject container = new GameObject("AnimationManager");
                container.AddComponent<AnimationManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Shows the screen. On the game screen the playable tiles, which LoadStart leaves at scale zero,
    /// zoom back to the grid's tile size.
    /// </summary>
    public IEnumerator EnableScreen(Transform screen)
    {
        screen.gameObject.SetActive(true);
        if (screen.gameObject == GameControlScript.instance.gameScreen)
        {
            float gemSize = GridManager.Instance.gemSize;
            foreach (Transform item in GameObject.Find("GemsParent").transform)
            {
                if (item.tag != "TopGem")
                {
                    item.DOScale(new Vector3(gemSize, gemSize, 1f), 0.25f).SetEase(Ease.OutBack);
                }
            }
        }
        yield return null;
    }
}
