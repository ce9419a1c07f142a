/*
 * Holds a ParticleSystem reference that can be assigned in the Unity inspector.
 */
using UnityEngine;

public class VendingParticles : MonoBehaviour
{
    public ParticleSystem particles;
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void PlayParticles()
    {
    }
}
