/*
 * Drives a two-screen rating prompt through the sibling UIDialogue. Init marks the rating as
 * shown, and Yes moves to the rate-now screen. Rate-now flags the game as rated and opens the
 * store page, while Not-really and Close record a dismissal.
 */
using UnityEngine;

public class UIRateUs : MonoBehaviour {

	public GameObject mainScreen;
	public GameObject rateNowScreen;
	
	public void Init() {
		GetComponent<UIDialogue>().dialogue = mainScreen;
		mainScreen.SetActive(false);
		rateNowScreen.SetActive(false);

		GameState.Instance.ratingShown = true;
	}

	public void ButtonYes() {
		GetComponent<UIDialogue>().Close();
		// The dialogue target is swapped between Close and Show, so the reopened dialogue works
		// with the rate-now screen.
		GetComponent<UIDialogue>().dialogue = rateNowScreen;

		mainScreen.SetActive(false);
		rateNowScreen.SetActive(false);

		GetComponent<UIDialogue>().Show();
	}

	public void ButtonRateNow() {
		GetComponent<UIDialogue>().Close();
	
		GameState.Instance.rated = true;

		string packageName = "com.norronor.topskater";
		Application.OpenURL("market://details?id=" + packageName);
	}

	public void ButtonNotReally() {
		GameState.Instance.RatingDismissed();
		GetComponent<UIDialogue>().Close();
		Mit_McServices.CompanyInfo.CompanyInfoManager.Instance.DisplayCustomerSupportPage();
	}

	public void ButtonClose() {
		GameState.Instance.RatingDismissed();
		GetComponent<UIDialogue>().Close();
	}

	void Update() {
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			if(mainScreen.activeSelf) {
				ButtonClose();
			} else if(rateNowScreen.activeSelf) {
				// On Android, Escape dismisses from either screen the same way as ButtonClose.
				ButtonClose();
			}
		}
	}

}
