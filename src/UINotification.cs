/*
 * Shows a banner that slides into view, stays for duration seconds, slides back out and then
 * deactivates its own object. Show plays a sound, resets the banner to its hidden spot, activates
 * the object and restarts SlideIn. All timing uses unscaled time, so the animation does not depend
 * on the game's time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UINotification : MonoBehaviour
{
    public GameObject notification;
    public float duration = 3f;

    public void Show()
    {
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_genericNotification, transform.position, pitchVariance.Mild, 1f);

        notification.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100);
        gameObject.SetActive(true);
        // Stopping running coroutines lets a repeated Show restart the sequence, so two animations
        // never move the banner at once.
        StopAllCoroutines();
        StartCoroutine(SlideIn());
    }

    public IEnumerator SlideIn()
    {
        float startTime = 0;
        float slideInDuration = 0.3f;

        startTime = Time.unscaledTime;

        // t runs from 0 to 1 and moves y from 100 to -70; e.g. after 0.15 s t is 0.5 and y is 15.
        while (Time.unscaledTime - startTime <= slideInDuration)
        {
            float t = (Time.unscaledTime - startTime) / slideInDuration;
            notification.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Lerp(100, -70, t));
            yield return null;
        }

        // The last frame's t is below 1, so the end position is set exactly here.
        notification.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -70);

        startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime <= duration)
        {
            yield return null;
        }

        float slideOutDuration = 0.2f;
        startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime <= slideOutDuration)
        {
            float t = (Time.unscaledTime - startTime) / slideOutDuration;
            notification.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Lerp(-70, 100, t));
            yield return null;
        }

        notification.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100);
        gameObject.SetActive(false);
    }
}
