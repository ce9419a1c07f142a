using UnityEngine;

/// <summary>
/// Plays the game's sound effects through one AudioSource, only while sound is on in the settings.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	/// <summary>
	/// The source every effect plays through.
	/// </summary>
	public AudioSource sfxSource;

	public AudioClip sfx_tapButton;
	public AudioClip sfx_startPlay;
	public AudioClip sfx_popupShowUp;
	public AudioClip sfx_genericNotification;
	public AudioClip sfx_settingsSwitch_on;
	public AudioClip sfx_settingsSwitch_off;
	public AudioClip sfx_upgrade_start;
	public AudioClip sfx_upgrade_complete;
	public AudioClip sfx_vendingMachine_fall;
	public AudioClip sfx_vendingMachine_spin;
	public AudioClip sfx_vendingMachine_prize;
	public AudioClip sfx_world_location_highlight;
	public AudioClip sfx_world_location_moveTo;
	public AudioClip sfx_boardFall_contact;
	public AudioClip sfx_humanFall_contact;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Mild varies the pitch by up to 0.05 either way; None keeps it at 1.
	/// </summary>
	public void PlayClipAtPoint(AudioClip _clip, Vector3 _position, pitchVariance _pitchVariance = pitchVariance.None, float _volume = 1.0f)
	{
		float pitch = 1.0f;
		if(_pitchVariance == pitchVariance.Mild)
		{
			pitch = Random.Range(0.95f, 1.05f);
		}

		PlayClipAtPoint(_clip, _position, pitch, _volume);
	}

	public void PlayClipAtPoint(AudioClip _clip, Vector3 _position, float _pitch, float _volume)
	{
		if(!GameState.Instance.soundOn) return;

		sfxSource.clip = _clip;
		sfxSource.pitch = _pitch;
		sfxSource.volume = _volume;
		sfxSource.Play();
	}
}
