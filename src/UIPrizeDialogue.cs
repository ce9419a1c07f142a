/*
 * Shows the reward dialogue for one prize and, for most prize types, a preview of it. Show looks
 * up the prize by type and id and fills the texts. Boards and characters get an instantiated 3D
 * model under modelHolder, a trick gets the selected character frozen in that trick's pose, a
 * location gets an icon, and coins are credited on the spot. Update pins the model in place each
 * frame, and Close destroys it. Show must run before the button handlers, because it sets wasFree
 * and boardId, which they read.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using TMPro;

public class UIPrizeDialogue : MonoBehaviour {
	public GameObject				background;
	public GameObject				dialogue;
	public TextMeshProUGUI			prizeNameText;
	public TextMeshProUGUI			prizeTypeText;
	public TextMeshProUGUI			exraInfoText;
	public GameObject 				buttonManage;
	public GameObject				buttonUpgradeNow;
	public GameObject 				modelHolder;
	public GameObject				contentHolder;
	public UnityEngine.UI.Image		contentImage;
	public TextMeshProUGUI			coinsText;
	public TextMeshProUGUI			syncInfoText;

	/// <summary>
	/// Captured once in Awake and written back on every Show, so each opening starts from the same
	/// background colour and dialogue scale before the ease-in.
	/// </summary>
	Color							bgcolor;
	Vector3 						scale;

	/// <summary>
	/// Set only when a board that is not new is shown; ButtonUpgradeNow passes it to the board
	/// view.
	/// </summary>
	int								boardId;

	/// <summary>
	/// Holds the _free flag of the latest Show; each button handler schedules a notification only
	/// when it is true.
	/// </summary>
	bool							wasFree;

	// Use this for initialization
	void Awake() {
		bgcolor = background.GetComponent<UnityEngine.UI.Image>().color;
		scale = dialogue.transform.localScale;
	}

	/// <summary>
	/// A null _prizeId writes an error text and skips all content, but the dialogue still opens and
	/// eases in. An id of an unhandled type leaves the names as "Name" and "Type".
	/// </summary>
	public void Show(prizeType _prizeType, string _prizeId, bool _isNew, bool _free) {
		syncInfoText.enabled = false;
		string prizeName = "Name";
		string prizeTypeName = "Type";

		wasFree = _free;

		gameObject.SetActive(true);
		// Reset shared widgets first, so parts left on by a previous prize type do not show
		// through; each branch re-enables only what it needs.
		contentHolder.SetActive(false);
		contentImage.enabled = false;
		prizeNameText.enabled = true;
		coinsText.gameObject.SetActive(false);

		if(_prizeId == null) {
			prizeNameText.text = string.Empty;
			prizeTypeText.text = "ERROR! Prize id is NULL!";
		} else {
			if(_prizeType == prizeType.Board) {
				Data.Board board = GameState.Instance.data.GetBoard(_prizeId);
				prizeName = board.name;
				prizeTypeName = "skateboard";
				
				// PREFAB
				contentHolder.SetActive(true);
				// Each type uses its own holder offset and model scale: board y 90 at scale 400,
				// character y -70 and trick y 0, both at scale 175.
				contentHolder.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 90, -200);
				GameObject prefab = Instantiate(Resources.Load(GameState.prefabsPath + board.prefab_name), modelHolder.transform, false) as GameObject;
				prefab.SetActive(true);
				modelHolder.transform.localScale = Vector3.one*400;
				modelHolder.transform.rotation = Quaternion.Euler(-30, -310, 90);
				// The true argument includes inactive children, so the whole hierarchy moves to
				// the UI layer. Making the rigidbodies kinematic keeps physics from moving the
				// preview.
				foreach(Transform child in prefab.GetComponentsInChildren<Transform>(true))
					child.gameObject.layer = LayerMask.NameToLayer("UI");
				foreach(Rigidbody child in prefab.GetComponentsInChildren<Rigidbody>()) {
					child.isKinematic = true;
				}
				// PREFAB
			} else if(_prizeType == prizeType.Character) {
				Data.Character character = GameState.Instance.data.GetCharacter(_prizeId);
				prizeName = character.name;
				prizeTypeName = "character";

				contentHolder.SetActive(true);
				contentHolder.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -70, -200);
				GameObject prefab = Instantiate(Resources.Load(GameState.prefabsPath + character.prefab_name), modelHolder.transform, false) as GameObject;
				prefab.SetActive(true);
				modelHolder.transform.localScale = Vector3.one*175;
				modelHolder.transform.rotation = Quaternion.Euler(5, 30, 5);
				prefab.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);
				
				Animator animator = prefab.transform.GetComponentInChildren<Animator>();
				animator.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(character.id), 1);
				animator.Play("Idle");
				
				foreach(Transform child in prefab.GetComponentsInChildren<Transform>(true)) {
					child.gameObject.layer = LayerMask.NameToLayer("UI");
					
					// Unlike the board preview, the character preview has its box, sphere and
					// capsule colliders removed right away.
					if(child.GetComponent<BoxCollider>()) DestroyImmediate(child.GetComponent<BoxCollider>());
					if(child.GetComponent<SphereCollider>()) DestroyImmediate(child.GetComponent<SphereCollider>());
					if(child.GetComponent<CapsuleCollider>()) DestroyImmediate(child.GetComponent<CapsuleCollider>());
				}
				
				foreach(Rigidbody child in prefab.GetComponentsInChildren<Rigidbody>())
					child.isKinematic = true;
			} else if(_prizeType == prizeType.Trick) {
				Data.Trick trick = GameState.Instance.data.GetTrick(_prizeId);
				prizeName = trick.name;
				prizeTypeName = "trick";

				contentHolder.SetActive(true);
				contentHolder.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, -200);
				// The trick branch shows the currently selected character, not a model tied to the
				// trick.
				Data.Character selectedCharacter = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);
				GameObject 	prefab = Instantiate(Resources.Load(GameState.prefabsPath + selectedCharacter.prefab_name), modelHolder.transform, false) as GameObject;
				prefab.SetActive(true);
				modelHolder.transform.localScale = Vector3.one*175;
				modelHolder.transform.rotation = Quaternion.Euler(5, 30, 5);

				prefab.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);
				
				Animator animator = prefab.transform.GetComponentInChildren<Animator>();
				// The trick controller is swapped in and the "trick" parameter is set to
				// mecanim_id. A speed of 0 holds the model in that pose instead of playing the
				// animation.
				animator.runtimeAnimatorController = Resources.Load(GameState.animationControllerPath + "TricksAnimatorController") as RuntimeAnimatorController;
				animator.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId).id), 1);
				animator.SetFloat("trick", trick.mecanim_id); 
				animator.speed = 0;
				
				foreach(Transform child in prefab.GetComponentsInChildren<Transform>(true)) {
					child.gameObject.layer = LayerMask.NameToLayer("UI");
					
					if(child.GetComponent<BoxCollider>()) DestroyImmediate(child.GetComponent<BoxCollider>());
					if(child.GetComponent<SphereCollider>()) DestroyImmediate(child.GetComponent<SphereCollider>());
					if(child.GetComponent<CapsuleCollider>()) DestroyImmediate(child.GetComponent<CapsuleCollider>());
				}
				
				foreach(Rigidbody child in prefab.GetComponentsInChildren<Rigidbody>())
					child.isKinematic = true;
			} else if(_prizeType == prizeType.Location) {
				Data.Location location = GameState.Instance.data.GetLocation(_prizeId);
				prizeName = location.name;
				prizeTypeName = "location";
				contentImage.enabled = true;
				// The id is padded to two digits, so location 3 loads "Location_icon_03".
				contentImage.sprite = Resources.Load<Sprite>(GameState.locationIconsPath + "Location_icon_" + location.id.ToString("00"));
			} else if(_prizeType == prizeType.Coins) {
				// The integer Random.Range excludes its upper bound, so the award is 25 to 75
				// coins. It is added to the balance at once, and the currency display is refreshed
				// to match.
				int coinsWon = Random.Range(25,76);

				GameState.Instance.coinsCount += coinsWon;

				GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

				prizeNameText.enabled = false;
				coinsText.gameObject.SetActive(true);
				coinsText.text = coinsWon.ToString();

				prizeTypeName = "coins";
			}

			string extraInfo = string.Empty;

			// A board that is not new and has duplicates > 0 shows the upgrade button instead of
			// the manage button. New boards and every other prize type get the manage button.
			if(_prizeType == prizeType.Board && !_isNew) {
				Data.Board board = GameState.Instance.data.GetBoard(_prizeId);
				boardId = board.id;

				if(board.duplicates > 0) {
					extraInfo = "Improve performance by upgrading your board!";
					buttonManage.SetActive(false);
					buttonUpgradeNow.SetActive(true);
				} else {
					extraInfo = string.Empty;
					buttonManage.SetActive(true);
					buttonUpgradeNow.SetActive(false);
				}
			} else {
				buttonManage.SetActive(true);
				buttonUpgradeNow.SetActive(false);
			}
			prizeNameText.text = prizeName;
			// For example, a new board gives "You have received new skateboard!", and a repeat
			// board gives "You have received skateboard!".
			prizeTypeText.text = "You have received " + (!_isNew?string.Empty:"new ") + prizeTypeName + "!";
			exraInfoText.text = extraInfo;
		}

		background.GetComponent<UnityEngine.UI.Image>().color = bgcolor;
		dialogue.transform.localScale = scale;
		StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
	}

	void Update() {
		// Resets the first model child to the holder's origin every frame while the dialogue is
		// active.
		if(modelHolder.transform.childCount > 0 && modelHolder.transform.GetChild(0) != null){
			modelHolder.transform.GetChild(0).gameObject.transform.localPosition = Vector3.zero;
		}
	}

	public void Close() {
		// Only the first child is destroyed, matching the single model that Show adds on each
		// call.
		if(modelHolder.transform.childCount > 0 && modelHolder.transform.GetChild(0) != null) DestroyImmediate(modelHolder.transform.GetChild(0).gameObject);
		gameObject.SetActive(false);
	}

	public void ButtonUpgradeNow() {
		// Applies to all three buttons: if the prize was free, a notification is set up with
		// arguments 0 and 24*60 (1440).
		if(wasFree) GameState.Instance.SetUpNotification(0, 24*60);

		GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().ViewBoard(boardId);
	}
	public void ButtonSpinAgain() {
		if(wasFree) GameState.Instance.SetUpNotification(0, 24*60);
	}
	public void ButtonManage() {
		if(wasFree) GameState.Instance.SetUpNotification(0, 24*60);
	}
}
