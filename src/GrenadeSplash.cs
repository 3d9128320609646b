using UnityEngine;

public class GrenadeSplash : MonoBehaviour {
	/// <summary>
	/// Seconds the splash stays visible before it destroys its own object.
	/// </summary>
	const float grenadeLifetime = 0.25f;
	private float creationTime = 0.0f;
	// Use this for initialization
	void Start () {
		creationTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// destroy grenade after a certain time
		if ((Time.time - creationTime) > grenadeLifetime) {
			Destroy (gameObject);
		}
	}
}
