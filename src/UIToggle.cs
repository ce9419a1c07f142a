using UnityEngine;

/// <summary>
/// Shows exactly one of two images, ImageOn or ImageOff, according to isOn.
/// </summary>
public class UIToggle : MonoBehaviour {
	
	public bool isOn;
	public GameObject ImageOn;
	public GameObject ImageOff;
	
	// Use this for initialization
	void Start () {
		// Applies the inspector value of isOn at startup.
		UpdateState();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetOn(bool _on) {
		isOn = _on;
		UpdateState();
		
	}
	
	private void UpdateState() {
		if(isOn) {
			ImageOn.SetActive(true);
			ImageOff.SetActive(false);
		} else {
			ImageOn.SetActive(false);
			ImageOff.SetActive(true);
		}
	}
}
