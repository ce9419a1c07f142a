/*
 * Builds and runs a swipeable horizontal carousel of trick buttons, each showing the selected
 * character on the selected board, frozen in that trick's animation pose. OnEnable reloads trick
 * data, picks the state the back action returns to, and calls Init to rebuild the buttons. Update
 * then turns pointer drags into offsetX, adding momentum and snapping. UpdateItems positions and
 * scales every button from that offset each frame. The button nearest the centre fills the name,
 * type, difficulty and points texts and chooses between the buy and activate controls, and
 * ActivateTrickToggle flips a trick's activated flag and its check marks.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class UITrick : MonoBehaviour
{
    /// <summary>
    /// One button per entry of data.tricks, in the same order, so an index here matches an index
    /// into the trick list; Init rebuilds it.
    /// </summary>
    GameObject[] shopItems;
    public Transform itemsSlotsHolder;

    /// <summary>
    /// Holds the pointer position from the previous drag frame rather than where the drag began,
    /// because Update overwrites it after every move.
    /// </summary>
    Vector2 dragStart;
    float lastDiff;
    bool dragging;
    /// <summary>
    /// Set by UpdateItems to the button lying within half a button width of the carousel centre.
    /// </summary>
    public int selectedItemIndex;

    float selectedPosX;
    /// <summary>
    /// Horizontal scroll in layout units, clamped to -(count-1)*300..0; 0 centres the first button
    /// and -300 the second.
    /// </summary>
    float offsetX;
    static float unselectedScale = 0.75f;
    static float selectedScale = 1.2f;
    /// <summary>
    /// Only x is used, as the spacing between buttons.
    /// </summary>
    Vector2 buttonSize = new Vector2(300f, 250f);
    /// <summary>
    /// Drag movement of the last frame in layout units; it is kept after release to give momentum.
    /// </summary>
    float velocity;
    float currAngle;

    public GameObject vendingButton;
    public GameObject toggleButton;

    public gameState previousGameState;
    /// <summary>
    /// -1 means nothing has been selected yet, so the first centred button always refreshes the
    /// texts.
    /// </summary>
    int previousItemIndex = -1;
    /// <summary>
    /// Id of the trick on the centred button, not its position in shopItems.
    /// </summary>
    int selectedTrickId;

    public TextMeshProUGUI itemNameText;
    public TextMeshProUGUI itemInfoText;
    public TextMeshProUGUI difficultyText;
    public TextMeshProUGUI pointsText;

    public UIToggle activateTrickToggle;

    public int tricksCharacterId;

    /// <summary>
    /// Read with the trick's list index in Init, so it needs at least as many entries as there are
    /// tricks.
    /// </summary>
    public float[] trickOffsets;

    public TextMeshProUGUI countText;

    Quaternion rbRotation = Quaternion.identity;

    void Awake()
    {
        
    }

    void OnEnable()
    {
        // Trick data is reloaded first because Init reads its count and its unlocked and activated
        // flags.
        GameState.Instance.data.LoadTricksCloud();

        // When opened from the character or board screen, the return state comes from that screen,
        // so back skips past it. From the main menu, game over or map, it returns there directly.
        // Any other state leaves previousGameState as it was.
        if (GameState.previousGameState == gameState.Character)
        {
            previousGameState = GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().previousGameState;
        }
        else if (GameState.previousGameState == gameState.Board)
        {
            previousGameState = GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().previousGameState;
        }
        else if (GameState.previousGameState == gameState.MainMenu || GameState.previousGameState == gameState.GameOver || GameState.previousGameState == gameState.Map)
        {
            previousGameState = GameState.previousGameState;
        }

        Init();
    }

    public void Init()
    {
        int trickCount = GameState.Instance.data.tricks.Count;

        // Buttons from an earlier Init are destroyed at once so re-entering the screen doesn't
        // stack duplicates under the holder.
        if (shopItems != null)
        {
            for (int i = 0; i < shopItems.Length; i++)
            {
                if (shopItems[i] != null)
                {
                    DestroyImmediate(shopItems[i]);
                }
            }
        }

        shopItems = new GameObject[trickCount];

        for (int i = 0; i < trickCount; i++)
        {
            // Each button starts at x = i*300, so the third sits at 600; UpdateItems moves them
            // afterwards.
            shopItems[i] = Instantiate(Resources.Load(GameState.prefabsPath + "TrickButton"), new Vector3(i * buttonSize.x, 0, 0), Quaternion.identity) as GameObject;
            shopItems[i].GetComponent<ShopButton>().iap_id = GameState.Instance.data.tricks[i].iap_id;

            string art_path = "FPS-Ttricks_"+GameState.Instance.data.tricks[i].icon_name + "_Unselected";

            shopItems[i].GetComponent<ShopButton>().itemImage.sprite = Resources.Load<Sprite>(GameState.trickIconsPath + art_path);
            shopItems[i].GetComponent<ShopButton>().itemImage.SetNativeSize();

            shopItems[i].SetActive(true);
            shopItems[i].transform.SetParent(itemsSlotsHolder, false);

            // An activated trick shows the enabled check, an unlocked inactive one the disabled
            // check, and a locked one shows neither.
            if (GameState.Instance.data.tricks[i].unlocked)
            {
                if (GameState.Instance.data.tricks[i].activated)
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = true;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                }
                else
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = true;
                }
            }
            else
            {
                shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
            }

            shopItems[i].SetActive(true);

            // A fresh copy of the selected character is made for every button and scaled by 220 to
            // fit the UI holder.
            Data.Character character = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);
            GameObject model = Instantiate(Resources.Load(GameState.prefabsPath + character.prefab_name), Vector3.zero, Quaternion.identity) as GameObject;
            model.SetActive(true);
            shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.localScale = Vector3.one * 220f;

            RectTransform modelHolderRect = shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>();
            // Keeps the holder's y and replaces x with the trick's entry in trickOffsets.
            modelHolderRect.anchoredPosition = new Vector2(trickOffsets[i], shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>().anchoredPosition.y);

            model.transform.SetParent(shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform, false);
            model.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);

            // The board prefab is created only to copy its mesh and material onto the character's
            // board, then destroyed.
            string boardPrefabName = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).prefab_name;
            GameObject board = Instantiate(Resources.Load(GameState.prefabsPath + boardPrefabName), Vector3.zero, Quaternion.identity) as GameObject;
            model.GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh = board.GetComponent<MeshFilter>().mesh;
            model.GetComponent<GameCharacter>().board.GetComponent<MeshRenderer>().material = board.GetComponent<MeshRenderer>().material;
            DestroyImmediate(board);

            Animator anim = model.transform.GetComponentInChildren<Animator>();
            // The "trick" float set to mecanim_id picks the pose on the character's own layer, and
            // speed 0 freezes it.
            anim.runtimeAnimatorController = Resources.Load(GameState.animationControllerPath + "TricksAnimatorController") as RuntimeAnimatorController;
            anim.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(character.id), 1);
            anim.SetFloat("trick", GameState.Instance.data.tricks[i].mecanim_id);
            anim.speed = 0f;

            // destroy all colliders and set layers to UI (ignore raycast)
            foreach (Transform tr in model.GetComponentsInChildren<Transform>(true))
            {
                tr.gameObject.layer = LayerMask.NameToLayer("UI");
                if (tr.GetComponent<BoxCollider>()) DestroyImmediate(tr.GetComponent<BoxCollider>());
                if (tr.GetComponent<SphereCollider>()) DestroyImmediate(tr.GetComponent<SphereCollider>());
                if (tr.GetComponent<CapsuleCollider>()) DestroyImmediate(tr.GetComponent<CapsuleCollider>());
            }

            // Kinematic bodies keep physics from moving the preview model.
            foreach (Rigidbody rb in model.GetComponentsInChildren<Rigidbody>())
            {
                rb.isKinematic = true;
            }

            // Matches the selectedTrickId left by the last UpdateItems, or 0 before any selection.
            // A trick with id 0 or below shows neither control; otherwise a locked trick shows the
            // buy button and an unlocked one shows the toggle.
            if (GameState.Instance.data.tricks[i].id == selectedTrickId)
            {
                if(GameState.Instance.data.tricks[i].id > 0)
                {
                    if (GameState.Instance.data.tricks[i].unlocked == false)
                    {
                        vendingButton.SetActive(true);
                        toggleButton.SetActive(false);                    
                    }
                    else
                    {
                        vendingButton.SetActive(false);
                        toggleButton.SetActive(true);
                    }
                }
                else
                {
                    vendingButton.SetActive(false);
                    toggleButton.SetActive(false);
                }

                activateTrickToggle.SetOn(GameState.Instance.data.tricks[i].activated);

                itemInfoText.text = GameState.Instance.data.tricks[i].GetTypeString() + " Trick";
                difficultyText.text = "Difficulty: <color=#FFCB00>" + GameState.Instance.data.tricks[i].GetDifficultyString();
                pointsText.text = "Points: <color=#FFCB00>" + GameState.Instance.data.tricks[i].points;

            }
        }

        // Unlocked count over total; 12 tricks with 4 locked gives "8/12".
        countText.text = (GameState.Instance.data.tricks.Count - GameState.Instance.data.GetLockedTrickCount())+"/"+GameState.Instance.data.tricks.Count;
    }



    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the back key closes the help dialogue first if it is open. Otherwise it
            // returns to previousGameState.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (GameState.Instance.gameUI.UIHelpPoints.activeSelf == true)
                {
                    GameState.Instance.gameUI.UIHelpPoints.GetComponent<UIDialogue>().Close();
                }
                else
                {
                    GameState.Instance.gameUI.ChangeState(previousGameState);
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            dragStart = Input.mousePosition;

            // A drag only starts for presses between 30% and 80% of screen height, measured from
            // the bottom, so presses on controls above or below don't scroll.
            float ty = dragStart.y / Screen.height;
            if (ty > 0.3f && ty < 0.8f)
                dragging = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Velocity is left as it was so the carousel keeps coasting after release.
            dragging = false;
            UpdateItems(false);
        }

        if (Input.GetMouseButton(0))
        {
            if (dragging)
            {
                Vector2 moveTo = Input.mousePosition;

                // Dividing by screenScale turns screen pixels into layout units. Dragging left
                // gives a positive difference, which lowers offsetX and brings later buttons to
                // the centre.
                offsetX -= (dragStart - moveTo).x / GameState.screenScale;

                // With 5 buttons the range is -1200..0, so the carousel can't scroll past either
                // end.
                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);

                velocity = (dragStart - moveTo).x / GameState.screenScale;
                dragStart = moveTo;
                UpdateItems(false);
            }
        }
        else
        {
            // Momentum decays by 0.9 each frame and is zeroed once under 3, e.g. 20, 18, 16.2 and
            // so on. With no momentum, offsetX eases towards the centred slot.
            if (Math.Abs(velocity) > 0.01f)
            {
                velocity *= 0.9f;
                if (Mathf.Abs(velocity) < 3f)
                    velocity = 0f;

                offsetX -= velocity;

                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);
            }
            else
            {
                // Moves 10% of the remaining gap per 1/60 s; at offsetX -250 with index 1 the
                // target is -300, so it moves 5 on a 60 fps frame.
                offsetX = Mathf.Lerp(offsetX, -selectedItemIndex * buttonSize.x, 0.1f * Time.unscaledDeltaTime * 60f);
            }

            UpdateItems(false);
        }
    }

    public void UpdateItems(bool _instant)
    {
        for (int i = 0; i < shopItems.Length; i++)
        {
            float tarScale = 1f;

            // Button i sits at i*300+offsetX, and it counts as centred within 150 of zero. With
            // offsetX -420, button 1 is at -120 and is selected, while button 2 is at 180 and is
            // not. At exactly ±150 no button matches, and selectedItemIndex keeps its value.
            if (Mathf.Abs(i * buttonSize.x + offsetX) < buttonSize.x / 2)
            {
                selectedItemIndex = i;

                // Texts and controls refresh only when the centred button changes, not every
                // frame.
                if (previousItemIndex != selectedItemIndex)
                {
                    tarScale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10f);

                    string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
                    // The trick is found through the iap_id stored on its button.
                    Data.Trick trick = GameState.Instance.data.GetTrick(iap_id);

                    itemNameText.text = trick.name;
                    selectedTrickId = trick.id;

                    // On the very first selection, previousItemIndex is still -1, so showing the
                    // buy or toggle control is left to Init.
                    if (previousItemIndex >= 0)
                    {
                        if (trick.id > 0)
                        {
                            if (trick.unlocked == false)
                            {
                                vendingButton.SetActive(true);
                                toggleButton.SetActive(false);
                            }
                            else
                            {
                                vendingButton.SetActive(false);
                                toggleButton.SetActive(true);
                            }
                        }
                        else
                        {
                            vendingButton.SetActive(false);
                            toggleButton.SetActive(false);
                        }
                    }

                    previousItemIndex = selectedItemIndex;

                    if (trick.unlocked)
                    {
                        if (trick.activated)
                        {
                            shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = true;
                            shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                        }
                        else
                        {
                            shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                            shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = true;
                        }
                    }
                    else
                    {
                        shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                        shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                    }

                    activateTrickToggle.SetOn(trick.activated);
                    itemInfoText.text = trick.GetTypeString() + " Trick";
                    difficultyText.text = "Difficulty: <color=#FFCB00>" + trick.GetDifficultyString();
                    pointsText.text = "Points: <color=#FFCB00>" + trick.points;
                }

                shopItems[i].GetComponent<RectTransform>().localPosition = new Vector3(i * buttonSize.x + offsetX, 0, 0);

                // The centred button eases towards 1.2 and the others towards 0.75, covering about
                // a sixth of the gap per frame at 60 fps.
                tarScale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10f);
            }
            else
            {
                shopItems[i].GetComponent<RectTransform>().localPosition = new Vector3(i * buttonSize.x + offsetX, 0, 0);
                tarScale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime * 10f);
            }

            shopItems[i].GetComponent<RectTransform>().localScale = new Vector3(tarScale, tarScale, 1f);
        }

        // Refreshed on every call, so unlocks made while the screen is open show up.
        countText.text = (GameState.Instance.data.tricks.Count - GameState.Instance.data.GetLockedTrickCount()) + "/" + GameState.Instance.data.tricks.Count;

    }

    public void ButtonHelpPoints()
    {
        // The Android back key in Update closes this dialogue before leaving the screen.
        GameState.Instance.gameUI.ShowHelpPointsDialogue();
    }

    public void ActivateTrickToggle()
    {
        // The button is looked up at position selectedTrickId, the trick id, and its iap_id then
        // gives the trick whose flag is flipped. Only the in-memory trick changes here; nothing is
        // saved in this method.
        string iap_id = shopItems[selectedTrickId].GetComponent<ShopButton>().iap_id;
        Data.Trick trick = GameState.Instance.data.GetTrick(iap_id);

        trick.activated = !trick.activated;

        activateTrickToggle.SetOn(trick.activated);

        // The toggle, the sound and the check images all follow the new flag: on plays the on
        // sound and shows the enabled check.
        if (trick.activated)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, this.transform.position, pitchVariance.None, 1f);
            shopItems[selectedTrickId].GetComponent<ShopButton>().checkEnabledImage.enabled = true;
            shopItems[selectedTrickId].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
        }
        else
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, this.transform.position, pitchVariance.None,1f);
            shopItems[selectedTrickId].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
            shopItems[selectedTrickId].GetComponent<ShopButton>().checkDisabledImage.enabled = true;
        }
    }

}
