using UnityEngine;

// Rotates an object so that it is always facing the camera
public class CameraFacingBillboard : MonoBehaviour
{
    public Camera m_Camera;

    void Update()
    {
        // Copies the camera's rotation instead of aiming at its position, so the label stays
        // parallel to the screen.
        transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.back,
                      m_Camera.transform.rotation * Vector3.up);

        // Requires a parent.
        transform.position = transform.parent.transform.position - Vector3.forward*0.5f;

    }
}
