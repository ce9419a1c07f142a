/*
 * Drives the character selection screen: it builds one button per character with a posed 3D model,
 * lets the player drag a horizontal carousel of them, and shows the centered character's name,
 * skill bars and training controls. Init fills shopItems once from GameState's character list.
 * Update turns pointer input into offsetX and calls UpdateItems, which picks the item nearest the
 * center as selectedItemIndex and scales the buttons. UpdateCharacterInfo, the training methods
 * and the name and buy buttons all act on shopItems[selectedItemIndex], so Init must have run
 * first. Coin and gold spending goes through GameState and is saved before the displays refresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SocialPlatforms;

public class UICharacter : MonoBehaviour
{
	public GameObject UISetName;

	public Image techniqueTrainFill;
	public Image techniqueUpgradeSlot;
	public TextMeshProUGUI techniqueCostText;
	public GameObject buttonStartTechnique;
	public GameObject buttonFinishTechniqueAd;
	public GameObject buttonFinishTechniqueGems;
	public TextMeshProUGUI techniqueTrainingText;
	public TextMeshProUGUI techniqueGemCostText;

	public Image coincentrationTrainFill;
	public Image coincentrationUpgradeSlot;
	public TextMeshProUGUI coincentrationCostText;
	public GameObject buttonStartCoincentration;
	public GameObject buttonFinishCoincentrationAd;
	public GameObject buttonFinishCoincentrationGems;
	public TextMeshProUGUI coincentrationTrainingText;
	public TextMeshProUGUI coincentrationGemCostText;

	public TMP_InputField nameInputField;

	/// <summary>
	/// One instantiated button per character, in list order, so index i matches characters[i] at
	/// Init; later lookups go through each button's iap_id instead.
	/// </summary>
	private GameObject[] shopItems;

	public Transform itemsSlotsHolder;

	#region Drag
	/// <summary>
	/// Last pointer position while dragging; held frames move it to the current position, so each
	/// frame's delta is only that frame's movement.
	/// </summary>
	Vector2 dragStart;
	float lastDiff = 0;
	bool dragging = false;
	public int selectedItemIndex = 0;
	float selectedPosX;
	float offsetX;
	/// <summary>
	/// Last frame's pointer delta after dividing by screenScale; once the pointer is released it
	/// drives the coasting in Update.
	/// </summary>
	float velocity;
	/// <summary>
	/// Only x is used, as the spacing between buttons: button i sits at x = i*300 inside
	/// itemsSlotsHolder, and offsetX = -i*300 centers it.
	/// </summary>
	Vector2 buttonSize = new Vector2(300, 250);
	#endregion

	/// <summary>
	/// Targets that UpdateItems eases each button's scale toward: 1.1 for the centered button and
	/// 0.75 for every other button.
	/// </summary>
	private static float unselectedScale = 0.75f;
	private static float selectedScale = 1.1f;

	public TextMeshProUGUI itemNameText;
	public Button selectButton;
	public Button selectedButton;
	public GameObject buyButton;
	public TextMeshProUGUI priceText;
	public GameObject vendingButton;

	public gameState previousGameState = gameState.MainMenu;

	public TextMeshProUGUI countText;
	/// <summary>
	/// Total horizontal pointer travel in pixels since the press; a release with less than 10
	/// counts as a tap and selects the centered character.
	/// </summary>
	float dragAmount;

	/// <summary>
	/// Stays -1 until UpdateItems first settles on a centered item; that first pass skips the
	/// buy/select button switch and keeps the state Init set.
	/// </summary>
	private int previousItemIndex = -1;

	void Awake()
	{
		Init();
	}

	/// <summary>
	/// Each call instantiates a full new set of buttons and models into itemsSlotsHolder and
	/// replaces the shopItems array.
	/// </summary>
	public void Init()
	{
		UISetName.SetActive(false);
		techniqueTrainingText.enabled = false;
		coincentrationTrainingText.enabled = false;
		int numItems = GameState.Instance.data.characters.Count;
		shopItems = new GameObject[numItems];
		for( int i = 0; i < numItems; i++ )
		{
			shopItems[ i ] = Instantiate( Resources.Load( GameState.prefabsPath + "CharacterButton", typeof( GameObject ) ), new Vector3( i * buttonSize.x, 0, 0 ), Quaternion.identity ) as GameObject;
			shopItems[i].GetComponent<ShopButton>().iap_id = GameState.Instance.data.characters[ i ].iap_id;
			shopItems[i].GetComponent<ShopButton>().itemImage.enabled = false;
			// Check marks: the selected unlocked character gets the enabled check, other unlocked
			// characters get the disabled check, and locked ones get neither. UpdateItemsInfo and
			// ButtonSelect apply the same three-way rule.
			if (GameState.Instance.data.characters[i].unlocked)
			{
				if (GameState.Instance.data.characters[i].id == GameState.Instance.data.selectedCharacterId)
				{
					shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = GameState.Instance.data.characters[i].unlocked;
					shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
				}
				else
				{
					shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
					shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = GameState.Instance.data.characters[i].unlocked;
				}
			}
			else
			{
				shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
				shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
			}

			shopItems[ i ].SetActive( true );
			// With worldPositionStays false, the spawn position x = i*300 becomes the button's
			// local position inside the holder.
			shopItems[ i ].transform.SetParent( itemsSlotsHolder, false );

			//  Personaje UI y propiedades
			GameObject character = Instantiate( Resources.Load( GameState.prefabsPath + GameState.Instance.data.characters[ i ].prefab_name, typeof( GameObject ) ), Vector3.zero, Quaternion.identity ) as GameObject;
			character.SetActive( true );
			// The holder is scaled to 280 before the model is parented with worldPositionStays
			// false, so the model keeps its own local scale and is drawn 280 times larger inside
			// the button.
			shopItems[ i ].GetComponent<ShopButton>().itemModelHolder.transform.localScale = Vector3.one * 280.0f;
			character.transform.SetParent( shopItems[ i ].GetComponent<ShopButton>().itemModelHolder.transform, false );
            character.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);

			// Gives this character's animation layer full weight and starts Idle; UpdateItemsInfo
			// reapplies the weight each time the screen opens.
			Animator anim = character.transform.GetComponentInChildren<Animator>();
			anim.SetLayerWeight( GameState.Instance.data.GetCharacterAnimLayer( GameState.Instance.data.characters[ i ].id ), 1.0f );
			anim.Play( "Idle" );

			// Every descendant, inactive ones included, moves to the UI layer and loses its box,
			// sphere and capsule colliders. DestroyImmediate removes them at once instead of at
			// the end of the frame.
			foreach( Transform child in character.GetComponentsInChildren<Transform>( true ) )
			{
				child.gameObject.layer = LayerMask.NameToLayer( "UI" );
				if( child.GetComponent<BoxCollider>() )
				{
					DestroyImmediate( child.GetComponent<BoxCollider>() );
				}
				if( child.GetComponent<SphereCollider>() )
				{
					DestroyImmediate( child.GetComponent<SphereCollider>() );
				}
				if( child.GetComponent<CapsuleCollider>() )
				{
					DestroyImmediate( child.GetComponent<CapsuleCollider>() );
				}
			}
			// Kinematic bodies are not moved by physics, so the displayed models stay where the
			// button puts them.
			foreach( Rigidbody rb in character.GetComponentsInChildren<Rigidbody>() )
			{
				rb.isKinematic = true;
			}

			// The currently selected character becomes the starting centered item. Its action
			// buttons are set here because the first UpdateItems pass skips that step.
			if ( GameState.Instance.data.characters[ i ].id == GameState.Instance.data.selectedCharacterId )
			{
				selectedItemIndex = i;
				if( !GameState.Instance.data.characters[ i ].unlocked )
				{
					buyButton.SetActive( true );
					priceText.text = GameState.Instance.data.characters[i].price;
					selectButton.gameObject.SetActive(false);
					selectedButton.gameObject.SetActive(false);
					vendingButton.SetActive(true);
				}
				else
				{
					buyButton.SetActive( false );
					selectButton.gameObject.SetActive(false);
					selectedButton.gameObject.SetActive(true);
					vendingButton.SetActive(false);
				}
			}
		}

		// Example: with selectedItemIndex 2, offsetX is -600, which moves button 2 to the holder's
		// origin.
		offsetX = -selectedItemIndex * buttonSize.x;

		itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);

		// Shows unlocked over total; for example, 5 characters with 2 locked shows "3/5".
		countText.text = (GameState.Instance.data.characters.Count - GameState.Instance.data.GetLockedCharacterCount()) + "/" + GameState.Instance.data.characters.Count;
	}

	/// <summary>
	/// On Android the back key returns to previousGameState. A press inside the 40%–95% band of
	/// screen height starts a drag. Held frames move offsetX, and after release the carousel coasts
	/// on velocity and then eases onto the selected slot.
	/// </summary>
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				GameState.Instance.gameUI.ChangeState(previousGameState);
            }
        } 
		if (Input.GetMouseButtonDown(0))
		{
			dragStart = Input.mousePosition;
			// uiPos is the press height as a fraction of screen height from the bottom. dragAmount
			// is reset only when the carousel is nearly still, so a press that catches a coasting
			// carousel keeps the earlier travel and can still exceed the tap threshold.
			float uiPos = dragStart.y / Screen.height;
			if (uiPos > 0.4f && uiPos < 0.95f)
			{
				dragging = true;
                if ( Math.Abs( velocity ) < 1.0f )
                {
                    dragAmount = 0.0f;
                }
			}
		}
		if (Input.GetMouseButtonUp(0))
		{
			dragging = false;
			// dragStart has been advanced to the last dragged position, so this band check uses
			// where the pointer last was during the drag, not where the press began.
			float uiPos = dragStart.y / Screen.height;
			if (uiPos > 0.4f && uiPos < 0.95f && dragAmount < 10)
			{
				ButtonSelect(true);
			}
            UpdateItems( false );
		}
		if( Input.GetMouseButton( 0 ) )
		{
			#region Scroll
			if (dragging)
			{
				Vector2 dragCurrent = Input.mousePosition;

				dragAmount += Mathf.Abs((dragStart - dragCurrent).x);

				// The pixel delta is divided by GameState.screenScale, and offsetX is clamped to
				// [-(n-1)*300, 0]; for example, with 4 items the range is -900 to 0.
				offsetX -= (dragStart - dragCurrent).x / GameState.screenScale;
				offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);
				velocity = (dragStart - dragCurrent).x / GameState.screenScale;
				dragStart = dragCurrent;
				UpdateItems( false );
			}
			#endregion
		}
        else
        {
            // Coasting: velocity shrinks by 0.9 per frame and snaps to 0 below 3. For example, 10
            // drops to 2.82 on the 12th frame and stops. Reaching either end also stops it. The
            // decay is per frame, not per second.
            if ( Math.Abs( velocity ) > 0.01f )
            {
                velocity *= 0.9f;
                if ( Mathf.Abs( velocity ) < 3.0f )
                {
                    velocity = 0.0f;
                    dragAmount = 0.0f;
                }
                offsetX -= velocity;
                if( offsetX < -(shopItems.Length-1) * buttonSize.x || offsetX > 0.0f )
                {
                    velocity = 0.0f;
                    dragAmount = 0.0f;
                }
                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);
            }
            else
            {
                dragAmount = 0.0f;
                // At rest, offsetX closes 10% of the gap to the selected slot per 1/60 s; using
                // unscaledDeltaTime keeps this speed unchanged when Time.timeScale is changed.
                offsetX = Mathf.Lerp(offsetX, -selectedItemIndex * buttonSize.x, 0.1f * Time.unscaledDeltaTime * 60);
            }
            UpdateItems( false );
        }


		// Runs every frame so the training countdown text stays current.
		UpdateCharacterInfo();
    }

	/// <summary>
	/// Returns early before Init has built shopItems. A temporary instance of the selected board
	/// supplies its mesh and material to every model, then is destroyed.
	/// </summary>
	public void UpdateItemsInfo()
    {
        if (shopItems == null)
            return;
        string boardPrefabName = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).prefab_name;
		GameObject board = Instantiate( Resources.Load( GameState.prefabsPath + boardPrefabName, typeof( GameObject ) ), Vector3.zero, Quaternion.identity ) as GameObject;
		for ( int i = 0; i < shopItems.Length; i++ )
		{
			String iap_id = shopItems[ i ].GetComponent<ShopButton>().iap_id;
			Data.Character item = GameState.Instance.data.GetCharacter(iap_id);
			if( item.unlocked )
			{
				if (item.id == GameState.Instance.data.selectedCharacterId)
				{
					shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = item.unlocked;
					shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
				}
				else
				{
					shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
					shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = item.unlocked;
				}
			}
			else
			{
				shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
				shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
			}
			// Relies on the character model being child 0 of itemModelHolder, as Init parents it,
			// with GameCharacter on that child.
			shopItems[ i ].GetComponent<ShopButton>().itemModelHolder.transform.GetChild( 0 ).GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh = board.GetComponent<MeshFilter>().sharedMesh;
			shopItems[ i ].GetComponent<ShopButton>().itemModelHolder.transform.GetChild( 0 ).GetComponent<GameCharacter>().board.GetComponent<MeshRenderer>().material = board.GetComponent<MeshRenderer>().sharedMaterial;
			Animator anim = shopItems[ i ].GetComponent<ShopButton>().itemModelHolder.transform.GetChild( 0 ).transform.GetComponentInChildren<Animator>();
			anim.SetLayerWeight( GameState.Instance.data.GetCharacterAnimLayer( GameState.Instance.data.GetCharacter( shopItems[ i ].GetComponent<ShopButton>().iap_id ).id ), 1.0f );
		}
		countText.text = (GameState.Instance.data.characters.Count - GameState.Instance.data.GetLockedCharacterCount()) + "/" + GameState.Instance.data.characters.Count;
		// The shared mesh and material belong to the loaded prefab asset, so the models keep them
		// after this instance is destroyed.
		DestroyImmediate( board );
    }

	/// <summary>
	/// Selects the button within half a slot (150 units) of the center. For example, with offsetX
	/// -420, button 1 is 120 away and wins, while button 2 is 180 away. At exactly 150 no button
	/// qualifies and selectedItemIndex keeps its last value.
	/// </summary>
	public void UpdateItems(bool _force)
	{
		if (shopItems == null)
			return;

		for (int i = 0; i < shopItems.Length; i++)
		{
			//get the distance between the item and the center
			float sc = 1.0f;
			if (Mathf.Abs(i * buttonSize.x + offsetX) < buttonSize.x / 2)
			{
				selectedItemIndex = i;
				// The info refresh and button swap run only when the centered item changes or
				// _force is true, not on every frame.
				if ( previousItemIndex != selectedItemIndex || _force ) 
				{
					sc = Mathf.Lerp( shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10);

					String iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
					Data.Character item = GameState.Instance.data.GetCharacter(iap_id);

					// UpdateCharacterInfo reads selectedItemIndex, so this call must come after
					// the assignment above.
					UpdateCharacterInfo();
					if (previousItemIndex >= 0)
					{
						if( !item.unlocked )
						{
							buyButton.SetActive( true );
							priceText.text = item.price;
							selectButton.gameObject.SetActive(false);
							selectedButton.gameObject.SetActive(false);
							vendingButton.SetActive(true);
						}
						else
						{
							buyButton.SetActive( false );
							if (item.id == GameState.Instance.data.selectedCharacterId)
							{
								selectButton.gameObject.SetActive(false);
								selectedButton.gameObject.SetActive(true);
							}
                            else
                            {
								selectButton.gameObject.SetActive(true);
								selectedButton.gameObject.SetActive(false);
                            }
							vendingButton.SetActive(false);
						}
					}
					previousItemIndex = selectedItemIndex;
				}
				// offsetX is written to the holder in both branches, so the holder tracks offsetX
				// whenever there is at least one item.
				itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
				float currentScale = shopItems[ i ].GetComponent<RectTransform>().localScale.x;
				sc = Mathf.Lerp( currentScale, selectedScale, Time.unscaledDeltaTime * 10);
			}
			else 
			{
				itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
				sc = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime * 10);
			}
            // Each call moves the scale 10 × unscaled delta of the way to its target, about 17% of
            // the gap per frame at 60 fps; z stays 1.
            shopItems[ i ].GetComponent<RectTransform>().localScale = new Vector3( sc, sc, 1.0f );
		}
	}

	void OnEnable()
	{
        // Unity runs Awake before OnEnable, so Init has built shopItems by the time this runs.
        GameState.Instance.data.LoadCharactersCloud();
        // Coming from the trick or board screen, this screen takes over that screen's own return
        // target, so back skips past it. From main menu, game over or map, back returns there.
        // From any other state, previousGameState keeps its last value.
        if (GameState.previousGameState == gameState.Trick)
        {
            previousGameState = GameState.Instance.gameUI.UITrick.GetComponent<UITrick>().previousGameState;
        }
        else if (GameState.previousGameState == gameState.Board)
        {
            previousGameState = GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().previousGameState;
        }
        else if( GameState.previousGameState == gameState.MainMenu || GameState.previousGameState == gameState.GameOver || GameState.previousGameState == gameState.Map )
        {
            previousGameState = GameState.previousGameState;
        }
        UpdateItemsInfo();
        UpdateItems(true);
		UpdateCharacterInfo();
        dragAmount = 0.0f;
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Locked characters are ignored. For an unlocked one, it shows the selected button, and only
	/// on a real change does it store the new id, reset GameState's board and redraw every check
	/// mark. The tap path in Update passes true to play the sound.
	/// </summary>
	public void ButtonSelect(bool _playButtonSfx)
	{
		string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
		if (GameState.Instance.data.GetCharacter(iap_id).unlocked)
		{
            if( _playButtonSfx )
            {
                SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton, transform.position, 1.0f, 1.0f);
            }
			selectButton.gameObject.SetActive(false);
			selectedButton.gameObject.SetActive(true);
			if (GameState.Instance.data.selectedCharacterId != GameState.Instance.data.GetCharacter(iap_id).id)
			{
				GameState.Instance.data.selectedCharacterId = GameState.Instance.data.GetCharacter(iap_id).id;
				GameState.Instance.board.Reset();

				for (int i = 0; i < shopItems.Length; i++)
				{
					Data.Character _character = GameState.Instance.data.GetCharacter(shopItems[i].GetComponent<ShopButton>().iap_id);
					if (_character.unlocked)
					{
						if (_character.id == GameState.Instance.data.selectedCharacterId)
						{
							shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = _character.unlocked;
							shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
						}
						else
						{
							shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
							shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = _character.unlocked;
						}
					}
					else
					{
						shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
						shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Levels are used as 0–10 here. The fill is level/10, so level 4 gives 0.4, and the upgrade
	/// slot moves to x = 43×level, so level 4 gives 172.
	/// </summary>
	public void UpdateCharacterInfo()
	{
		String iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter(iap_id);
		itemNameText.text = character.name;

		techniqueTrainFill.fillAmount = (character.technique / 10.0f);
		coincentrationTrainFill.fillAmount = (character.coincentration / 10.0f);

		techniqueUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43 * character.technique, 0);
		coincentrationUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43 * character.coincentration, 0);

		// While training, both start buttons are hidden. Only the trained skill (trainedSkill 0
		// for technique, otherwise coincentration) shows its countdown and finish button, and the
		// other skill's finish buttons, slot and text are hidden.
		if (character.trainingOn) 
		{
			buttonStartTechnique.SetActive(false);
			buttonStartCoincentration.SetActive(false);
			
			TimeSpan timeLeft = character.trainingTime - DateTime.UtcNow;
			// Once the timer has run out nothing here changes; GameState ends the training.
			if (timeLeft.TotalSeconds > 0)
			{
				string timeString = string.Empty;
				// Hours is the hours component of the remaining time. For example, 1h 5m 9s shows
				// "1h 05m 09s" and 4m 9s shows "4m 09s".
				if (timeLeft.Hours < 1)
				{
					timeString = string.Format("{0}m {1:D2}s", timeLeft.Minutes, timeLeft.Seconds);
				}
				else
				{
					timeString = string.Format("{0}h {1:D2}m {2:D2}s", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
				}
				// The skip cost comes from the current level of the trained skill. A cost of 0
				// hides both finish buttons, 1–2 shows the ad button, and 3 or more shows the gem
				// button with the price.
				int buttonCost = GetSkipCost((character.trainedSkill == 0 ? character.technique : character.coincentration));
				if (character.trainedSkill == 0) 
				{
					techniqueTrainingText.enabled = true;
					techniqueTrainingText.text = "Training!\n" + timeString;
					techniqueUpgradeSlot.enabled = true;
					if (buttonCost > 0)
					{
						if (buttonCost < 3)
						{
							buttonFinishTechniqueAd.SetActive(true);
							buttonFinishTechniqueGems.SetActive(false);
						}
						else
						{
							buttonFinishTechniqueGems.SetActive(true);
							buttonFinishTechniqueAd.SetActive(false);
							techniqueGemCostText.text = buttonCost.ToString();
						}
					}
					else
					{
						buttonFinishTechniqueAd.SetActive(false);
						buttonFinishTechniqueGems.SetActive(false);
					}
					buttonFinishCoincentrationAd.SetActive(false);
					buttonFinishCoincentrationGems.SetActive(false);
					coincentrationUpgradeSlot.enabled = false;
					coincentrationTrainingText.enabled = false;
				}
				else
				{
					coincentrationTrainingText.enabled = true;
					coincentrationTrainingText.text = "Training!\n" + timeString;
					coincentrationUpgradeSlot.enabled = true;
					if (buttonCost > 0)
					{
						if (buttonCost < 3)
						{
							buttonFinishCoincentrationAd.SetActive(true);
							buttonFinishCoincentrationGems.SetActive(false);
						}
						else
						{
							buttonFinishCoincentrationGems.SetActive(true);
							buttonFinishCoincentrationAd.SetActive(false);
							coincentrationGemCostText.text = buttonCost.ToString();
						}
					}
					else
					{
						buttonFinishCoincentrationAd.SetActive(false);
						buttonFinishCoincentrationGems.SetActive(false);
					}
					buttonFinishTechniqueAd.SetActive(false);
					buttonFinishTechniqueGems.SetActive(false);
					techniqueUpgradeSlot.enabled = false;
					techniqueTrainingText.enabled = false;
				}
			}
		}
		else
		{
			techniqueTrainingText.enabled = false;
			coincentrationTrainingText.enabled = false;

			buttonFinishCoincentrationAd.SetActive(false);
			buttonFinishCoincentrationGems.SetActive(false);
			buttonFinishTechniqueAd.SetActive(false);
			buttonFinishTechniqueGems.SetActive(false);
			// When not training, a skill offers its start button and price only below level 10 and
			// only for unlocked characters, which keeps GetUpgradeCost's index in range.
			if (character.technique < 10 && character.unlocked)
			{
				techniqueUpgradeSlot.enabled = true;
				techniqueCostText.text = GetUpgradeCost(character.technique).ToString();
				buttonStartTechnique.SetActive(true);
			}
			else
			{
				techniqueUpgradeSlot.enabled = false;
				buttonStartTechnique.SetActive(false);
			}

			if (character.coincentration < 10 && character.unlocked) 
			{
				coincentrationUpgradeSlot.enabled = true;
				coincentrationCostText.text = GetUpgradeCost(character.coincentration).ToString();
				buttonStartCoincentration.SetActive(true);
			}
			else
			{
				coincentrationUpgradeSlot.enabled = false;
				buttonStartCoincentration.SetActive(false);
			}
		}
	}

	/// <summary>
	/// _type 0 trains technique and any other value trains coincentration. It charges coins by the
	/// current level; for example, coincentration 2 costs 250 coins and takes 300 s. Without enough
	/// coins, it shows the not-enough-coins dialogue.
	/// </summary>
	public void StartTraining(int _type)
	{
		String iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter(iap_id);

		int cost = GetUpgradeCost((_type == 0 ? character.technique : character.coincentration));
		if (cost <= GameState.Instance.coinsCount)
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_start, transform.position, pitchVariance.Mild, 1.0f);
			GameState.Instance.coinsCount -= cost;
			// The label is iap_id + "_training_" + skill + "_" + level. The first argument is 0
			// here with the coin spend and 1 in FinishTraining with the gold spend.
			string upgrade = character.iap_id + "_training_";
			upgrade += (_type == 0 ? "technique" : "coincentration");
			upgrade += "_" + (_type == 0 ? character.technique : character.coincentration);
			SkaterGoliath.Instance.SendVirtualCurrencyPurchase( 0, cost, upgrade, "training" );
			character.trainingOn = true;
			character.trainedSkill = _type;
			int trainingTime = GetUpgradeCooldown((_type == 0 ? character.technique : character.coincentration));
			// Stores the UTC end moment; UpdateCharacterInfo subtracts DateTime.UtcNow from it to
			// get the countdown.
			character.trainingTime = DateTime.UtcNow.AddSeconds(trainingTime);
			GameState.Instance.SaveBase();
			GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
			UpdateCharacterInfo();
		}
		else
		{
			//Not enough cash dialogue..
			GameState.Instance.gameUI.ShowNotEnoughCoinsDialogue();
		}
	}

	/// <summary>
	/// With a skip cost of 1–2 it only shows an ad, and FinishTrainingAdFinished holds the matching
	/// level-up. A cost of 3 or more spends gold, and a cost of 0 does nothing.
	/// </summary>
	public void FinishTraining()
	{
		String iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter(iap_id);
		if (character.trainingOn)
		{
			int buttonCost = GetSkipCost((character.trainedSkill == 0 ? character.technique : character.coincentration));
			if (buttonCost > 0)
			{
				if (buttonCost < 3)
				{
					GameState.Instance.ShowAd((int)adType.CharacterTraining);
				}
				else if (GameState.Instance.goldCount >= buttonCost)
				{
					SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_complete, transform.position , pitchVariance.Mild, 1.0f);
					GameState.Instance.goldCount -= buttonCost;
					string upgrade = character.iap_id + "_training_";
					upgrade += (character.trainedSkill == 0 ? "technique" : "coincentration");
					upgrade += "_" + (character.trainedSkill == 0 ? character.technique : character.coincentration);
					SkaterGoliath.Instance.SendVirtualCurrencyPurchase( 1, buttonCost, upgrade, "training" );
					string upgradeMsg = string.Empty;
					// Completion raises the trained skill and upgrades by one each and clears
					// trainingOn, then saves before checking achievements and refreshing the
					// displays.
					if (character.trainedSkill == 0)
					{
						character.technique++;
						upgradeMsg = "Style training of " + character.name.ToUpper() + " is now complete!";
					}
					else
					{
						character.coincentration++;
						upgradeMsg = "Earnings training of " + character.name.ToUpper() + " is now complete!";
					}
					character.upgrades++;
					character.trainingOn = false;
					GameState.Instance.SaveBase();
					GameState.Instance.CheckAchievements();
					UpdateCharacterInfo();
					GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
					GameState.Instance.gameUI.ShowTrainingFinishedNotification(upgradeMsg);
				}
				else 
				{
					GameState.Instance.gameUI.ShowNotEnoughGemsDialogue();
				}
			}
		}
	}

	/// <summary>
	/// Same completion as the gold path in FinishTraining, with no charge and no currency refresh.
	/// It requires trainingOn, so a second call after completion changes nothing.
	/// </summary>
	public void FinishTrainingAdFinished()
	{
		String iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter(iap_id);
		if (character.trainingOn)
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_complete, transform.position, pitchVariance.Mild, 1.0f);
			string upgradeMsg = string.Empty;
			if (character.trainedSkill == 0)
			{
				character.technique++;
				upgradeMsg = "Style training of " + character.name.ToUpper() + " is now complete!";
			}
			else
			{
				character.coincentration++;
				upgradeMsg = "Earnings training of " + character.name.ToUpper() + " is now complete!";
			}
			character.upgrades++;
			character.trainingOn = false;
			GameState.Instance.SaveBase();
			GameState.Instance.CheckAchievements();
			UpdateCharacterInfo();
			GameState.Instance.gameUI.ShowTrainingFinishedNotification(upgradeMsg);
		}
	}

	/// <summary>
	/// Clears the field before showing the dialogue; ButtonSaveName applies whatever is typed.
	/// </summary>
	public void ButtonSetName()
	{
        nameInputField.text = string.Empty;
        UISetName.GetComponent<UIDialogue>().Show();
	}

	/// <summary>
	/// Renames the centered character in data and on screen, and an empty field sets an empty name.
	/// It does not call SaveBase itself.
	/// </summary>
	public void ButtonSaveName()
	{
		string _name = nameInputField.text;
		String iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
		if (GameState.Instance.data.GetCharacter(iap_id) != null)
		{
			GameState.Instance.data.GetCharacter(iap_id).name = _name;
			itemNameText.text = _name;
		}
	}

	/// <summary>
	/// Indexed directly by level, so _level must be 0–9: level 0 costs 50 coins and level 9 costs
	/// 2000.
	/// </summary>
	int GetUpgradeCost(int _level)
	{
		int[] prices = new int[] { 50, 100, 250, 500, 750, 1000, 1250, 1500, 1750, 2000 };
		return prices[_level];
	}

	/// <summary>
	/// Training length in seconds, indexed by level 0–9: 20 at level 0, up to 86400 at level 9.
	/// </summary>
	int GetUpgradeCooldown(int _level)
	{
		int[] cooldowns = new int[] { 20, 120, 300, 1800, 3600, 7200, 14400, 28800, 43200, 86400 };
		return cooldowns[_level];
	}

	/// <summary>
	/// Cost 0 at level 0 hides the skip buttons, 1 at levels 1–2 takes the ad path, and 3–6 at
	/// level 3 and above is charged in gold.
	/// </summary>
	int GetSkipCost(int _level)
	{
		int[] skipCosts = new int[] { 0, 1, 1, 3, 4, 4, 5, 5, 6, 6 };
		return skipCosts[_level];
	}

	/// <summary>
	/// Passes the centered character's iap_id to GameState.PurchaseItem and changes no state here
	/// itself.
	/// </summary>
	public void ButtonBuy()
    {
		Debug.Log( "Buy" );
		String iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter(iap_id);
		GameState.Instance.PurchaseItem(character.iap_id);
	}
}
