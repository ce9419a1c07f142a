/*
 * Plays the tap-button sound at this object's position on each pointer press, by adding a
 * PointerDown entry in Start to the EventTrigger that Awake makes sure exists.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAddSfx : MonoBehaviour {

    void Awake () {
        if (!GetComponent<EventTrigger>()) gameObject.AddComponent<EventTrigger>();
    }

    // Use this for initialization
    void Start ()
    {        
        EventTrigger trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerDown;
        // The callback receives BaseEventData, which is cast to PointerEventData before
        // forwarding.
        entry1.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
        trigger.triggers.Add(entry1);
    }

    
	public void OnPointerDownDelegate(PointerEventData data) {
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton,transform.position);
    }
}
