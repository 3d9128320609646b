using UnityEngine;

/// <summary>
/// Game state of the local player shown on the HUD: score, the in-sight warning, death and the flag.
/// </summary>
public class GameManager : MonoBehaviour {
	
	public Transform flarePrefab;
	
	internal Color color;
	internal float lastPreyJumpTime = -10f;
	
	int score;
	bool seen, holdingFlag;
	float respawnTime = -1f;
	
	internal void addScore(int points)
	{
		score += points;
	}
	
	internal void inSight()
	{
		seen = true;
	}
	
	internal void notInSight()
	{
		seen = false;
	}
	
	internal void throwFlare(Vector3 pos, Color c)
	{
		Transform flare = Instantiate(flarePrefab, pos, Quaternion.identity) as Transform;
		flare.renderer.material.color = c;
	}
	
	// The death notice lasts until CharacterMotor's invoked respawn.
	internal void dead()
	{
		respawnTime = Time.time + CharacterModel.repawnTime;
	}
	
	internal void scoreFlag()
	{
		holdingFlag = true;
	}
	
	internal void loseFlag()
	{
		holdingFlag = false;
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(10, 10, 200, 20), "Score: " + score);
		if (seen) GUI.Label(new Rect(10, 30, 200, 20), "You are in sight!");
		if (Time.time < respawnTime) GUI.Label(new Rect(10, 50, 200, 20), "Dead: respawn in " + Mathf.Ceil(respawnTime - Time.time));
		if (holdingFlag) GUI.Label(new Rect(10, 70, 200, 20), "You have the flag");
	}
}
