using UnityEngine;

// An attachable script which makes a gameobject bounce up and down, scaling up and down
// Useful for examining gameobjects
public class Bounce : MonoBehaviour {
    Vector3 originalScale = Vector3.one;
    public float amplitude = 0.1f;
    public float speed = 5f;

	// Use this for initialization
	void Start () {
        originalScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
        // x and z follow sine while y follows cosine, so y peaks as x and z cross rest. At speed 5
        // one cycle takes about 1.26 s.
        Vector3 disp = new Vector3(Mathf.Sin(Time.time * speed), Mathf.Cos(Time.time * speed), Mathf.Sin(Time.time * speed));
        transform.localScale = originalScale + disp * amplitude;
    }
}
