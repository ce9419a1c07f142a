using UnityEngine;

// Controls for the charcter
public class CharacterStandalone : MonoBehaviour {

    // We need our character to make a sound when it falls over
    void OnCollisionEnter(Collision col)
    {
        Vector3 collisionVelocity = col.impulse / Time.fixedDeltaTime;
        if (collisionVelocity.magnitude > 100f)
        {
            // This range is wider than the board's: 500 gives 0.5, and full volume needs 1000 or
            // more.
            float normalisedVolume = Mathf.Clamp01(collisionVelocity.magnitude / 1000f);
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_humanFall_contact, transform.position, pitchVariance.Mild, normalisedVolume);
        }
    }
}
