using UnityEngine;

using Sydefen_PurchaseManager;
using TMPro;

/// <summary>
/// Shows the coin and gem store. OnEnable fills the price labels from the localised price list and
/// turns on refreshing. Refresh snaps the scroll view to the end chosen by productType, and Update
/// repeats it every frame until the first mouse press.
/// </summary>
public class UIStore : MonoBehaviour {
	public UnityEngine.UI.ScrollRect	scrollbar;
	/// <summary>
	/// productType selects the scroll end: 0 scrolls to the top for coins, 1 to the bottom for
	/// gems.
	/// </summary>
	public int							productType; // 0 - coins, 1 - gems

	/// <summary>
	/// Indexed in parallel with iapIds: label i shows the price of iapIds[i].
	/// </summary>
	public TextMeshProUGUI[]			priceText;

	string[] iapIds = {
			"flipskater.iap.coins01",
			"flipskater.iap.coins02",
			"flipskater.iap.coins03",
			"flipskater.iap.coins04",

		"flipskater.iap.gems01",
		"flipskater.iap.gems02",
		"flipskater.iap.gems03",
		"flipskater.iap.gems04",
		};

	void Start () {
		Refresh();
	}
	
	void Update () {
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			ButtonBack();
		}

		// The first press stops the per-frame snapping, so the player can scroll freely
		// afterwards.
		if(Input.GetMouseButtonDown(0)) {
			keepRefreshing = false;
		}

		if(keepRefreshing)
			Refresh();
	}

	public void ButtonBack() {
		GameState.Instance.gameUI.ChangeState(GameState.previousGameState);
	}
	
	public void ButtonBuy(string _iap_id) {
		GameState.Instance.PurchaseItem(_iap_id);
	}

	public void RefreshPrices () {

		// Uses the first price entry whose id matches; a label with no matching entry keeps its
		// current text.
		for(int i=0; i<iapIds.Length; i++) {
			foreach(Data.LocalizedPrice p in GameState.Instance.data.localisedPrices) {
				if(iapIds[i].Equals(p.inapp_id)) {
					priceText[i].text = p.price;
					break;
				}
			}
		}
	}

	public void SetStorePosition(int _type) {
		productType = _type;
		Refresh();
	}

	bool keepRefreshing = true;

	void OnEnable () {
		keepRefreshing = true;

		RefreshPrices();
	}

	private void Refresh() {
		if(productType == 0) {
			scrollbar.verticalNormalizedPosition = 1;
		} else if (productType == 1) {
			scrollbar.verticalNormalizedPosition = 0;
		}

		// Forces a canvas layout pass so the new scroll position applies to up-to-date content.
		Canvas.ForceUpdateCanvases();
	}

}
