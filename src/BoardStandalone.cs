using UnityEngine;

// Controls for the interactive Wooden Board 
public class BoardStandalone : MonoBehaviour {

    // We need our board to make a sound when it falls over
    void OnCollisionEnter(Collision col)
    {
        // Impulse over the fixed step gives a force-like magnitude. Hits of 100 or less stay
        // silent.
        Vector3 collisionVelocity = col.impulse / Time.fixedDeltaTime;
        if (collisionVelocity.magnitude > 100f)
        {
            // For example, 200 / 400 gives volume 0.5. Anything of 400 or more plays at full
            // volume.
            float normalisedVolume = Mathf.Clamp01(collisionVelocity.magnitude / 400f);
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_boardFall_contact, transform.position, pitchVariance.Mild, normalisedVolume);
        }
    }
}
