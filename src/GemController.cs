/*
 * Drops a gem vertically with a DOTween ease-in move, disabling its circle collider during the
 * fall and re-enabling it on arrival, where a squash punch plays; type 0 gets a shorter fall and
 * lighter punch than other types.
 */
using DG.Tweening;
using UnityEngine;

public class GemController : MonoBehaviour
{
    public bool isScalling;

    void Start()
    {
        isScalling = false;
    }

    void Arrived(int type)
    {
        transform.GetComponent<CircleCollider2D>().enabled = true;
        if (type == 0)
        {
            transform.DOPunchScale(new Vector3(0, -0.05f, 0), 0.15f, 10, 1);
            transform.DOPunchPosition(new Vector3(0, -0.05f, 0), 0.1f, 10, 1);
        }
        else
        {
            transform.DOPunchScale(new Vector3(0, -0.1f, 0), 0.25f, 10, 1);
            transform.DOPunchPosition(new Vector3(0, -0.1f, 0), 0.2f, 10, 1);
        }
    }

    void HalfRotated()
    {
    }

    public void MoveGem(float newY, int type, float duration = 0.5f)
    {
        duration = 0.75f;

        // The collider stays off until Arrived runs from the tween's completion callback.
        transform.GetComponent<CircleCollider2D>().enabled = false;
        if (type == 0)
        {
            duration = 0.5f;
            transform.DOMoveY(newY, duration).SetEase(Ease.InQuart).OnComplete(() => Arrived(0));
        }
        else
        {
            duration = 0.65f;
            transform.DOMoveY(newY, duration).SetEase(Ease.InQuart).OnComplete(() => Arrived(1));
        }
    }
}
