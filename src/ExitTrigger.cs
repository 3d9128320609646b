/*
 * A black overlay fades out at start and back in after the trigger fires. The camera's audio
 * volume follows the inverse of the fade, and the application quits after delay seconds.
 */
using UnityEngine;

public class ExitTrigger : MonoBehaviour {
	public Texture2D black;
	private bool triggered;
	public float delay= 2.5f;
	
	float alpha = 1;
	
	void OnGUI()
	{
		
		if (triggered)
		{
			alpha = Mathf.Lerp(alpha, 1, Time.deltaTime*delay*0.6f);
		}
		else
		{
			alpha = Mathf.Lerp(alpha, 0, Time.deltaTime*delay*.5f);
		}
		
		Color mycolor = GUI.color;
		mycolor.a = alpha;
		GUI.color = mycolor;
		
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),black);
		
		Camera.main.audio.volume = 1-alpha;
		
	}

	void OnTriggerEnter(Collider col)
	{
		if (!triggered)
		{
			triggered = true;
			// triggered makes only the first entry schedule the quit.
			Invoke("exit",delay);
		}
	}
	
	void exit()
	{
		Application.Quit();
	}
}
