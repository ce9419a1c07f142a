using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using TMPro;

using SA.Android.GMS.Common;
using SA.Android.GMS.Auth;
using SA.Android.App;
using SA.Android.Content;
using SA.Android.GMS.Games;

public class UISettings : MonoBehaviour {
	
	public UIToggle 		tutorialToggle;
	public UIToggle 		detialToggle;
	public UIToggle 		saveMeToggle;
	public UIToggle 		musicToggle;
	public UIToggle 		sfxToggle;
	public UIToggle 		announcerToggle;
	public UIToggle 		targetedAdsToggle;
	public UIToggle			leftHandedToggle;
	public UIToggle			syncProgressToggle;

	public GameObject		targetedAdsGroup;
	public TextMeshProUGUI  iCloudText;
	public GameObject		UISyncProgress;
	public GameObject		syncProgressGroup;
	public GameObject		restorePurchasesGroup;
	public GameObject		googleAchievementsGroup;
	public TextMeshProUGUI	versionText;

	void OnEnable() {
		googleAchievementsGroup.SetActive(true);


		syncProgressGroup.SetActive(false);
		restorePurchasesGroup.SetActive(false);

		iCloudText.enabled = false;

		UISyncProgress.SetActive(false);

		tutorialToggle.SetOn(!GameState.Instance.tutorialComplete);
		detialToggle.SetOn(true);
		saveMeToggle.SetOn(GameState.Instance.saveMeOn);
		musicToggle.SetOn(GameState.Instance.musicOn);
		sfxToggle.SetOn(GameState.Instance.soundOn);
		leftHandedToggle.SetOn(GameState.Instance.leftHanded);
		announcerToggle.SetOn(true);

		syncProgressToggle.SetOn(GameState.Instance.syncProgress);

		// EU users only - START
		if (GameState.Instance.IsEUCountry(GameState.Instance.userCountry)) {
			targetedAdsGroup.SetActive(true);
			targetedAdsToggle.SetOn(GameState.Instance.userConsent == 1);
		} else {
			targetedAdsGroup.SetActive(false);
		}
		// EU users only - END

		iCloudText.text = "iCloud: " + (GameState.Instance.iCloudToken == null ? "OFF" : "ON");

		versionText.text = "ver " + Application.version;
	}

	void Update() {
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			// go back or close the dialogue
			if(UISyncProgress.activeSelf) {
				UISyncProgress.GetComponent<UIDialogue>().Close();
			} else {
				GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
			}
		}
	}

	public void ButtonBack() {
		GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
	}

	public void ButtonTutorial() {
		GameState.Instance.tutorialComplete = !GameState.Instance.tutorialComplete;
		
		tutorialToggle.SetOn(!GameState.Instance.tutorialComplete);

		// Also the specific tutorial switches should be set
		GameState.Instance.trickTutorialComplete = GameState.Instance.tutorialComplete;
		GameState.Instance.trickCombineTutorialComplete = GameState.Instance.tutorialComplete;
		GameState.Instance.vendingTutorialComplete = GameState.Instance.tutorialComplete;
		
		if(!GameState.Instance.tutorialComplete) {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None);
		} else {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None);
		}
	}
	
	public void ButtonHighDetail() {
	}
	
	public void ButtonSaveMe() {
		GameState.Instance.saveMeOn = !GameState.Instance.saveMeOn;
		
		saveMeToggle.SetOn(GameState.Instance.saveMeOn);
		
		if(GameState.Instance.saveMeOn) {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None);
		} else {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None);
		}
	}
	
	public void ButtonMusic() {
		GameState.Instance.musicOn = !GameState.Instance.musicOn;
		
		musicToggle.SetOn(GameState.Instance.musicOn);

		if(GameState.Instance.musicOn) {
			GameState.Instance.FadeInMusic();
		} else {
			GameState.Instance.FadeOutMusic();
		}
		
		if(GameState.Instance.musicOn) {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None);
		} else {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None);
		}
	}
	
	public void ButtonSfx() {
		GameState.Instance.soundOn = !GameState.Instance.soundOn;
		
		sfxToggle.SetOn(GameState.Instance.soundOn);
		
		if(!GameState.Instance.soundOn) {
			GameState.Instance.environment.GetComponent<AudioSource>().Stop();
		} else {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None);
		}
	}
	
	public void ButtonLeftHanded() {
		GameState.Instance.leftHanded = !GameState.Instance.leftHanded;
		
		leftHandedToggle.SetOn(GameState.Instance.leftHanded);
		
		if(GameState.Instance.leftHanded) {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None);
		} else {
        	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None);
		}
	}
	
	public void ButtonSyncProgress() {
		if(!GameState.Instance.syncProgress) {
			UISyncProgress.GetComponent<UIDialogue>().Show();

			if(GameState.Instance.iCloudToken != null && !GameState.Instance.iCloudToken.Equals(string.Empty)) {
				GameState.Instance.syncProgress = true;
				SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None);
				GameState.Instance.data.LoadCloudData();
			}
		} else {
			GameState.Instance.syncProgress = false;
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None);
		}

		syncProgressToggle.SetOn(GameState.Instance.syncProgress);
	}
	
	public void ButtonAnnouncer() {
	}
	
	public void ButtonTargetedAds() {
		if(GameState.Instance.userConsent == 1) {
			GameState.Instance.gameUI.ShowGDPRDialogue("settings_popup");
			SkaterGoliath.Instance.SendPrivacyPolicyConsent("impression", string.Empty, "settings_popup");
		} else {
			GameState.Instance.userConsent = 1;

			SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "gave_ad_permission","settings");
			RefreshGDPR();
		}
    	SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None);
	}

	public void RefreshGDPR() {
		targetedAdsToggle.SetOn(GameState.Instance.userConsent == 1);

		GameState.Instance.SaveBase();
		#if !UNITY_WEBGL
		Mc.Ads.Configurator.SetUserConsentGDPR(GameState.Instance.userConsent == 1);
		#endif
	}

	public void RestoreIAP() {
	}

	public void ButtonGoogleAchievements() {
		#if UNITY_ANDROID
		int googlePlayStatus= AN_GoogleApiAvailability.IsGooglePlayServicesAvailable();
		if(googlePlayStatus == AN_ConnectionResult.SUCCESS) {
			AN_GoogleSignInAccount acc = AN_GoogleSignIn.GetLastSignedInAccount();
			if(acc != null) {
				AN_AchievementsClient client = AN_Games.GetAchievementsClient();
				client.GetAchievementsIntent((result)=> {
					if(result.IsSucceeded) {
						AN_Intent intent = result.Intent;

						AN_ProxyActivity proxy = new AN_ProxyActivity ();
						proxy.StartActivityForResult (intent, (intentResult)=> {
							proxy.Finish();	
						});
						

					} else {
						Debug.Log("Failed to Get Achievements Intent " + result.Error.FullMessage);
					}
				});

			} else {
				GameState.Instance.GoogleSignIn();
			}
		}
		#endif
	}
}
