using UnityEngine.EventSystems;
using UnityEngine;
using System.Collections;

// Provides a 'squash' animation for when the UI button is pressed
public class ButtonSquash : MonoBehaviour
{
    
    public Vector3 startingScale = Vector3.one;
    RectTransform rect;
    public float duration = 0.2f;   // How long the squash animation takes
    public float amplitude = 0.2f;  // How significant this squash animation is
    public float frequency = 2f;    // How much the item squashes/stretches
    bool animationRunning = false;
    /// <summary>
    /// When true, the inspector's startingScale is kept instead of being read from the
    /// RectTransform in Start.
    /// </summary>
    public bool keepStartingScale = false;  // keep track of the original scale, useful if player has changed the button scale

    // For Returning Coroutines
    Coroutine coroutine;

    // Use this for initialization
    void Awake()
    {
        if (!GetComponent<EventTrigger>()) gameObject.AddComponent<EventTrigger>();
    }
    void Start () {

        // Because unity's buttons do not provide a 'press' event,
        // let's add one with an EventTrigger Pointer Event (can't tap lol coz of android support)
        EventTrigger trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerDown;
        entry1.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
        trigger.triggers.Add(entry1);
        

        // Because unity's buttons do not provide a 'release' event,
        // let's add one with an EventTrigger Pointer Event (can't tap lol coz of android support)
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerUp;
        entry2.callback.AddListener((data) => { OnPointerUpDelegate((PointerEventData)data); });
        trigger.triggers.Add(entry2);
        
        //Cache components for performance
        rect = GetComponent<RectTransform>();

        // Track the starting scale of this gameobject
        if (!keepStartingScale)
            startingScale = rect.localScale;
       
    }
    void OnEnable()
    {
        
    }
    void OnDisable()
    {
        // If button animation is running, stop it
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            // Restores the scale so a button disabled mid-squash does not stay enlarged.
            rect.localScale = startingScale;
            animationRunning = false;
        }
    }
    // Delegate method for the button press EventTrigger
    public void OnPointerDownDelegate(PointerEventData data) {
        Squash();
    }
    //Squash this gameObject
    public void Squash()
    {
        // Blocks overlapping squashes. StartCoroutine cannot run on an inactive object.
        if ((!animationRunning)&&(gameObject.activeInHierarchy))
        {
            animationRunning = true;
            coroutine = StartCoroutine(SquashCoroutine());
        }
    }

    // Squash coroutine
    IEnumerator SquashCoroutine()
    {
        // Uses unscaled time, so the squash still plays while Time.timeScale is 0.
        float startTime = Time.unscaledTime;

        float t;
        while (Time.unscaledTime - startTime < duration)
        {
            t = GameState.BackEaseOut(Time.unscaledTime - startTime, 0f, 1f, duration);
            // Adds t*0.1 to x and y, so t = 1 on scale 1 gives 1.1. Z is always set to 1.
            rect.localScale = new Vector3(startingScale.x+t*0.1f, startingScale.y+t*0.1f, 1f);
            yield return null;
        }        
        animationRunning = false;
    }

    // Delegate method for the Release EventTrigger
    public void OnPointerUpDelegate(PointerEventData data) {
        UnSquash();
    }
    //Unsquash the UI button
    public void UnSquash()
    {
        // Stop any unsquishing
        if (coroutine != null)
        {
            // Releasing before duration cuts the grow short. The scale below is reset even if no
            // squash ran.
            StopCoroutine(coroutine);
            animationRunning = false;
        }

        // Reset the scale
        rect.localScale = startingScale;
    }
}
