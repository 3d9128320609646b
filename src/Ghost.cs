using UnityEngine;

/// <summary>
/// A fading copy of a player, left behind by CharacterMotor.spawnGhost. It shows its owner's color and
/// texture, fades out over its timer and then destroys itself.
/// </summary>
public class Ghost : MonoBehaviour {
	
	internal GameObject owner;
	Color color = Color.white;
	float startTime, lifetime = 1f;
	
	void setColor(Color c)
	{
		color = c;
		renderer.material.color = c;
	}
	
	void setTexture(Texture t)
	{
		renderer.material.mainTexture = t;
	}
	
	void setOwner(GameObject o)
	{
		owner = o;
	}
	
	void setTimer(float time)
	{
		startTime = Time.time;
		lifetime = time;
		Destroy(gameObject, time);
	}
	
	void Update()
	{
		Color faded = color;
		faded.a = color.a * (1 - (Time.time - startTime) / lifetime);
		renderer.material.color = faded;
	}
}
