/*
 * Places the flag and keeps the static capture state, isCaptured and ownerId, which all instances
 * share. While captured, Update pins the flag to its owner. A player touching it only asks NM to
 * send a capture; capture() then hides it, disables its collider and sets the owner. Each drop
 * path re-shows the flag, re-enables its collider and resets the local radar to white. localLose
 * moves and broadcasts the drop, while remoteLose and initialFlag place it at a given position.
 */
using UnityEngine;

public class FlagManager : MonoBehaviour {
	
	internal static bool isCaptured;
	
	float distanceFromOwner = 0.5f;
	internal Transform owner;
	
	internal static string ownerId;
	
	public NetworkManager NM; 
	
	public Transform flag;
	public AudioClip scoreClip, loseClip;
	
	internal float lastLocalLoseTime = -10f;
	
	void Start()
	{
		
	}
	
	void Update()
	{
		if (isCaptured && owner != null)
		{
			// Runs every frame while the flag is carried.
			transform.position = owner.position; 
		}
	}
	
	void OnTriggerEnter(Collider c)
	{
		// For 2 s after a local drop, touches do not request a capture.
		if (c.gameObject.layer == LayerMask.NameToLayer("Player") && (Time.time - lastLocalLoseTime) > 2f)
			NM.sendFlagCapture();
	}
	
	internal void capture(string id)
	{
		if (!isCaptured)
		{
			// A second capture is ignored while the flag is already held.
			audio.PlayOneShot(scoreClip);
			
			flag.renderer.enabled = false;
			isCaptured=true;
			collider.enabled = false;
			ownerId = id;
			
			if (id != NM.myId)
			{
				// The local radar takes the remote holder's color.
				NM.player.GetComponent<CharacterMotor>().setRadarColor(NM.players[id].getColor());
				owner = NM.players[id].transform;
			}
			else
			{
				owner = NM.player;
			}
		}
		
	}
	
	internal void localLose()
	{
		audio.PlayOneShot(loseClip);
		
		flag.renderer.enabled = true;
		isCaptured=false;
		
		Vector2 offset = Random.insideUnitCircle.normalized*1.5f;
		
		// The flag moves 2.5 units in a random horizontal direction. Example: a unit direction of
		// (0.6, 0.8) adds (1.5, 0, 2.0).
		transform.position = transform.position + new Vector3(offset.normalized.x+offset.x,0,offset.normalized.y+offset.y);
		
		owner = null;
		
		NM.sendFlagLose(transform.position);
		
		collider.enabled = true;
		
		NM.player.GetComponent<CharacterMotor>().setRadarColor(Color.white);
		
		// Starts the 2 s recapture lockout.
		lastLocalLoseTime = Time.time;
		
	}
	
	internal void remoteLose(Vector3 pos)
	{
		audio.PlayOneShot(loseClip);
		flag.renderer.enabled = true;
		isCaptured=false;
		
		transform.position = pos;
		
		owner = null;
		
		collider.enabled = true;
		
		NM.player.GetComponent<CharacterMotor>().setRadarColor(Color.white);
	}
	
	internal void initialFlag(Vector3 pos)
	{
		flag.renderer.enabled = true;
		isCaptured=false;
		
		transform.position = pos;
		
		owner = null;
		
		collider.enabled = true;
		
		NM.player.GetComponent<CharacterMotor>().setRadarColor(Color.white);
	}
	
	internal void initialFlagOwner(string id)
	{
		ownerId = id;
		// The owner is stored now, and the flag is attached to that player 1.5 s later.
		Invoke("safeInitialFlagOwner", 1.5f);
	}
	
	internal void safeInitialFlagOwner()
	{
		
		flag.renderer.enabled = false;
		isCaptured=true;
		
		print(ownerId);
		
		owner = NM.players[ownerId].transform;
		
		NM.player.GetComponent<CharacterMotor>().setRadarColor(NM.players[ownerId].getColor());
		// Passes the flag to that remote player through its scoreFlag.
		NM.players[ownerId].scoreFlag();
		
		collider.enabled = false;
	}
	
	internal void ownerLeft()
	{
		audio.PlayOneShot(loseClip);
		
		flag.renderer.enabled = true;
		isCaptured=false;
		owner = null;
		
		collider.enabled = true;
		
		NM.player.GetComponent<CharacterMotor>().setRadarColor(Color.white);
	}
}
