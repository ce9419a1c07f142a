/*
 * Fills the purchase dialogue's header and body, shows or hides its OK button, and opens it
 * through the sibling UIDialogue. On Android, Escape closes it.
 */
using UnityEngine;

using TMPro;

public class UIPurchase : MonoBehaviour {
	public TextMeshProUGUI headerText;
	public TextMeshProUGUI infoText;

	public GameObject okButton;

	public void Show(string _header, string _info, bool _okButton) {
		headerText.text = _header;
		infoText.text = _info;
		okButton.SetActive(_okButton);
		GetComponent<UIDialogue>().Show();
	}

	void Update() {
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			GetComponent<UIDialogue>().Close();
		}
	}
}
