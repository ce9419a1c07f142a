/*
 * Runs a location picker made of two linked controls: a horizontal strip of location cards that
 * scrolls when dragged, and a 3D planet model that turns when the lower half of the screen is
 * dragged. Init builds one card and one navigation image per location from the game data. OnEnable
 * refreshes the cards' buy and select state and decides which screen the back key returns to. Each
 * frame, Update turns pointer input into the strip offset offsetX and a planet angle, lets both
 * coast with decaying speed after release, and calls UpdateItems. UpdateItems finds the card
 * nearest the center, eases card and pin scales, and sets the planet's target rotation once the
 * strip settles. The card buttons ignore taps that end a drag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMap : MonoBehaviour
{

    /// <summary>
    /// Map pins, indexed in step with the location list; UpdateItems and Update read
    /// mapLocations[i] for every card index, so this array needs at least as many entries as there
    /// are locations.
    /// </summary>
    public GameObject[] mapLocations;
    public Transform planetCenter;
    public GameObject planetModel;

    /// <summary>
    /// Only the x value is read: card i sits at x = i * 400, so the strip is centered on card i
    /// when offsetX = -i * 400.
    /// </summary>
    Vector2 buttonSize = new Vector2(400, 250);
    /// <summary>
    /// dragStart is moved to the pointer every frame, so it yields per-frame deltas;
    /// planetDragStart stays at the press point, so the planet angle follows the whole drag.
    /// </summary>
    Vector2 dragStart, planetDragStart;
    Quaternion startingPlanetRotation = Quaternion.identity;
    /// <summary>
    /// Planet drag offset in degrees from the last frame of a drag, reused after release as
    /// decaying spin.
    /// </summary>
    float lastDiff;
    bool dragging, draggingPlanet, lastDragWasPlanet;
    /// <summary>
    /// Pointer travel in pixels, summed since the last press; the card buttons do nothing when it
    /// exceeds 20.
    /// </summary>
    float lastDragLength;
    /// <summary>
    /// Planet yaw in degrees, eased toward the drag target rather than set directly.
    /// </summary>
    float currAngle;

    // Items
    private int previousItemIndex = -1, previousHighlightedItemIndex = -1;
    /// <summary>
    /// The card the strip settles on: at rest, offsetX is eased toward -selectedItemIndex * 400.
    /// </summary>
    public int selectedItemIndex;
    int highlightedItemIndex;
    /// <summary>
    /// Target scales: cards go to 0.7 or 1, map pins to 0.8 or 1.5, depending on whether they are
    /// highlighted.
    /// </summary>
    static float unselectedScale = .7f, selectedScale = 1f, pointerUnselectedScale = .8f, pointerSelectedScale = 1.5f;
    /// <summary>
    /// offsetX is kept within [-(count-1) * 400, 0]. velocity is the last per-frame drag delta and
    /// serves as coasting speed.
    /// </summary>
    float selectedPosX, offsetX, velocity;
    GameObject[] shopItems, navigationItems;
    public Transform itemsSlotsHolder;

    /// <summary>
    /// Screen that the Android back key returns to.
    /// </summary>
    public gameState previousGameState;

    // Map Navigation
    public Sprite[] navigationSprites;
    public GameObject mapNavigationHolder;

    Quaternion targetRotation=Quaternion.identity;

    [Header("UI Text")]
    public TextMeshProUGUI countText;

    void Awake()
    {
        // Cards are built here so that OnEnable, which runs after Awake, has cards to refresh.
        Init();
    }

    void OnEnable()
    {
        GameState.Instance.data.LoadLocationsCloud();

        // When coming from the character or board screen, take over that screen's own return
        // target. If that target is the map itself, keep the value from earlier. Arrivals from any
        // other screen also leave the value unchanged.
        if (GameState.previousGameState == gameState.Character)
        {
            if (GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().previousGameState != gameState.Map)
            {
                previousGameState = GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().previousGameState;
            }
        }
        else if (GameState.previousGameState == gameState.Board)
        {
            if (GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().previousGameState != gameState.Map)
            {
                previousGameState = GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().previousGameState;
            }
        }
        else if (GameState.previousGameState == gameState.MainMenu || GameState.previousGameState == gameState.GameOver)
        {
            previousGameState = GameState.previousGameState;
        }
        UpdateItemsInfo();
        // true keeps the highlight and move sounds silent on this first pass.
        UpdateItems(true);
    }

    public void Init()
    {
        int num = GameState.Instance.data.locations.Count;

        shopItems = new GameObject[num];
        navigationItems = new GameObject[num];

        for (int i = 0; i < num; i++)
        {
            // Each card is placed one slot width further right. SetParent with false keeps that
            // local placement under the holder.
            shopItems[i] = Instantiate(Resources.Load(GameState.prefabsPath + "MapButton"), new Vector3(i * buttonSize.x, 0, 0), Quaternion.identity) as GameObject;
            shopItems[i].GetComponent<ShopButton>().iap_id = GameState.Instance.data.locations[i].iap_id;
            // The icon name pads the id to two digits, e.g. id 7 gives "Location_icon_07".
            shopItems[i].GetComponent<ShopButton>().itemImage.sprite = Resources.Load<Sprite>(GameState.locationIconsPath + "Location_icon_" + GameState.Instance.data.locations[i].id.ToString("00"));
            shopItems[i].GetComponent<ShopButton>().itemNameText.text = GameState.Instance.data.locations[i].name;

            shopItems[i].SetActive(true);

            shopItems[i].transform.SetParent(itemsSlotsHolder, false);

            // NAVIGATION
            navigationItems[i] = Instantiate(Resources.Load(GameState.prefabsPath + "MapNavigationImage"), Vector3.zero, Quaternion.identity) as GameObject;
            navigationItems[i].SetActive(true);
            navigationItems[i].transform.SetParent(mapNavigationHolder.transform, false);

            // The card whose location matches the stored selection becomes selected; if none
            // matches, selectedItemIndex keeps its previous value.
            if (GameState.Instance.data.locations[i].id == GameState.Instance.data.selectedLocationId)
            {
                selectedItemIndex = i;
            }
        }

        // This call only has an effect now: during the earlier checks shopItems was still null.
        UpdateItemsInfo();

        // Snaps the strip so the selected card is centered, e.g. index 2 gives offsetX -800.
        offsetX = -selectedItemIndex * buttonSize.x;
        itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);

        // Shows unlocked/total, e.g. 10 locations with 3 locked gives "7/10".
        countText.text = (GameState.Instance.data.locations.Count - GameState.Instance.data.GetLockedLocationCount()).ToString() + "/" + GameState.Instance.data.locations.Count.ToString();
    }

    public void UpdateItemsInfo()
    {
        // Before Init has built the cards there is nothing to refresh.
        if (shopItems==null) return;

        for (int i = 0; i < shopItems.Length; i++)
        {
            string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
            Data.Location location = GameState.Instance.data.GetLocation(iap_id);
            // A locked card shows buy and vending controls. An unlocked card shows exactly one of
            // select or selected, depending on whether it is the current location.
            if (!location.unlocked)
            {
                shopItems[i].GetComponent<ShopButton>().buyButton.SetActive(true);
                shopItems[i].GetComponent<ShopButton>().priceText.text = location.price;
                shopItems[i].GetComponent<ShopButton>().selectButton.gameObject.SetActive(false);
                shopItems[i].GetComponent<ShopButton>().selectedButton.gameObject.SetActive(false);
                shopItems[i].GetComponent<ShopButton>().vendingButton.SetActive(true);
            }
            else
            {
                shopItems[i].GetComponent<ShopButton>().buyButton.SetActive(false);
                shopItems[i].GetComponent<ShopButton>().selectButton.gameObject.SetActive(location.id != GameState.Instance.data.selectedLocationId ? true : false);
                shopItems[i].GetComponent<ShopButton>().selectedButton.gameObject.SetActive(location.id == GameState.Instance.data.selectedLocationId ? true : false);
                shopItems[i].GetComponent<ShopButton>().vendingButton.SetActive(false);
            }
            shopItems[i].GetComponent<ShopButton>().highscoreText.text = "Highscore: <color=#FFCB00>" + location.highscore.ToString();
            shopItems[i].GetComponent<ShopButton>().flipsText.text = "Most Flips: <color=#FFCB00>" + location.flips.ToString();
            // Height is shown with one decimal, e.g. 12.345 becomes "12.3m".
            shopItems[i].GetComponent<ShopButton>().vertText.text = "Highest Vert: <color=#FFCB00>" + location.highestVert.ToString("F1") + "m";
        }
        countText.text = (GameState.Instance.data.locations.Count - GameState.Instance.data.GetLockedLocationCount()).ToString() + "/" + GameState.Instance.data.locations.Count.ToString();
    }

    public void UpdateItems(bool _firstRun)
    {
        if (shopItems == null) return;
        for (int i = 0; i < shopItems.Length; i++)
        {
            float s = 1;
            float s1 = 1;

            bool highlighted = false;
            // A card is highlighted when its center lies within half a slot of the strip center.
            // E.g. with offsetX -750, card 2 gives |800 - 750| = 50 and is highlighted; card 1
            // gives 350 and is not.
            if (Mathf.Abs(i * buttonSize.x + offsetX) < buttonSize.x / 2)
            {
                highlightedItemIndex = i;
                // The highlight sound plays only when the highlight moves to a different card.
                if (previousHighlightedItemIndex != highlightedItemIndex)
                {
                    previousHighlightedItemIndex = highlightedItemIndex;
                    if (!_firstRun) SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_world_location_highlight, transform.position, pitchVariance.None, 1f);
                }
                // Selection commits only once the strip has nearly stopped (|velocity| < 2) and
                // the button is up, so passing over cards mid-drag does not select them.
                if (Mathf.Abs(velocity) < 2f && !(Input.GetMouseButton(0)))
                {
                    selectedItemIndex = i;
                    if (previousItemIndex != selectedItemIndex)
                    {
                        if (!_firstRun) SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_world_location_moveTo, transform.position, pitchVariance.Mild,1f);
                        s = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10);

                        string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
                        Data.Location location = GameState.Instance.data.GetLocation(iap_id);

                        if (mapLocations[i] != null)
                        {
                            // rotA turns the pin's direction onto forward, and rotB turns forward
                            // onto the fixed direction (0, 0.5, -1). Their product therefore
                            // carries the pin direction onto that fixed direction; Update slerps
                            // the planet toward it.
                            Vector3 vDir = mapLocations[i].transform.localPosition.normalized;
                            Vector3 vUp = new Vector3(0f, 0.5f, -1);

                            var rotA = Quaternion.Inverse(Quaternion.LookRotation(vDir, Vector3.up));
                            var rotB = Quaternion.LookRotation(vUp, Vector3.up);

                            targetRotation = rotB * rotA;
                        }

                        // previousItemIndex is -1 until the first commit. That first commit only
                        // records the index, and the button states come from UpdateItemsInfo.
                        if (previousItemIndex >= 0)
                        {
                            if (!location.unlocked)
                            {
                                shopItems[i].GetComponent<ShopButton>().buyButton.SetActive(true);
                                shopItems[i].GetComponent<ShopButton>().selectButton.gameObject.SetActive(false);
                                shopItems[i].GetComponent<ShopButton>().selectedButton.gameObject.SetActive(false);
                                shopItems[i].GetComponent<ShopButton>().vendingButton.SetActive(true);
                            }
                            else
                            {
                                shopItems[i].GetComponent<ShopButton>().buyButton.SetActive(false);
                                shopItems[i].GetComponent<ShopButton>().selectButton.gameObject.SetActive(location.id != GameState.Instance.data.selectedLocationId ? true : false);
                                shopItems[i].GetComponent<ShopButton>().selectedButton.gameObject.SetActive(location.id == GameState.Instance.data.selectedLocationId ? true : false);
                                shopItems[i].GetComponent<ShopButton>().vendingButton.SetActive(false);
                            }
                        }
                        previousItemIndex = selectedItemIndex;
                    }
                }

                // The holder position is reapplied from offsetX in both branches, so the strip
                // follows offsetX on every call.
                itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
                highlighted = true;

                // Each call closes a fraction unscaledDeltaTime * 10 of the remaining gap, about
                // 1/6 at 60 fps.
                s = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10);
                s1 = Mathf.Lerp(mapLocations[i].transform.localScale.x, pointerSelectedScale, Time.unscaledDeltaTime * 10);
            }
            else
            {
                itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
                s = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime * 10);
                s1 = Mathf.Lerp(mapLocations[i].transform.localScale.x, pointerUnselectedScale, Time.unscaledDeltaTime * 10);
            }

            shopItems[i].GetComponent<RectTransform>().localScale = new Vector3(s, s, 1);
            mapLocations[i].transform.localScale = new Vector3(s1, s1, s1);
            // Element 1 of navigationSprites marks the highlighted card and element 0 the others,
            // so the array needs two sprites.
            navigationItems[i].GetComponent<Image>().sprite = navigationSprites[highlighted ? 1 : 0];
        }
    }

    public void ButtonSelect(string _iap_id)
    {
        // A release over a card after dragging more than 20 pixels counts as a drag, not a tap.
        if (lastDragLength > 20) return;

        Debug.Log("Select");
        // Locked locations cannot be selected. On success the environment is reloaded, the board
        // is reset and the main menu opens.
        if (GameState.Instance.data.GetLocation(_iap_id).unlocked)
        {
            GameState.Instance.data.selectedLocationId = GameState.Instance.data.GetLocation(_iap_id).id;
            UpdateItemsInfo();
            GameState.Instance.LoadEnvironment();
            GameState.Instance.board.Reset();
            GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
        }
    }



    public void ButtonBuy(string _iap_id)
    {
        if (lastDragLength > 20) return;
        GameState.Instance.PurchaseItem(_iap_id);
    }

    public void ButtonVending()
    {
        if (lastDragLength > 20) return;

        GameState.Instance.gameUI.ChangeState(gameState.Vending);
    }

    void Update()
    {
        // The Android back key returns to the screen stored in previousGameState.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            GameState.Instance.gameUI.ChangeState(previousGameState);
        }

        if (Input.GetMouseButtonDown(0))
        {
            dragStart = Input.mousePosition;
            planetDragStart = dragStart;

            lastDragLength = 0;

            // Any press drags the strip; a press in the lower half of the screen also turns the
            // planet.
            if (dragStart.y<Screen.height/2f) {
                draggingPlanet = true;
                startingPlanetRotation = planetModel.transform.rotation;
                currAngle = startingPlanetRotation.eulerAngles.y;
            }

            dragging = true;
        }

        if (Input.GetMouseButtonUp(0))
        {

            // The final rotation and angle are stored as the base for coasting. The pin nearest
            // the camera is only used in the log line.
            if (draggingPlanet) {
                startingPlanetRotation = planetModel.transform.rotation;
                currAngle = startingPlanetRotation.eulerAngles.y;

                lastDragWasPlanet = true;

                float minDistance = float.MaxValue;
                int closestPinIndex = 0;
                for (int i = 0; i < shopItems.Length; i++)
                {
                    float distance = Vector3.Distance(mapLocations[i].transform.position, GameState.Instance.mainCamera.transform.position);

                    if (distance < minDistance) {
                        minDistance = distance;
                        closestPinIndex = i;
                    }
                }

                Debug.Log("selectedItemIndex:"+selectedItemIndex+ " ("+mapLocations[closestPinIndex].name+")");

            } else {
                lastDragWasPlanet = false;
            }

            draggingPlanet = false;
            dragging = false;

            UpdateItems(false);
        }

        if (Input.GetMouseButton(0))
        {
            // Pointer input is ignored while the purchase overlay is active.
            if (!GameState.Instance.gameUI.UIPurchase.activeSelf)
            {

                if (draggingPlanet) {
                    Vector2 dragEnd = Input.mousePosition;

                    // Horizontal travel since the press, divided by screenScale and scaled by 0.3.
                    // E.g. a 200 pixel drag to the left at scale 1 adds 60 degrees to the starting
                    // yaw.
                    float diff = ((planetDragStart - dragEnd).x / GameState.screenScale) * 0.3f;
                    lastDiff = diff;

                    currAngle = Mathf.Lerp(currAngle, startingPlanetRotation.eulerAngles.y + diff, Time.deltaTime * 5f);

                    planetModel.transform.rotation = Quaternion.Euler(planetModel.transform.eulerAngles.x, currAngle, planetModel.transform.eulerAngles.z);
                }

                if (dragging) {
                    Vector2 dragEnd = Input.mousePosition;

                    lastDragLength += (dragStart - dragEnd).magnitude;

                    // Dragging right makes the delta negative and raises offsetX. The clamp stops
                    // the strip at the first card (0) and the last card (-(count-1) * 400).
                    offsetX -= (dragStart - dragEnd).x / GameState.screenScale;
                    offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);

                    velocity = (dragStart - dragEnd).x / GameState.screenScale;

                    // Resetting the start point means the next frame measures only new movement.
                    dragStart = dragEnd;
                    UpdateItems(false);
                }
            }
        }
        else
        {
            bool velocityActive = false;

            // Planet coasting: lastDiff shrinks by 0.9 per frame and drops to 0 below 2, e.g. 60,
            // 54, 48.6 and so on.
            if (lastDragWasPlanet && Mathf.Abs(lastDiff) >0.01f) {
                lastDiff *= 0.9f;

                if (Mathf.Abs(lastDiff) < 2f) {
                    lastDiff = 0;
                }

                currAngle += Mathf.Lerp(0f, lastDiff, Time.deltaTime * 5f);

                planetModel.transform.rotation = Quaternion.Euler(planetModel.transform.eulerAngles.x, currAngle, planetModel.transform.eulerAngles.z);
            }

            // Strip coasting: velocity shrinks by 0.9 per frame and is zeroed once it falls below
            // 3, e.g. 10, 9, 8.1 and so on.
            if (Mathf.Abs(velocity ) > 0.01f)
            {
                velocity *= 0.9f;
                if (Mathf.Abs(velocity) < 3f )
                {
                    velocity = 0f;

                }
                offsetX -= velocity;
                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);

                velocityActive = true;
            }
            else
            {
                // At rest the strip eases about 10% per frame at 60 fps toward the selected card.
                offsetX = Mathf.Lerp(offsetX, -selectedItemIndex * buttonSize.x, 0.1f * Time.unscaledDeltaTime * 60);
                lastDiff = 0;
            }

            UpdateItems(false);

            // The planet turns toward the selected pin only while the strip is not coasting.
            if (!draggingPlanet && !velocityActive ) {
                planetModel.transform.rotation = Quaternion.Slerp(planetModel.transform.rotation, targetRotation, 0.1f * Time.deltaTime * 60);
            }
        }
    }
}
