using UnityEngine;

/// <summary>
/// Another player's avatar, spawned and driven by NetworkManager from that player's messages. It
/// eases toward the last coordinate and yaw it was sent.
/// </summary>
public class RemoteCharacterMotor : MonoBehaviour {
	
	public Transform square;
	public Texture2D normalTexture;
	public Texture2D flagTexture;
	public Transform shot;
	public GameObject GrenadeExplosion;
	public float followSpeed = 10f;
	
	internal string userId;
	internal bool isAlive = true;
	
	Color color;
	Vector3 targetPosition;
	Quaternion targetRotation = Quaternion.identity;
	
	void Update()
	{
		transform.position = Vector3.Lerp(transform.position, targetPosition, followSpeed * Time.deltaTime);
		transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, followSpeed * Time.deltaTime);
	}
	
	internal void place(Vector3 pos, float yaw)
	{
		moveTo(pos, yaw);
		transform.position = pos;
		transform.rotation = targetRotation;
	}
	
	internal void moveTo(Vector3 pos, float yaw)
	{
		targetPosition = pos;
		targetRotation = Quaternion.Euler(0, yaw, 0);
	}
	
	internal void setColor(Color c)
	{
		color = c;
		square.renderer.material.color = c;
	}
	
	internal Color getColor()
	{
		return color;
	}
	
	// Dimmed to a third, as CharacterMotor.die() dims the local player.
	internal void gotHit()
	{
		isAlive = false;
		Color dimmed = color / 3;
		dimmed.a = 1f;
		square.renderer.material.color = dimmed;
	}
	
	internal void respawn()
	{
		isAlive = true;
		square.renderer.material.color = color;
	}
	
	internal void scoreFlag()
	{
		square.renderer.material.mainTexture = flagTexture;
	}
	
	internal void loseFlag()
	{
		square.renderer.material.mainTexture = normalTexture;
	}
	
	internal void shoot(Vector3 pos, Vector3 angles, float length)
	{
		Transform body = Instantiate(shot, pos, Quaternion.Euler(angles)) as Transform;
		Vector3 scale = body.localScale;
		scale.x = length;
		body.localScale = scale;
		body.renderer.material.color = color;
	}
	
	internal void grenade(Vector3 pos)
	{
		GameObject splash = Instantiate(GrenadeExplosion, pos, Quaternion.identity) as GameObject;
		splash.renderer.material.color = color;
	}
}
