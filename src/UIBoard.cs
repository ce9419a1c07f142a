/*
 * Runs the board shop screen. It builds one button per entry of GameState.Instance.data.boards
 * into a horizontal strip under itemsSlotsHolder, and the player swipes the strip to pick a board.
 * Update handles dragging, coasting and snapping through offsetX and velocity. It calls
 * UpdateItems, which makes the button nearest the centre selectedItemIndex and scales, spins and
 * refreshes it, and UpdateBoardInfo, which shows that board's height and acceleration stats and
 * its training state. StartUpgrade spends a duplicate or coins to start a timed training of one
 * stat, and FinishUpgrade or FinishUpgradeAdFinished ends it early by raising that stat. Init runs
 * from Awake and must come first, because most methods index shopItems by selectedItemIndex.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIBoard : MonoBehaviour
{
    /// <summary>
    /// Height stat row. The fill shows level/10 and the slot moves 43 units per level. The start
    /// buttons begin training with coins or for free with a duplicate, and the finish buttons end
    /// it through an ad or gems.
    /// </summary>
    public Image heightUpgradeFill;
    public Image heightUpgradeSlot;
    public TextMeshProUGUI heightLevelText;
    public TextMeshProUGUI heightCostText;
    public TextMeshProUGUI heightTrainingText;
    public TextMeshProUGUI heightGemCostText;
    public GameObject buttonStartHeight;
    public GameObject buttonStartHeightFree;
    public GameObject buttonFinishHeightAd;
    public GameObject buttonFinishHeightGems;

    /// <summary>
    /// Acceleration stat row, built and driven the same way as the height row above.
    /// </summary>
    public Image accelerationUpgradeFill;
    public Image accelerationUpgradeSlot;
    public TextMeshProUGUI accelerationLevelText;
    public TextMeshProUGUI accelerationCostText;
    public TextMeshProUGUI accelerationTrainingText;
    public TextMeshProUGUI accelerationGemCostText;
    public GameObject buttonStartAcceleration;
    public GameObject buttonStartAccelerationFree;
    public GameObject buttonFinishAccelerationAd;
    public GameObject buttonFinishAccelerationGems;

    public TextMeshProUGUI upgradeText;
    public Image upgradeFill;
    public GameObject spinButton;
    public GameObject UpgradeReadyImage;

    /// <summary>
    /// One instantiated BoardButton per entry of data.boards, in the same order. Button i sits at
    /// local x = i * 270 inside itemsSlotsHolder.
    /// </summary>
    private GameObject[] shopItems;
    public Transform itemsSlotsHolder;

    /// <summary>
    /// Only x is used. It is both the spacing between buttons and the step of offsetX, so item 3 is
    /// centred when offsetX is -810.
    /// </summary>
    private Vector2 buttonSize = new Vector2(270, 250);

    /// <summary>
    /// Targets that button scales ease toward: the centred button grows to 1.1, all others shrink
    /// to 0.7.
    /// </summary>
    private static float unselectedScale = 0.7f;
    private static float selectedScale = 1.1f;

    /// <summary>
    /// Last tracked pointer position. While dragging it moves every frame, so each frame's delta is
    /// measured from the previous frame, not from the press.
    /// </summary>
    private Vector2 dragStart;
    private float lastDiff;
    private bool dragging;

    /// <summary>
    /// Index of the centred button, or -1 until Init meets the stored selectedBoardId.
    /// </summary>
    private int selectedItemIndex = -1;
    private float selectedPosX;
    /// <summary>
    /// Index whose texts and buttons were last refreshed. UpdateItems refreshes again only when the
    /// centred index differs from it, or when forced. It starts at -1, so the first refresh leaves
    /// the action buttons as Init set them.
    /// </summary>
    private int previousItemIndex = -1;
    /// <summary>
    /// X position of the strip, in strip units. Drag and coasting keep it between -(count - 1) *
    /// 270 and 0.
    /// </summary>
    private float offsetX = 0;
    /// <summary>
    /// Last per-frame drag distance in strip units. After release it keeps the strip moving and
    /// decays each frame.
    /// </summary>
    private float velocity;

    public TextMeshProUGUI itemNameText;
    public TextMeshProUGUI spinText;
    public TextMeshProUGUI locationBoostText;

    public Button selectButton;
    public Button selectedButton;
    public GameObject buyButton;
    public GameObject vendingButton;
    /// <summary>
    /// State that the Android back key returns to. OnEnable chooses it from the screen that opened
    /// this one.
    /// </summary>
    public gameState previousGameState;

    public TextMeshProUGUI countText;

    /// <summary>
    /// Total horizontal pointer travel in pixels since the press. Under 10 on release counts as a
    /// tap and selects the centred board.
    /// </summary>
    private float dragAmount;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Builds the strip from the board list. It also sets the check marks and action buttons for
    /// the stored selection, then places the strip so that selection is centred.
    /// </summary>
    public void Init()
    {
        var boardCount = GameState.Instance.data.boards.Count;
        shopItems = new GameObject[boardCount];

        for (int i = 0; i < boardCount; i++)
        {
            // The button is created at world x = i * 270. SetParent with worldPositionStays false
            // later turns that value into its local x inside the holder.
            shopItems[i] = Instantiate(Resources.Load(GameState.prefabsPath + "BoardButton"), new Vector3(i * buttonSize.x, 0, 0), Quaternion.identity) as GameObject;
            shopItems[i].GetComponent<ShopButton>().iap_id = GameState.Instance.data.boards[i].iap_id;
            // The icon is found by index with two digits, so board 3 loads "Board_icon_03".
            shopItems[i].GetComponent<ShopButton>().itemImage.sprite = Resources.Load<Sprite>(GameState.boardIconsPath + "Board_icon_" + i.ToString("00"));

            // Unlocked boards show the upgrade marker when they hold duplicates. They show a
            // filled check if they are the selected board and an empty one otherwise. Locked
            // boards show neither check.
            if (GameState.Instance.data.boards[i].unlocked)
            {
                shopItems[i].GetComponent<ShopButton>().upgradeImage.enabled = GameState.Instance.data.boards[i].duplicates > 0;

                if (GameState.Instance.data.boards[i].id == GameState.Instance.data.selectedBoardId)
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = GameState.Instance.data.boards[i].unlocked;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                }
                else
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = GameState.Instance.data.boards[i].unlocked;
                }
            }
            else
            {
                shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
            }

            shopItems[i].SetActive(true);
            shopItems[i].transform.SetParent(itemsSlotsHolder, false);

            // Places the board's 3D prefab, named by prefab_name, inside the button. The holder is
            // scaled 650 so the model shows at UI size, and it is flipped 180 degrees about x.
            // GetChild(0) reaches this model only while it is the holder's first child.
            GameObject itemInShopHolder = Instantiate(Resources.Load(GameState.prefabsPath + GameState.Instance.data.boards[i].prefab_name), Vector3.zero, Quaternion.identity) as GameObject;
            itemInShopHolder.SetActive(true);
            shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.localScale = Vector3.one * 650;
            itemInShopHolder.transform.SetParent(shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform, false);
            itemInShopHolder.transform.localPosition = Vector3.zero;
            shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.localEulerAngles = new Vector3(180, 0, 0);

            // The true argument includes inactive children, so every part of the model is moved to
            // the UI layer.
            foreach (Transform trans in itemInShopHolder.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = LayerMask.NameToLayer("UI");
            }
            // Kinematic bodies keep physics from moving the model while it is shown in the shop.
            foreach (Rigidbody rb in itemInShopHolder.GetComponentsInChildren<Rigidbody>())
            {
                rb.isKinematic = true;
            }

            if (GameState.Instance.data.boards[i].id == GameState.Instance.data.selectedBoardId)
            {
                // If several boards share the selected id, the first one is kept.
                if (selectedItemIndex < 0)
                {
                    selectedItemIndex = i;
                }

                // Action buttons for the stored selection: the vending button if the board is
                // locked, the "selected" button if it is unlocked.
                if (!GameState.Instance.data.boards[i].unlocked)
                {
                    buyButton.SetActive(false);
                    selectButton.gameObject.SetActive(false);
                    selectedButton.gameObject.SetActive(false);
                    vendingButton.SetActive(true);
                }
                else
                {
                    buyButton.SetActive(false);
                    selectButton.gameObject.SetActive(false);
                    selectedButton.gameObject.SetActive(true);
                    vendingButton.SetActive(false);
                }
            }

            // Runs on every pass, so the strip ends up centred on the selected item once it is
            // found. For example, index 2 gives offsetX = -540.
            offsetX = -selectedItemIndex * buttonSize.x;
            itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
        }

        // Counts unlocked boards over all boards, so 12 boards with 4 locked shows "8/12".
        countText.text = (GameState.Instance.data.boards.Count - GameState.Instance.data.GetLockedBoardCount()) + "/" + GameState.Instance.data.boards.Count;        
    }

    /// <summary>
    /// Jumps the strip to the board with the given id; an unknown id keeps the current index. Texts
    /// and buttons are not refreshed here; the next UpdateItems does that, since the centred index
    /// then differs from previousItemIndex.
    /// </summary>
    public void ViewBoard(int _boardId)
    {
        for (int i =0; i < GameState.Instance.data.boards.Count; i++)
        {
            if (GameState.Instance.data.boards[i].id == _boardId)
            {
                selectedItemIndex = i;
                break;
            }
        }

        offsetX = -selectedItemIndex * buttonSize.x;
        itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
    }

    /// <summary>
    /// Re-reads every board through its iap_id and redraws its markers and the unlocked count.
    /// Unlike Init, it also hides the upgrade marker on locked boards.
    /// </summary>
    public void UpdateItemsInfo()
    {
        for (int i = 0; i < shopItems.Length; i++)
        {            
            var id = shopItems[i].GetComponent<ShopButton>().iap_id;
            var board = GameState.Instance.data.GetBoard(id);

            if (board.unlocked)
            {
                shopItems[i].GetComponent<ShopButton>().upgradeImage.enabled = board.duplicates > 0;

                if (board.id == GameState.Instance.data.selectedBoardId)
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = board.unlocked;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                }
                else
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = board.unlocked;
                }
            }
            else
            {
                shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().upgradeImage.enabled = false;
            }
        }

        countText.text = (GameState.Instance.data.boards.Count - GameState.Instance.data.GetLockedBoardCount()) + "/" + GameState.Instance.data.boards.Count;
    }

    /// <summary>
    /// Runs once per frame while the strip moves or glides. Each button is scaled toward 1.1 or
    /// 0.7, the centred one is spun, and the others are turned back upright. When the centred index
    /// changes, or _force is set, the texts, stats and action buttons are refreshed.
    /// </summary>
    public void UpdateItems(bool _force)
    {
        for (int i = 0; i < shopItems.Length; i++)
        {
            float scale = 1;

            // A button counts as centred when its position plus offsetX lies within half a button
            // of 0. With offsetX = -600, item 2 gives -60 and is centred, while item 3 gives 210
            // and is not.
            if (Mathf.Abs((i * buttonSize.x) + offsetX) < buttonSize.x / 2)
            {
                // Spins the centred model about world x at 90 degrees per second.
                shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.Rotate(Vector3.right, -Time.deltaTime * 60 * 1.5f, Space.World);

                selectedItemIndex = i;
                if (previousItemIndex != selectedItemIndex || _force)
                {
                    scale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10);

                    var id = shopItems[i].GetComponent<ShopButton>().iap_id;
                    var board = GameState.Instance.data.GetBoard(id);

                    // The colour tag has no closing tag, so it colours the whole returned string.
                    spinText.text = "Spin: <color=#FFCB00>" + board.GetSpinString();
                    // A null boost string hides the boost line.
                    if (board.GetLocationBoostString() != null)
                    {
                        locationBoostText.enabled = true;
                        locationBoostText.text = "Stat Boost in: <color=#FFCB00>" + board.GetLocationBoostString();
                    }
                    else
                    {
                        locationBoostText.enabled = false;
                    }
                    
                    UpdateBoardInfo();

                    // Skipped on the very first refresh (previousItemIndex -1), which leaves the
                    // buttons Init chose. After that, a locked board shows the vending button, and
                    // an unlocked board shows "select" or "selected" depending on whether it is
                    // the stored choice.
                    if (previousItemIndex >= 0)
                    {
                        if (!board.unlocked)
                        {
                            buyButton.SetActive(false);
                            selectButton.gameObject.SetActive(false);
                            selectedButton.gameObject.SetActive(false);
                            vendingButton.SetActive(true);
                        }
                        else
                        {
                            buyButton.SetActive(false);

                            if (board.id == GameState.Instance.data.selectedBoardId)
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

                itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
                // Unscaled time keeps the easing independent of Time.timeScale. At 60 fps the
                // factor is about 0.17, so each frame closes about a sixth of the gap.
                scale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10);
            }
            else
            {
                itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
                scale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime * 10);

                // DeltaAngle gives the signed shortest gap to 0, between -180 and 180. A current x
                // of 350 gives 10, so the model turns back by 1 degree this frame. Each frame
                // removes a tenth of the remaining tilt.
                float currentAngle = (shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.localEulerAngles).x;
                float range = Mathf.DeltaAngle(currentAngle, 0);
                 
                if (Mathf.Abs(range) > 0)
                {
                    shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.Rotate(Vector3.right, -range * 0.1f, Space.World);
                }
            }

            // Only x and y are scaled; z stays 1.
            shopItems[i].GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
        }
    }

    /// <summary>
    /// On each opening, the boards are reloaded and the back target is chosen. The markers are then
    /// redrawn, and a forced UpdateItems refreshes the texts even when the centred index has not
    /// changed.
    /// </summary>
    private void OnEnable()
    {
        GameState.Instance.data.LoadBoardsCloud();

        // When opened from the Character or Trick screen, this screen takes that screen's own back
        // target, so the back key skips past it. From the menu, game over or the map, it returns
        // straight there. Any other state keeps the previous value.
        if (GameState.previousGameState == gameState.Character)
        {
            previousGameState = GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().previousGameState;
        }
        else if (GameState.previousGameState == gameState.Trick)
        {
            previousGameState = GameState.Instance.gameUI.UITrick.GetComponent<UITrick>().previousGameState;
        }
        else if (GameState.previousGameState == gameState.MainMenu || GameState.previousGameState == gameState.GameOver || GameState.previousGameState == gameState.Map)
        {
            previousGameState = GameState.previousGameState;
        }

        UpdateItemsInfo();
        UpdateItems(true);
        UpdateBoardInfo();
        dragAmount = 0;
    }

    /// <summary>
    /// Acts only when the centred board is unlocked; a locked board does nothing. Changing the
    /// choice stores the new id, resets GameState.Instance.board and redraws every check mark.
    /// Choosing the board that is already selected only swaps the buttons.
    /// </summary>
    public void ButtonSelect(bool _playButtonSfx)
    {
        var id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        var board = GameState.Instance.data.GetBoard(id);

        if (board.unlocked)
        {
            if (_playButtonSfx)
            {
                SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton, transform.position);
            }

            selectButton.gameObject.SetActive(false);
            selectedButton.gameObject.SetActive(true);

            if (GameState.Instance.data.selectedBoardId != GameState.Instance.data.GetBoard(id).id)
            {
                GameState.Instance.data.selectedBoardId = GameState.Instance.data.GetBoard(id).id;
                GameState.Instance.board.Reset();

                for (int i = 0; i < shopItems.Length; i++)
                {
                    var itemId = shopItems[i].GetComponent<ShopButton>().iap_id;
                    var item = GameState.Instance.data.GetBoard(itemId);

                    if (item.unlocked)
                    {

                        if (item.id == GameState.Instance.data.selectedBoardId)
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
                }
            }
        }
    }

    private void Update()
    {
        // The Android back key goes back to previousGameState.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GameState.Instance.gameUI.ChangeState(previousGameState);
            }
        }

        // A press starts a drag only between 40% and 95% of the screen height, measured from the
        // bottom. On a 1920-pixel screen that is y from 768 to 1824.
        if (Input.GetMouseButtonDown(0))
        {
            dragStart = Input.mousePosition;

            float screenStartPercentage = (dragStart.y / Screen.height);
            if (screenStartPercentage > 0.4f && screenStartPercentage < 0.95f)
            {
                dragging = true;

                // While the strip is still coasting, the earlier drag's total is kept and counts
                // toward the 10-pixel tap limit.
                if (Math.Abs(velocity) < 1)
                {
                    dragAmount = 0;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;

            // By now dragStart is the last tracked position, since dragging moves it every frame.
            float screenStartPercentage = (dragStart.y / Screen.height);
            if (screenStartPercentage > 0.4f && screenStartPercentage < 0.95f)
            {
                if (dragAmount < 10)
                {
                    ButtonSelect(true);
                }
            }

            UpdateItems(false);
        }

        if (Input.GetMouseButton(0) == true)
        {
            if (dragging == true)
            {
                Vector2 dragEnd = Input.mousePosition;

                // The pixel delta is divided by GameState.screenScale to get strip units. Dragging
                // 54 px left at scale 2 lowers offsetX by 27 and sets velocity to 27, and the
                // result is clamped to the strip's ends.
                dragAmount += Mathf.Abs((dragStart - dragEnd).x);
                offsetX -= (dragStart - dragEnd).x / GameState.screenScale;
                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);
                velocity = (dragStart - dragEnd).x / GameState.screenScale;
                dragStart = dragEnd;

                UpdateItems(false);
            }
        }
        else
        {
            // Coasting: velocity loses 10% each frame and stops below 3, or when the strip hits
            // either end. For example 27 goes to 24.3, then 21.9, and so on.
            if (Math.Abs(velocity) > 0.01f)
            {
                velocity *= 0.9f;

                if (Mathf.Abs(velocity) < 3)
                {
                    velocity = 0;
                    dragAmount = 0;
                }

                offsetX -= velocity;
                if (offsetX < -(shopItems.Length - 1) * buttonSize.x || offsetX > 0)
                {
                    velocity = 0;
                    dragAmount = 0;
                }
                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);
            }
            else
            {
                dragAmount = 0;
                // When idle, the strip glides toward the centred item's rest position, -index *
                // 270, closing 10% of the gap per frame at 60 fps.
                offsetX = Mathf.Lerp(offsetX, -selectedItemIndex * buttonSize.x, 0.1f * Time.unscaledDeltaTime * 60);
            }

            UpdateItems(false);
        }

        // Runs every frame so the training timer text stays current.
        UpdateBoardInfo();
    }

    /// <summary>
    /// Shows the centred board's name and its two stats, each from 0 to 10. Level 4 fills 0.4 of
    /// the bar and puts the slot at x = 172. During training it shows the timer and the finish
    /// buttons, then returns early so no start button appears. Otherwise it offers the start
    /// buttons.
    /// </summary>
    public void UpdateBoardInfo()
    {
        var id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        var board = GameState.Instance.data.GetBoard(id);

        itemNameText.text = board.name;

        heightUpgradeFill.fillAmount = board.height / 10f;
        accelerationUpgradeFill.fillAmount = board.acceleration / 10f;
        heightUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2((43 * board.height), 0);
        accelerationUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2((43 * board.acceleration), 0);

        if (board.trainingOn)
        {
            buttonStartHeight.SetActive(false);
            buttonStartHeightFree.SetActive(false);
            buttonStartAcceleration.SetActive(false);
            buttonStartAccelerationFree.SetActive(false);

            // If the timer has run out, GameState ends the training; the buttons keep the state
            // from the last frame.
            TimeSpan timeLeft = board.trainingTime - DateTime.UtcNow;
            if (timeLeft.TotalSeconds > 0)
            {
                // Print time.
                string timerText = string.Empty;
                // Under an hour it shows minutes and seconds (754 s gives "12m 34s"); otherwise
                // hours and minutes (5400 s gives "1h 30m").
                if (timeLeft.Hours < 1)
                {
                    timerText = string.Format("{0}m {1:D2}s", timeLeft.Minutes, timeLeft.Seconds);
                }
                else
                {
                    timerText = string.Format("{0}h {1:D2}m", timeLeft.Hours, timeLeft.Minutes);
                }

                // The skip cost comes from the trained stat's current level. A cost of 0 hides
                // both finish buttons, 1–2 offers the ad, and 3 or more offers gems with the cost
                // shown. Level 3 costs 3, so it offers gems.
                int costFinish = GetSkipCost(board.trainedSkill == 0 ? board.height : board.acceleration);

                if (board.trainedSkill == 0)
                {
                    heightTrainingText.enabled = true;
                    heightTrainingText.text = "Training!\n" + timerText;
                    heightUpgradeSlot.enabled = true;
                    if (costFinish > 0)
                    {
                        if (costFinish < 3)
                        {
                            buttonFinishHeightAd.SetActive(true);
                            buttonFinishHeightGems.SetActive(false);
                        }
                        else
                        {
                            buttonFinishHeightGems.SetActive(true);
                            buttonFinishHeightAd.SetActive(false);
                            heightGemCostText.text = costFinish.ToString();
                        }
                    }
                    else
                    {
                        buttonFinishHeightAd.SetActive(false);
                        buttonFinishHeightGems.SetActive(false);
                    }
                    buttonFinishAccelerationAd.SetActive(false);
                    buttonFinishAccelerationGems.SetActive(false);
                    accelerationUpgradeSlot.enabled = false;
                    accelerationTrainingText.enabled = false;
                }
                else
                {
                    accelerationTrainingText.enabled = true;
                    accelerationTrainingText.text = "Training!\n" + timerText;
                    accelerationUpgradeSlot.enabled = true;
                    if (costFinish > 0)
                    {
                        if (costFinish < 3)
                        {
                            buttonFinishAccelerationAd.SetActive(true);
                            buttonFinishAccelerationGems.SetActive(false);
                        }
                        else
                        {
                            buttonFinishAccelerationGems.SetActive(true);
                            buttonFinishAccelerationAd.SetActive(false);
                            accelerationGemCostText.text = costFinish.ToString();
                        }
                    }
                    else
                    {
                        buttonFinishAccelerationAd.SetActive(false);
                        buttonFinishAccelerationGems.SetActive(false);
                    }
                    buttonFinishHeightAd.SetActive(false);
                    buttonFinishHeightGems.SetActive(false);
                    heightUpgradeSlot.enabled = false;
                    heightTrainingText.enabled = false;
                }
            }

            return;
        }
        else
        {
            heightTrainingText.enabled = false;
            accelerationTrainingText.enabled = false;
            buttonFinishHeightAd.SetActive(false);
            buttonFinishHeightGems.SetActive(false);
            buttonFinishAccelerationAd.SetActive(false);
            buttonFinishAccelerationGems.SetActive(false);
        }

        // Start buttons appear only for unlocked boards below level 10. The free button shows
        // while duplicates remain; otherwise the coin button shows the next price, so height 2
        // shows 250.
        if (board.height < 10 && board.unlocked)
        {
            heightUpgradeSlot.enabled = true;
            heightCostText.text = GetUpgradeCost(board.height).ToString();
            buttonStartHeight.SetActive(board.duplicates <= 0);
            buttonStartHeightFree.SetActive(board.duplicates > 0);
        }
        else
        {
            heightUpgradeSlot.enabled = false;
            buttonStartHeight.SetActive(false);
            buttonStartHeightFree.SetActive(false);
        }

        if (board.acceleration < 10 && board.unlocked)
        {
            accelerationUpgradeSlot.enabled = true;
            accelerationCostText.text = GetUpgradeCost(board.acceleration).ToString();
            buttonStartAcceleration.SetActive(board.duplicates <= 0);
            buttonStartAccelerationFree.SetActive(board.duplicates > 0);
        }
        else
        {
            accelerationUpgradeSlot.enabled = false;
            buttonStartAcceleration.SetActive(false);
            buttonStartAccelerationFree.SetActive(false);
        }
    }

    /// <summary>
    /// _type 0 trains height; any other value trains acceleration. A duplicate is used first even
    /// when coins would cover the cost, and the cost is still reported in the transaction. The
    /// cooldown comes from the level before the upgrade, so level 3 trains for 1800 s. The stat
    /// itself only rises when training is finished.
    /// </summary>
    public void StartUpgrade(int _type)
    {
        var id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        var board = GameState.Instance.data.GetBoard(id);

        int cost = GetUpgradeCost(_type == 0 ? board.height : board.acceleration);

        if (board.duplicates > 0 || cost <= GameState.Instance.coinsCount)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_start, transform.position, pitchVariance.Mild);

            if (board.duplicates > 0)
            {
                board.duplicates--;
            }
            else if (cost <= GameState.Instance.coinsCount)
            {
                GameState.Instance.coinsCount -= cost;
            }

            // For height at level 3 this builds iap_id + "_upgrading_height_3".
            string transactionId = board.iap_id + "_upgrading_";
            transactionId += _type == 0 ? "height" : "acceleration";
            transactionId += "_" + (_type == 0 ? board.height : board.acceleration);
            SkaterGoliath.Instance.SendVirtualCurrencyPurchase(0, cost, transactionId, "upgrading");

            board.trainingOn = true;
            board.trainedSkill = _type;

            int cooldown = GetUpgradeCooldown(_type == 0 ? board.height : board.acceleration);
            board.trainingTime = DateTime.UtcNow.AddSeconds(cooldown);

            GameState.Instance.SaveBase();
            GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
            UpdateBoardInfo();
        }
        else
        {
            GameState.Instance.gameUI.ShowNotEnoughCoinsDialogue();
        }
    }

    /// <summary>
    /// Ends the running training early for the centred board. A skip cost of 0 does nothing. A cost
    /// of 1–2 only starts an ad, and the stat rises when FinishUpgradeAdFinished runs. A cost of 3
    /// or more is paid from goldCount, then the stat is raised, counted and saved.
    /// </summary>
    public void FinishUpgrade()
    {
        var id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        var board = GameState.Instance.data.GetBoard(id);

        if (board.trainingOn)
        {
            int cost = GetSkipCost(board.trainedSkill == 0 ? board.height : board.acceleration);
            if (cost > 0)
            {              
                if (cost < 3)
                {
                    GameState.Instance.ShowAd((int)adType.BoardTraining);
                }
                else if (GameState.Instance.goldCount >= cost)
                {
                    SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_complete, transform.position, pitchVariance.Mild);

                    GameState.Instance.goldCount -= cost;

                    string transactionId = board.iap_id + "_upgrading_";
                    transactionId += board.trainedSkill == 0 ? "height" : "acceleration";
                    transactionId += "_" + (board.trainedSkill == 0 ? board.height : board.acceleration);
                    SkaterGoliath.Instance.SendVirtualCurrencyPurchase(1, cost, transactionId, "upgrading");

                    string notification = String.Empty;
                    if (board.trainedSkill == 0)
                    {
                        board.height++;
                        notification = "Height upgrade of " + board.name.ToUpper() + " board is now complete!";
                    }
                    else
                    {
                        board.acceleration++;
                        notification = "Acceleration upgrade of " + board.name.ToUpper() + " board is now complete!";
                    }
                    board.upgrades++;

                    board.trainingOn = false;
                    GameState.Instance.SaveBase();
                    GameState.Instance.CheckAchievements();
                    UpdateBoardInfo();
                    GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
                    GameState.Instance.gameUI.ShowTrainingFinishedNotification(notification);
                }
                else
                {
                    GameState.Instance.gameUI.ShowNotEnoughGemsDialogue();
                }
            }
        }
    }

    /// <summary>
    /// Completes training for the board that is centred when it runs, with no charge. It raises the
    /// trained stat, adds to upgrades, clears trainingOn, saves and checks achievements.
    /// </summary>
    public void FinishUpgradeAdFinished()
    {
        var id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        var board = GameState.Instance.data.GetBoard(id);

        if (board.trainingOn)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_complete, transform.position, pitchVariance.Mild);

            string notification = String.Empty;
            if (board.trainedSkill == 0)
            {
                board.height++;
                notification = "Height upgrade of " + board.name.ToUpper() + " board is now complete!";
            }
            else
            {
                board.acceleration++;
                notification = "Acceleration upgrade of " + board.name.ToUpper() + " board is now complete!";
            }
            board.upgrades++;

            board.trainingOn = false;
            GameState.Instance.SaveBase();
            GameState.Instance.CheckAchievements();
            UpdateBoardInfo();
            GameState.Instance.gameUI.ShowTrainingFinishedNotification(notification);
        }
    }

    /// <summary>
    /// Each of the three tables holds ten entries, so _level must be 0 to 9. Level 0 costs 50
    /// coins.
    /// </summary>
    private int GetUpgradeCost(int _level)
    {
        int[] prices = { 50, 100, 250, 500, 750, 1000, 1250, 1500, 1750, 2000 };
        return prices[_level];
    }

    /// <summary>
    /// Training time in seconds for the level before the upgrade; level 0 trains for 20 s and level
    /// 9 for 86400 s.
    /// </summary>
    private int GetUpgradeCooldown(int _level)
    {
        int[] cooldowns = { 20, 120, 300, 1800, 3600, 7200, 14400, 28800, 43200, 86400 };
        return cooldowns[_level];
    }

    /// <summary>
    /// Gems needed to skip training at a level; 1 and 2 are handled by an ad instead. Level 0 costs
    /// 0, so that training cannot be skipped and runs its full 20 s.
    /// </summary>
    private int GetSkipCost(int _level)
    {
        int[] skipCosts = { 0, 1, 1, 3, 4, 4, 5, 5, 6, 6 };
        return skipCosts[_level];
    }
}
