/*
 * Plays a looping hint animation on a help page: a hand sprite taps three gems in turn, child 4,
 * then 1, then 6, and lightens each one as it reaches it. StartManually hides the hand and starts
 * the cycle after 1 s. LateStart reschedules itself every 4 s for as long as the HelpChilds pager
 * stays on page 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;

public class HelpController : MonoBehaviour {
	public Transform movingHand;
	public Transform suffleGems;

	int cPage = 0;

	public void StartManually(){
		movingHand.transform.DOScale (new Vector3(0,0,0), 0f);
		Invoke ("LateStart", 1f);
	}

	public void LateStart(){
		
		movingHand.transform.DOScale (new Vector3(0,0,0), 0f);
		// If HelpChilds is absent, cPage keeps its previous value.
		if (GameObject.Find ("HelpChilds")) {
			cPage = GameObject.Find ("HelpChilds").GetComponent<HorizontalScrollSnap> ().CurrentPage;
		}
		// On any other page the hand, already scaled to zero above, stays hidden and the cycle is
		// not rescheduled.
		if (cPage == 0) {
			movingHand.transform.position = suffleGems.GetChild (4).transform.position + new Vector3 (0, 5f, 0);
			suffleGems.GetChild (4).GetChild (0).GetComponent<Image> ().color = new Color32 (41, 24, 24, 255);
			suffleGems.GetChild (1).GetChild (0).GetComponent<Image> ().color = new Color32 (41, 24, 24, 255);
			suffleGems.GetChild (6).GetChild (0).GetComponent<Image> ().color = new Color32 (41, 24, 24, 255);
			movingHand.transform.DOScale (new Vector3(0.4f,0.45f,1f), 0f);
			movingHand.transform.DOScale (new Vector3(0.3f,0.35f,1f), 0.5f).OnComplete(() => {
				suffleGems.GetChild (4).GetChild (0).GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
				movingHand.transform.DOMove(suffleGems.GetChild(1).transform.position, 0.4f).SetEase(Ease.Linear).OnComplete(() => {
					suffleGems.GetChild (1).GetChild (0).GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
					movingHand.transform.DOMove(suffleGems.GetChild(6).transform.position, 0.4f).OnComplete(() => {
						suffleGems.GetChild (6).GetChild (0).GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
						movingHand.transform.DOScale (new Vector3(0.4f,0.45f,1f), 0.5f);
					});
				});
			});
			// The tween chain takes 1.8 s (0.5 + 0.4 + 0.4 + 0.5), so it finishes before this 4 s
			// repeat fires.
			Invoke ("LateStart", 4f);
		}
	}

}
