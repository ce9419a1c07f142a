using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using SA.Android.Vending.Billing;
using SA.Android.GMS.Auth;
using SA.Android.GMS.Games;

/// <summary>
/// The start of the game and its shared state: saved progress and settings, purchases, rewarded ads,
/// music and the environment of the selected location.
/// </summary>
public class GameState : MonoBehaviour
{
	public static GameState Instance;

	public static gameState currentGameState;
	public static gameState previousGameState;

	public static string prefabsPath = "Prefabs/";
	public static string boardIconsPath = "Icons/Boards/";
	public static string locationIconsPath = "Icons/Locations/";
	public static string trickIconsPath = "Icons/Tricks/";
	public static string animationControllerPath = "Animations/";

	/// <summary>
	/// Screen pixels per unit of the 1080 wide reference layout, so a drag moves the carousels alike at any
	/// resolution.
	/// </summary>
	public static float screenScale
	{
		get { return Screen.width / 1080f; }
	}

	public Data data;
	public GameBoard board;
	public GameUI gameUI;
	public Camera mainCamera;
	public GameObject environment;
	public AudioSource musicSource;

	// Saved by SaveBase.
	public ObscuredInt coinsCount;
	public ObscuredInt goldCount;
	public bool tutorialComplete;
	public bool trickTutorialComplete;
	public bool trickCombineTutorialComplete;
	public bool vendingTutorialComplete;
	public bool saveMeOn = true;
	public bool musicOn = true;
	public bool soundOn = true;
	public bool leftHanded;
	public bool syncProgress;
	/// <summary>
	/// 1 when the player agreed to targeted ads.
	/// </summary>
	public int userConsent;
	public int noHighscoreGameplayRuns;
	public int prizesWonCount;
	public int spinCount;
	public int repeatableCounter;
	public bool ratingShown;
	public bool rated;
	public int ratingDismissedCount;
	public int pinataCount;
	public int currentAdValue;
	public DateTime freeSpinTime;
	public DateTime pinataTime;

	public bool rimLightOn = true;
	/// <summary>
	/// There is no iCloud on Android.
	/// </summary>
	public string iCloudToken = null;
	public string userCountry;
	/// <summary>
	/// Seconds of performance boost left.
	/// </summary>
	public float performanceBoostTimer;
	public int previousAdValue;
	/// <summary>
	/// One digit per paid prize for the first three prizes: 1 trick, 2 character, 3 location.
	/// </summary>
	public int prizesOrder = 123;
	public bool pickedUpPinata;

	public adType currentAdType;
	public Mc.Ads.AdPlacement rewardedPlacement;
	public Mc.Ads.AdPlacement interstitialsPlacement;

	const int spinCost = 100;
	const int minAdValue = 25;
	const int maxAdValue = 75;
	const float performanceBoostDuration = 600f;
	const float musicFadeDuration = 1f;

	/// <summary>
	/// Coins or gems each store pack gives; the gem packs are the ids with "gems".
	/// </summary>
	static readonly Dictionary<string, int> packAmounts = new Dictionary<string, int>
	{
		{ "flipskater.iap.coins01", 1000 },
		{ "flipskater.iap.coins02", 3000 },
		{ "flipskater.iap.coins03", 7500 },
		{ "flipskater.iap.coins04", 20000 },
		{ "flipskater.iap.gems01", 10 },
		{ "flipskater.iap.gems02", 35 },
		{ "flipskater.iap.gems03", 80 },
		{ "flipskater.iap.gems04", 200 },
	};

	/// <summary>
	/// Achievements unlocked when the finished upgrades of all characters and boards reach the count beside them.
	/// </summary>
	static readonly string[] achievementIds = { "achievement_first_upgrade", "achievement_5_upgrades", "achievement_10_upgrades", "achievement_25_upgrades", "achievement_50_upgrades" };
	static readonly int[] achievementUpgrades = { 1, 5, 10, 25, 50 };

	static readonly string[] euCountries = { "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
		"IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE" };

	Coroutine musicFade;

	void Awake()
	{
		Instance = this;

		userCountry = RegionInfo.CurrentRegion.TwoLetterISORegionName;

		data = new Data();
		LoadBase();
		data.LoadData();
	}

	void Start()
	{
		AN_Billing.Connect((AN_BillingConnectionResult result) =>
		{
			if(result.IsSucceeded)
			{
				data.InitLocalisedPrices(result.Inventory.Products);
			}
		});

		LoadEnvironment();
		board.Reset();

		rewardedPlacement = new Mc.Ads.AdPlacement("rewarded");
		rewardedPlacement.OnFinished += RewardedAdFinished;
		interstitialsPlacement = new Mc.Ads.AdPlacement("interstitial");

		if(musicOn)
		{
			FadeInMusic();
		}

		gameUI.ChangeState(gameState.MainMenu);
	}

	void Update()
	{
		// Real time, as the boost's countdown shows it, also while the game runs slowed.
		if(performanceBoostTimer > 0)
		{
			performanceBoostTimer -= Time.unscaledDeltaTime;
		}

		FinishDueTrainings();
	}

	/// <summary>
	/// A training ends at its UTC time, also one that ran out while the game was closed: the skill rises
	/// and the player is told, as when it is finished early with gems or an ad.
	/// </summary>
	void FinishDueTrainings()
	{
		foreach(Data.Board boardData in data.boards)
		{
			if(boardData.trainingOn && boardData.trainingTime <= DateTime.UtcNow)
			{
				if(boardData.trainedSkill == 0) boardData.height++; else boardData.acceleration++;
				boardData.upgrades++;
				boardData.trainingOn = false;
				TrainingFinished((boardData.trainedSkill == 0 ? "Height" : "Acceleration") + " upgrade of " + boardData.name.ToUpper() + " board is now complete!");
			}
		}

		foreach(Data.Character character in data.characters)
		{
			if(character.trainingOn && character.trainingTime <= DateTime.UtcNow)
			{
				if(character.trainedSkill == 0) character.technique++; else character.coincentration++;
				character.upgrades++;
				character.trainingOn = false;
				TrainingFinished((character.trainedSkill == 0 ? "Style" : "Earnings") + " training of " + character.name.ToUpper() + " is now complete!");
			}
		}
	}

	void TrainingFinished(string _notification)
	{
		SaveBase();
		CheckAchievements();
		gameUI.ShowTrainingFinishedNotification(_notification);
	}

	/// <summary>
	/// Choices that save nothing themselves (selections, trick toggles) are kept when the player leaves.
	/// </summary>
	void OnApplicationQuit()
	{
		SaveBase();
	}

	void LoadBase()
	{
		coinsCount = EncryptedPlayerPrefs.GetInt("coinsCount", 0);
		goldCount = EncryptedPlayerPrefs.GetInt("goldCount", 0);
		tutorialComplete = EncryptedPlayerPrefs.GetInt("tutorialComplete", 0) == 1;
		trickTutorialComplete = EncryptedPlayerPrefs.GetInt("trickTutorialComplete", 0) == 1;
		trickCombineTutorialComplete = EncryptedPlayerPrefs.GetInt("trickCombineTutorialComplete", 0) == 1;
		vendingTutorialComplete = EncryptedPlayerPrefs.GetInt("vendingTutorialComplete", 0) == 1;
		saveMeOn = EncryptedPlayerPrefs.GetInt("saveMeOn", 1) == 1;
		musicOn = EncryptedPlayerPrefs.GetInt("musicOn", 1) == 1;
		soundOn = EncryptedPlayerPrefs.GetInt("soundOn", 1) == 1;
		leftHanded = EncryptedPlayerPrefs.GetInt("leftHanded", 0) == 1;
		syncProgress = EncryptedPlayerPrefs.GetInt("syncProgress", 0) == 1;
		userConsent = EncryptedPlayerPrefs.GetInt("userConsent", 0);
		noHighscoreGameplayRuns = EncryptedPlayerPrefs.GetInt("noHighscoreGameplayRuns", 0);
		prizesWonCount = EncryptedPlayerPrefs.GetInt("prizesWonCount", 0);
		spinCount = EncryptedPlayerPrefs.GetInt("spinCount", 0);
		repeatableCounter = EncryptedPlayerPrefs.GetInt("repeatableCounter", 0);
		ratingShown = EncryptedPlayerPrefs.GetInt("ratingShown", 0) == 1;
		rated = EncryptedPlayerPrefs.GetInt("rated", 0) == 1;
		ratingDismissedCount = EncryptedPlayerPrefs.GetInt("ratingDismissedCount", 0);
		pinataCount = EncryptedPlayerPrefs.GetInt("pinataCount", 0);
		// A first start draws its first ad reward.
		currentAdValue = EncryptedPlayerPrefs.GetInt("currentAdValue", UnityEngine.Random.Range(minAdValue, maxAdValue + 1));

		// Both are ready at a first start. UIVending writes the free spin under "freeSpin" itself.
		freeSpinTime = ReadTimestamp("freeSpin", DateTime.UtcNow);
		pinataTime = ReadTimestamp("pinataTime", DateTime.UtcNow);
	}

	public void SaveBase()
	{
		EncryptedPlayerPrefs.SetInt("coinsCount", coinsCount);
		EncryptedPlayerPrefs.SetInt("goldCount", goldCount);
		EncryptedPlayerPrefs.SetInt("tutorialComplete", tutorialComplete ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("trickTutorialComplete", trickTutorialComplete ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("trickCombineTutorialComplete", trickCombineTutorialComplete ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("vendingTutorialComplete", vendingTutorialComplete ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("saveMeOn", saveMeOn ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("musicOn", musicOn ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("soundOn", soundOn ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("leftHanded", leftHanded ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("syncProgress", syncProgress ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("userConsent", userConsent);
		EncryptedPlayerPrefs.SetInt("noHighscoreGameplayRuns", noHighscoreGameplayRuns);
		EncryptedPlayerPrefs.SetInt("prizesWonCount", prizesWonCount);
		EncryptedPlayerPrefs.SetInt("spinCount", spinCount);
		EncryptedPlayerPrefs.SetInt("repeatableCounter", repeatableCounter);
		EncryptedPlayerPrefs.SetInt("ratingShown", ratingShown ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("rated", rated ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("ratingDismissedCount", ratingDismissedCount);
		EncryptedPlayerPrefs.SetInt("pinataCount", pinataCount);
		EncryptedPlayerPrefs.SetInt("currentAdValue", currentAdValue);

		WriteTimestamp("freeSpin", freeSpinTime);
		WriteTimestamp("pinataTime", pinataTime);

		data.Save();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Stored as the DateTime's binary value, which keeps its kind (UTC).
	/// </summary>
	public void WriteTimestamp(string _key, DateTime _time)
	{
		EncryptedPlayerPrefs.SetString(_key, _time.ToBinary().ToString());
	}

	public DateTime ReadTimestamp(string _key, DateTime _default)
	{
		if(!EncryptedPlayerPrefs.HasKey(_key)) return _default;

		return DateTime.FromBinary(long.Parse(EncryptedPlayerPrefs.GetString(_key)));
	}

	/// <summary>
	/// Back ease-out: from b to b + c over duration d, overshooting a little before it settles.
	/// </summary>
	public static float BackEaseOut(float t, float b, float c, float d)
	{
		float s = 1.70158f;
		t = t / d - 1f;
		return c * (t * t * ((s + 1f) * t + s) + 1f) + b;
	}

	/// <summary>
	/// After _delay, activates _obj and pops it in from nothing to its current scale; unscaled time, so it
	/// also runs while the game is paused.
	/// </summary>
	public IEnumerator EaseIn(GameObject _obj, float _duration, float _delay = 0f)
	{
		float startTime = Time.unscaledTime;
		while(Time.unscaledTime - startTime < _delay)
		{
			yield return null;
		}

		Vector3 targetScale = _obj.transform.localScale;
		_obj.transform.localScale = Vector3.zero;
		_obj.SetActive(true);

		startTime = Time.unscaledTime;
		while(Time.unscaledTime - startTime < _duration)
		{
			_obj.transform.localScale = targetScale * BackEaseOut(Time.unscaledTime - startTime, 0f, 1f, _duration);
			yield return null;
		}

		_obj.transform.localScale = targetScale;
	}

	public int GetSpinCost()
	{
		return spinCost;
	}

	/// <summary>
	/// Draws the coins the next rewarded video (or pinata) gives.
	/// </summary>
	public void GenerateNewAdValue()
	{
		currentAdValue = UnityEngine.Random.Range(minAdValue, maxAdValue + 1);
	}

	public bool IsEUCountry(string _countryCode)
	{
		return Array.IndexOf(euCountries, _countryCode) >= 0;
	}

	/// <summary>
	/// The selected location's prefab replaces the previous environment; its ambient sound plays while sound
	/// is on.
	/// </summary>
	public void LoadEnvironment()
	{
		if(environment != null)
		{
			Destroy(environment);
		}

		Data.Location location = data.GetLocation(data.selectedLocationId);
		environment = Instantiate(Resources.Load(prefabsPath + location.prefab_name)) as GameObject;
		environment.SetActive(true);

		if(soundOn)
		{
			environment.GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Removes the pickups the run spawned.
	/// </summary>
	public void ClearPickups()
	{
		foreach(GameObject pickup in board.spawnedPickups)
		{
			Destroy(pickup);
		}
		board.spawnedPickups.Clear();
	}

	public void FadeInMusic()
	{
		FadeMusic(1f);
	}

	public void FadeOutMusic()
	{
		FadeMusic(0f);
	}

	void FadeMusic(float _targetVolume)
	{
		if(musicFade != null)
		{
			StopCoroutine(musicFade);
		}
		musicFade = StartCoroutine(FadeMusicCoroutine(_targetVolume));
	}

	IEnumerator FadeMusicCoroutine(float _targetVolume)
	{
		if(_targetVolume > 0 && !musicSource.isPlaying)
		{
			musicSource.volume = 0f;
			musicSource.Play();
		}

		float startVolume = musicSource.volume;
		float startTime = Time.unscaledTime;
		while(Time.unscaledTime - startTime < musicFadeDuration)
		{
			musicSource.volume = Mathf.Lerp(startVolume, _targetVolume, (Time.unscaledTime - startTime) / musicFadeDuration);
			yield return null;
		}

		musicSource.volume = _targetVolume;
		if(_targetVolume <= 0)
		{
			musicSource.Stop();
		}
		musicFade = null;
	}

	/// <summary>
	/// Buys a store product: a paid location or character is unlocked, a coin or gem pack adds its amount.
	/// </summary>
	public void PurchaseItem(string _iap_id)
	{
		AN_Billing.Purchase(AN_Billing.GetProductById(_iap_id), (AN_BillingPurchaseResult result) =>
		{
			UIPurchase purchaseDialogue = gameUI.UIPurchase.GetComponent<UIPurchase>();

			if(!result.IsSucceeded)
			{
				purchaseDialogue.Show("Purchase failed", "The purchase could not be completed.", true);
				return;
			}

			if(data.GetLocation(_iap_id) != null)
			{
				data.GetLocation(_iap_id).unlocked = true;
			}
			else if(data.GetCharacter(_iap_id) != null)
			{
				data.GetCharacter(_iap_id).unlocked = true;
			}
			else if(packAmounts.ContainsKey(_iap_id))
			{
				if(_iap_id.Contains("gems"))
				{
					goldCount += packAmounts[_iap_id];
				}
				else
				{
					coinsCount += packAmounts[_iap_id];
				}
			}

			SaveBase();

			gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
			gameUI.UIMap.GetComponent<UIMap>().UpdateItemsInfo();
			gameUI.UICharacter.GetComponent<UICharacter>().UpdateItemsInfo();
			gameUI.UICharacter.GetComponent<UICharacter>().UpdateItems(true);

			purchaseDialogue.Show("Purchase complete", "Thank you! Your purchase is ready.", true);
		});
	}

	/// <summary>
	/// _type is an adType value; the ad shows now if one is ready, otherwise UIVideoAd waits for one.
	/// </summary>
	public void ShowAd(int _type)
	{
		currentAdType = (adType)_type;

		// Asking for the Save Me video closes the offer, so its timer cannot end the run while the ad loads or plays.
		if(currentAdType == adType.SaveMe)
		{
			gameUI.UISaveMe.GetComponent<UIDialogue>().Close();
		}

		gameUI.UIVideoAd.GetComponent<UIVideoAd>().ShowAd(currentAdType);

		if(rewardedPlacement.IsReady())
		{
			rewardedPlacement.Show();
		}
	}

	void RewardedAdFinished(bool _rewarded)
	{
		UIVideoAd videoAd = gameUI.UIVideoAd.GetComponent<UIVideoAd>();

		if(!_rewarded)
		{
			videoAd.ShowNoAds();
			return;
		}

		switch(currentAdType)
		{
			case adType.Coins:
				previousAdValue = currentAdValue;
				coinsCount += currentAdValue;
				GenerateNewAdValue();
				videoAd.ShowPostAd(previousAdValue, currentAdValue);
				break;

			case adType.DoubleUp:
				coinsCount += previousAdValue;
				videoAd.ShowDoubleUpPostAd(previousAdValue);
				break;

			case adType.SaveMe:
				// The rewards without a post-ad dialogue close the connecting screen.
				gameUI.UIVideoAd.SetActive(false);
				board.SaveMe();
				gameUI.ChangeState(gameState.Game);
				break;

			case adType.PerformanceBoost:
				gameUI.UIVideoAd.SetActive(false);
				performanceBoostTimer = performanceBoostDuration;
				gameUI.UIBoostNotification.SetActive(true);
				gameUI.UIGameOver.GetComponent<UIGameOver>().Refresh();
				break;

			case adType.CharacterTraining:
				gameUI.UIVideoAd.SetActive(false);
				gameUI.UICharacter.GetComponent<UICharacter>().FinishTrainingAdFinished();
				break;

			case adType.BoardTraining:
				gameUI.UIVideoAd.SetActive(false);
				gameUI.UIBoard.GetComponent<UIBoard>().FinishUpgradeAdFinished();
				break;
		}

		SaveBase();
	}

	/// <summary>
	/// Unlocks, when signed in to Google Play, the achievements the finished upgrades have reached.
	/// </summary>
	public void CheckAchievements()
	{
		if(AN_GoogleSignIn.GetLastSignedInAccount() == null) return;

		int upgrades = 0;
		foreach(Data.Character character in data.characters)
		{
			upgrades += character.upgrades;
		}
		foreach(Data.Board boardData in data.boards)
		{
			upgrades += boardData.upgrades;
		}

		AN_AchievementsClient client = AN_Games.GetAchievementsClient();
		for(int i = 0; i < achievementIds.Length; i++)
		{
			if(upgrades >= achievementUpgrades[i])
			{
				client.Unlock(achievementIds[i]);
			}
		}
	}

	public void GoogleSignIn()
	{
		AN_GoogleSignIn.SignIn((AN_GoogleSignInResult result) =>
		{
			if(result.IsSucceeded)
			{
				Debug.Log("Signed in as " + result.Account.GetDisplayName());
				// Upgrades finished while signed out unlock their achievements now.
				CheckAchievements();
			}
			else
			{
				Debug.Log("Google sign-in failed");
			}
		});
	}

	/// <summary>
	/// There are no device notifications here, so the schedule is only logged. Id 0 is the free prize,
	/// id 1 the pinata.
	/// </summary>
	public void SetUpNotification(int _id, int _minutes)
	{
		Debug.Log("Local notification " + _id + " scheduled for " + DateTime.UtcNow.AddMinutes(_minutes).ToString("u"));
	}

	public void RatingDismissed()
	{
		ratingDismissedCount++;
		SaveBase();
	}

	public void LoadBaseCloud()
	{
		if(syncProgress)
		{
			data.LoadCloudData();
		}
	}
}
