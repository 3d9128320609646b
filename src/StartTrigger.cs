/*
 * Fades a black overlay out, then on the first trigger entry plays a clip, fades back to black and
 * loads mainLevelName after delay seconds; the camera volume follows the overlay's inverse
 * opacity.
 */
using UnityEngine;

public class StartTrigger : MonoBehaviour {
	public AudioClip startClip;
	public Texture2D black;

	private bool triggered = false;
		
	public float delay = 2.5f;

	public string mainLevelName = "Main";

	private float alpha = 1.0f;

void OnGUI () {
	if (triggered) {
		alpha = Mathf.Lerp (alpha, 1.0f, Time.deltaTime * delay * 0.6f);
	} else {
		alpha = Mathf.Lerp (alpha, 0.0f, Time.deltaTime * delay * 0.5f);
	}

	var tmpColor = GUI.color;
	tmpColor.a = alpha;
	GUI.color = tmpColor;

	GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), black);

	Camera.main.audio.volume = 1.0f - alpha;
}

void OnTriggerEnter (Collider col) {
	// The flag makes only the first entering collider start the load.
	if (triggered == false) {
		triggered = true;
		audio.PlayOneShot(startClip);
		Invoke ("loadLevel", delay);
	}
}

void loadLevel () {
	Application.LoadLevel (mainLevelName);
}
}
