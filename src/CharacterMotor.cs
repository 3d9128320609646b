/*
 * Drives the locally controlled player. While alive, each frame it turns toward the mouse, moves
 * through a CharacterController with gravity, drops ghost copies and recharges shot power. It also
 * sends throttled position updates and reads fire, grenade and jump input. scoreFlag and loseFlag
 * set hasFlag, which changes speed, firing rights, ghosting, the radar and the camera zoom. die
 * stops Update through isAlive and schedules respawn. A repeating invoke reports line of sight to
 * GM. Every network call is guarded by NM, so without it the character runs locally with no
 * messages sent.
 */
using UnityEngine;

[RequireComponent (typeof (CharacterController))]
public class CharacterMotor : MonoBehaviour {
	/// <summary>
	/// Caps the press-to-release time measured in shoot at 2 seconds.
	/// </summary>
	const float shootMaxTime = 2f;
	const float shotMaxPower = 1f;
	const bool autoFireOnTimer = false;
	
	public NetworkManager NM;
	public GameManager GM;

	public Texture2D normalTexture;
	public Texture2D flagTexture;

	public float forwardSpeed = 4.0f;
	public float velocityChangeSpeed = 0.4f;
	public float rotationSpeed = 15.0f;
	public float gravity = 30.0f;
	
	public Transform flag;
	public GameObject[] respawnPoints;
	public LayerMask barrierLayer;
	public Transform ghostPrefab;
	
	public Transform shot, shotSpawnPoint;
	/// <summary>
	/// Base range: shots reach between 0.3 and 2 times this, and line of sight checks 3 times this.
	/// </summary>
	public float shootRage;
	float shootTimer;
	
	public Transform square, radar;
	public AudioClip[] shotClips; // Array of clips
	public AudioClip grenadeClip;
	
	public GameObject GrenadeExplosion;
	
	public ParticleEmitter spark;
	public GameObject scorch;
	public GameObject joystickPrefab;
	
	bool grounded;
	bool firstframe = true;
	bool canFire = true;
	bool hasFlag;
	bool updateRotation;
	
	internal bool isAlive = true;
	
	Color color;
	bool mouseOverPlayer;
	
	float jumpStartTime;
	/// <summary>
	/// Drops to 0.7 of its value on each shot and climbs back by 0.4 per second, up to
	/// shotMaxPower.
	/// </summary>
	float shotPower = shotMaxPower;
	float grenadeStartTime;
	/// <summary>
	/// A grenade charged for the full 0.5 s lands 14 units away, and shorter charges scale
	/// linearly.
	/// </summary>
	float maxGrenadeTime = 0.5f;
	float maxGrenadeDist = 14;
	float currentSpeed;
	Vector3 lastSentLocation = Vector3.zero;
	/// <summary>
	/// Minimum seconds between position sends; Start replaces it with NM.movementUpdateInterval
	/// when NM is set.
	/// </summary>
	float lastMoveTime, moveInterval = .2f;
	
	//controls
	Joystick joystickLeft;
	float lastGhostTime;
	public Vector3 desiredVelocity { 
		get {
			// Right direction, in global space
			Vector3 direction = new Vector3(-Input.GetAxis("Vertical"), 0, Input.GetAxis("Horizontal"));
			
			// Vertical input maps to world -X and Horizontal to world Z, normalized so diagonals
			// are not faster. No input gives a zero vector.
			return direction.normalized * currentSpeed;
		}
	}
	
	Vector3 lastShootRotation = Vector3.forward;
	Vector3 lastGhostPosition = Vector3.zero;
	
	/// <summary>
	/// Speed starts at 12, and Update resets it to forwardSpeed once Time.time passes jumpDuration
	/// from jumpStartTime 0. Without NM the color is chosen locally and handed to GM.
	/// </summary>
	void Start()
	{
		currentSpeed = 12;
		
		// randomize color
		if (!NM) setGetColor();
		
		firstframe = true;
		
		// Starts the line-of-sight check now and repeats it every 0.1 s.
		InvokeRepeating("updateWallHack",0,.1f);
		if (NM) moveInterval = NM.movementUpdateInterval;
	}
	
	// used by single player
	internal Color setGetColor()
	{
		color = randomizeColor();
		GM.color = color;
		return color;
	}
	
	//used by other modules as well
	internal Color getColor()
	{
		return color;
	}
	
	/// <summary>
	/// Reseeds Random from the clock, which also affects every later Random call. It deals out
	/// three channel values in random order: a fixed 65/255, a random fraction and 1. Example:
	/// index 2 gives r = 1, then index2 0 gives g = 65/255 and b = the random value.
	/// </summary>
	Color randomizeColor()
	{
		Random.seed = (int) System.DateTime.Now.Ticks;
		
		System.Collections.Generic.List<float> possibleCompState = new System.Collections.Generic.List<float>(3);
		possibleCompState.Insert(0,65/255f);
		possibleCompState.Insert(1,Random.Range(0,1f));
		possibleCompState.Insert(2,1);
		
		int index =  Random.Range(0,3);
		int index2 = Random.Range(0,2);
		
		Color color;
		
		color.r = possibleCompState[index];
		possibleCompState.RemoveAt(index);
		color.g = possibleCompState[index2];
		possibleCompState.RemoveAt(index2);
		color.b = possibleCompState[0];
		color.a = 1f;
		
		square.renderer.material.color = color;
		return color;
	}
	
	/// <summary>
	/// Returns true on the first living remote player that is within 3 * shootRage and not hidden
	/// behind a non-Remote collider. Both branches run the same test; they differ only in where the
	/// players come from.
	/// </summary>
	internal bool isInSight()
	{
		Vector3 mypos = transform.position;
		if (NM)
		{
			foreach(RemoteCharacterMotor cm in NM.players.Values)
			{
				if (cm && cm.isAlive)
				{
					Vector3 dir = cm.transform.position-mypos;
					Ray shootRay = new Ray(mypos, dir);
					
					//prevent "seeing" through walls
					RaycastHit hit;
					// A ray that hits nothing is not treated as blocked; the distance check below
					// then rejects targets that are too far.
					if (Physics.Raycast(shootRay, out hit, shootRage*3)) {
						if (hit.transform.tag != "Remote")
							continue;
					}
					
					if (dir.magnitude > shootRage*3)
						continue;
					
					
					//found a player in sight
					return true;
				}
			}
		}
		else
		{
			Object[] characters = FindSceneObjectsOfType(typeof(RemoteCharacterMotor));
			foreach(RemoteCharacterMotor cm in characters)
			{
				if (cm && cm.isAlive)
				{
					Vector3 dir = cm.transform.position-mypos;
					Ray shootRay = new Ray(mypos, dir);
					
					//prevent "seeing" through walls
					RaycastHit hit;
					if (Physics.Raycast(shootRay, out hit, shootRage*3)) {
						if (hit.transform.tag != "Remote")
							continue;
					}
					
					if (dir.magnitude > shootRage*3)
						continue;
					
					
					//found a player in sight
					return true;
				}
			}
		}
		return false;
	}
	
	void OnMouseOver()
	{
		mouseOverPlayer = true;
	}
	
	void OnMouseExit()
	{
		mouseOverPlayer = false;
	}
	
	/// <summary>
	/// Doubles speed; Update restores normal or boosted speed once jumpDuration has passed.
	/// </summary>
	void doJump()
	{
		currentSpeed = forwardSpeed*2;
		
		if (NM) NM.sendJump();
		jumpStartTime = Time.time;
	}
	
	void sendPosition()
	{
		// reduce packet rate
		if (NM && 
			((transform.position-lastSentLocation).magnitude > 0.05f ||
			(NM && updateRotation)))
		{
			// Sends only if the player moved more than 0.05 units or turned since the last send.
			// Clearing updateRotation means a turn is sent once.
			NM.sendCoordinate(transform.position,transform.rotation.eulerAngles.y);
			lastSentLocation = transform.position;
			updateRotation = false;
		}
	}
	
	void prepGrenade()
	{
		grenadeStartTime = Time.time;
	}
	
	void chargeGrenade()
	{
		
	}
	
	void tossGrenade()
	{
		// The charge time is clamped to maxGrenadeTime. Example: a 0.25 s hold gives a ratio of
		// 0.5 and a distance of 7.
		float chargeTime = Time.time - grenadeStartTime;
		
		if (chargeTime > maxGrenadeTime)
			chargeTime = maxGrenadeTime;
		
		grenadeStartTime = 0;
		
		float chargeRatio = chargeTime / maxGrenadeTime;

		audio.PlayOneShot(grenadeClip);
		
		float distance = maxGrenadeDist * chargeRatio;
		
		// The angle is 270 minus the spawn point's yaw. Example: yaw 0 gives angle 270, so x =
		// distance and z = 0, landing along world +X.
		float angle =  360-(shotSpawnPoint.eulerAngles.y+90); // im terrible at math. 
		
		float x = -1 * distance * Mathf.Sin(angle * Mathf.PI / 180f);
		float z = distance * Mathf.Cos(angle * Mathf.PI / 180f); // don't trust these
		
		// The landing point is raised 1 unit above the player's height.
		Vector3 newPos = new Vector3(transform.position.x + x, transform.position.y+1, transform.position.z + z);
		
		GameObject splash = Object.Instantiate(GrenadeExplosion, newPos, Quaternion.identity) as GameObject;
		
		splash.renderer.material.color = color;
		
		if (NM) NM.sendGrenade(newPos);
	}
	
	void shoot()
	{
		updateCanFire();
		
		// A blocked shot returns before the camera zoom, the sound and the network message.
		if (!canFire) return;
		Camera.main.SendMessage("shoot");
		
		Transform body = Instantiate(shot, shotSpawnPoint.position, shotSpawnPoint.rotation) as Transform;
		
		audio.PlayOneShot(shotClips[Random.Range(0,shotClips.Length)]);
		
		
		//apply hit markers
		Vector3 myPosPre = transform.position;
		// The ray runs from the player's position through the spawn point.
		Vector3 mydir = (shotSpawnPoint.position-myPosPre);
		Ray shootRay = new Ray(myPosPre, mydir);
		RaycastHit hit;
		
		float holdTime = Time.time - shootTimer;
		holdTime = (holdTime > shootMaxTime) ? shootMaxTime : holdTime;
		// Equals shootRage * (0.3 + 1.7 * shotPower). Full power reaches 2 * shootRage, and a shot
		// right after another at 0.7 power reaches 1.49 * shootRage.
		float dist = shootRage + (shotPower*shootRage)*1.7f - 0.7f*shootRage;
		shotPower *= 0.7f;
		
		if (Physics.Raycast(shootRay, out hit, dist+1.5f)) {
			// Subtracting mydir measures from the spawn point rather than the player, so dist
			// becomes spawn-to-hit distance.
			Vector3 diff  = hit.point-myPosPre-mydir;
			dist = diff.magnitude;
			ParticleEmitter trail = Instantiate(spark, hit.point, Quaternion.LookRotation(hit.normal)) as ParticleEmitter;
			trail.Emit();
			
			if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Barrier"))
			{
				// hit a wall, leave a scorch
				Instantiate(scorch, hit.point - mydir.normalized * 0.001f, Quaternion.LookRotation(hit.normal));
			}
			else if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Remote"))
			{
				//find the RCM component of the hit
				RemoteCharacterMotor rcm = hit.transform.GetComponentInChildren<RemoteCharacterMotor>();
				
				// A hit on a dead player still leaves a spark but gives no score and sends no hit.
				if (rcm.isAlive)
				{
					if (NM) NM.sendHit(rcm.userId);
					
					rcm.gotHit();
					
					//UI score increment
					GM.addScore(200);
				}
			}
		}
		
		Vector3 scale = body.localScale;
		// The beam's X scale is proportional to dist, and the same scale is passed to
		// NM.sendShoot.
		scale.x = dist/39.4f;
		body.localScale = scale;
		
		if (NM) NM.sendShoot(shotSpawnPoint.position, shotSpawnPoint.rotation.eulerAngles, body.localScale.x);
	
	}
	

	
	void updateCanFire()
	{
		if (CharacterModel.gamePlay == GamePlay.PRAY_FIRE_IF_OTHERS && NM && hasFlag)
		{
			// Example: a remote shot at 10.0 s allows firing until 10.5 s. Outside this mode
			// canFire keeps whatever scoreFlag or loseFlag last set.
			canFire = (Time.time - NM.lastRemoteFireTime < CharacterModel.preyFireTimeout);
			print(NM.lastRemoteFireTime);
		}	
	}
	
	void updateFacingDirection()
	{
		// The input axes give a fallback direction in the camera's own plane.
		Vector3 direction = new Vector3(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"),0);
		
		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition),out hit))
		{
			Vector3 myPos = this.transform.position;
			
			// When the mouse ray hits a collider, the direction becomes player-minus-hit in the XZ
			// plane, stored as x and y before the camera rotation is applied.
			direction = new Vector3(myPos.x - hit.point.x, this.transform.position.z - hit.point.z,0);
		}
		
		//character direction is independent of the camera direction, thus "Camera.main"
		direction = Camera.main.transform.rotation * direction.normalized;
		
		// A near-zero direction leaves the facing unchanged.
		if (direction.sqrMagnitude > 0.01f)
		{
			Vector3 targetDirection = new Vector3(direction.x, 0, direction.z);
			Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
			
			//if not too close to target rotation
			if (Mathf.Abs(Quaternion.Angle(transform.rotation,targetRotation)) > 0.5)
			{
				transform.rotation = Quaternion.Lerp(transform.rotation,targetRotation,rotationSpeed*Time.deltaTime);
				// Flags the turn so sendPosition sends even when the player has not moved.
				updateRotation = true;
			}
			
		}
	}
	
	float horizontalAngle(Vector3 direction)
	{
		return Mathf.Atan2(direction.x,direction.z)*Mathf.Rad2Deg;
	}
	
	void updateVelocity()
	{
		// Begins from the controller's current velocity so momentum carries over; the first frame
		// starts from zero.
		CharacterController c = GetComponent<CharacterController>();
		
		// Start with no change in velocity
		Vector3 newVelocity = c.velocity;
		
		if (firstframe)
		{
			newVelocity = Vector3.zero;
			firstframe = false;
		}
		
		// We're standing on something if the floor repulsion has left us
		// with a non-zero velocity
		if (grounded)
		{
			// Remove any component acting along the plane normal
			newVelocity = projectOntoPlane(newVelocity, transform.up);
		}
		
		// If we're standing on something then just hold the velocity
		// steady unless we have a new desired velocity (ie, player input)
		Vector3 vectorChange = newVelocity;
		
		if (grounded)
		{
			// The velocity moves toward the input target by at most velocityChangeSpeed per frame.
			// Example: going from rest to speed 4 takes 10 frames at 0.4.
			Vector3 velocityChange = (desiredVelocity - newVelocity);
			if (velocityChange.magnitude > velocityChangeSpeed)
				velocityChange = velocityChange.normalized * velocityChangeSpeed;
			vectorChange += velocityChange;
		}
	 
		// Gravity
		vectorChange += Vector3.up * -gravity * Time.deltaTime;
	 
		// Move
		CollisionFlags info = c.Move(vectorChange * Time.deltaTime);
		// grounded holds for the next frame only if this move touched something below.
		grounded = (info & CollisionFlags.CollidedBelow) != 0;
	}
	
	public Vector3 constantSlerp(Vector3 from, Vector3 to, float angle)
	{
		// The step is limited to at most angle degrees. Example: vectors 90 degrees apart with
		// angle 10 move 1/9 of the way.
		float value = Mathf.Min(1, angle / Vector3.Angle(from, to));
		return Vector3.Slerp(from, to, value);
	}
	
	public Vector3 projectOntoPlane(Vector3 v, Vector3 normal)
	{
		return v - Vector3.Project(v, normal);
	}
	
	void updateGhost()
	{
		switch (CharacterModel.ghostType)
		{
			case GhostType.ALL:
				// A ghost needs both the interval to have elapsed and the player to have moved
				// more than ghostMinDistance since the last ghost. FLAG_HOLDER adds the hasFlag
				// condition.
				if ( Time.time - lastGhostTime > CharacterModel.ghostInterval )
				{
					Vector3 distance = transform.position-lastGhostPosition;
					if (distance.magnitude > CharacterModel.ghostMinDistance)
						spawnGhost(); 
				}
				break;
			case GhostType.FLAG_HOLDER:
				if (hasFlag && Time.time - lastGhostTime > CharacterModel.ghostInterval )
				{
					Vector3 distance = transform.position-lastGhostPosition;
					if (distance.magnitude > CharacterModel.ghostMinDistance)
						spawnGhost();
				}
				break;
			case GhostType.NONE:
				break;
		}
	}
	
	void spawnGhost()
	{
		lastGhostPosition = transform.position;
		lastGhostTime = Time.time;
		
		Transform ghost = Instantiate(ghostPrefab, transform.position, transform.rotation) as Transform;
		ghost.SendMessage("setColor",getColor());
		ghost.SendMessage("setTexture",square.renderer.material.mainTexture);
		ghost.SendMessage("setOwner", gameObject);
		
		// Lifetime scales with current speed. Example: forwardSpeed 4 and ratio 1.25 give 5 / 10 *
		// 4 = 2 s when boosted and 3.2 s mid-jump at speed 8.
		float lifetime = currentSpeed / (forwardSpeed*2*CharacterModel.preyBoostRatio) * CharacterModel.ghostDuration;
		ghost.SendMessage("setTimer",lifetime);
	}
	
	
	
	void updateWallHack()
	{
		if (isInSight())
		{
			GM.inSight();
		}
		else
		{
			GM.notInSight();
		}
	}
	
	void updateShotPower(float timePassed)
	{
		if (shotPower < shotMaxPower) {
			// Example: recovering from 0.7 to 1.0 takes 0.75 s.
			shotPower += 0.4f*timePassed;
			if (shotPower > shotMaxPower)
				shotPower = shotMaxPower;
		}
	}
	
	void Update()
	{
		if (isAlive)
		{
			updateFacingDirection();
			
			updateVelocity();
			
			updateGhost();
			
			updateShotPower(Time.deltaTime);
			
			// reduce packet rate
			if (Time.time - lastMoveTime > moveInterval)
			{
				// Throttles position sends to one per moveInterval; sendPosition filters further
				// on movement.
				lastMoveTime = Time.time;
				sendPosition();
			}
			
			//grenades
			
			//charge grenade
			if (Global.usingGrenades) 
			{
				// In grenade mode press, hold and release map to prep, charge and toss.
				if (Input.GetKeyDown(KeyCode.Mouse0))
				{
					prepGrenade();
				}
				else if (Input.GetKey(KeyCode.Mouse0))
				{
					chargeGrenade();
				}
				else if (Input.GetKeyUp(KeyCode.Mouse0))
				{
					tossGrenade();
				}
			}
			else 
			{
				// Otherwise a press stamps shootTimer and the shot fires on release.
				if (Input.GetKeyDown(KeyCode.Mouse0))
				{
					shootTimer = Time.time;
				}
				else if (Input.GetKeyUp(KeyCode.Mouse0))
					shoot();
			}
			
			
			//jump
			if (Input.GetKeyDown(KeyCode.Space) && (Time.time - jumpStartTime > CharacterModel.rejumpTime))
			{
				doJump();
			}
			
			// After the jump window the speed is reassigned every frame, so a jump boost lasts
			// jumpDuration.
			if (Time.time - jumpStartTime > CharacterModel.jumpDuration)
			{
				if (hasFlag && CharacterModel.gamePlay == GamePlay.PRAY_BOOST) 
					currentSpeed = forwardSpeed * CharacterModel.preyBoostRatio;
				else
					currentSpeed = forwardSpeed;
			}
		}
	}
	
	void LateUpdate()
	{
		// The radar shows only while alive and not carrying the flag; otherwise it is hidden.
		if (radar && isAlive && !hasFlag)
		{
			if (radar && !radar.renderer.enabled)
			{
				radar.renderer.enabled = true;
			}
			Vector3 rot = radar.rotation.eulerAngles;
			
			Vector3 vec = flag.position - transform.position;
			
			
			float theta = Mathf.Atan2(vec.z,vec.x); // this is the real value of the angle in radians
			
			// Converts the flag's direction to a yaw offset from 225 degrees so the radar points
			// at the flag.
			rot.y = 225 - (theta)*Mathf.Rad2Deg;
			
			radar.rotation = Quaternion.Euler(rot);
			
			// Opacity grows with distance to the fourth power. Example: 30 units gives 0.04, and
			// about 67 units or more gives full opacity.
			float newAlpha = Mathf.Pow(vec.magnitude,4)/20000000;
			
			newAlpha = (newAlpha>1)?1:newAlpha;
			
			// The flag's first child renderer being on forces full opacity.
			if (flag.GetChild(0).renderer.enabled)
				newAlpha = 1;
			
			// For 0.3 s after GM.lastPreyJumpTime the radar eases to full opacity. Either target
			// is approached at a lerp factor of 16 per second.
			if ((Time.time - GM.lastPreyJumpTime) < .3f)
			{
				radarAlpha = Mathf.Lerp(radarAlpha, 1f, Time.deltaTime * 16f);
			}
			else
			{
				radarAlpha = Mathf.Lerp(radarAlpha, newAlpha, Time.deltaTime * 16f);
			}
			
			Color newColor = radar.renderer.material.color;
			newColor.a = radarAlpha;
			radar.renderer.material.color = newColor;
		}
		else if (radar && radar.renderer.enabled)
		{
			radar.renderer.enabled = false;
		}
	}
	float radarAlpha = 1;
	internal void die()
	{
		GM.throwFlare(transform.position, square.renderer.material.color);
		GM.dead();
		// The square is dimmed to a third with opacity kept; lightsOff lets respawn multiply back
		// by 3.
		Color baseColor = square.renderer.material.color/3;
		baseColor.a = 1f;
		square.renderer.material.color = baseColor;
		this.isAlive = false;
		lightsOff = true;
		
		Invoke("respawn",CharacterModel.repawnTime);
		// A player dying with the flag drops it locally and through FlagManager.localLose.
		if (flag.GetComponent<FlagManager>().owner == transform)
		{
			loseFlag();
			flag.SendMessage("localLose");
		}
	}
	
	bool lightsOff = false;
	internal void respawn()
	{
		// Restores brightness only if die dimmed it, so a repeated respawn does not brighten
		// further.
		if (lightsOff)
		{
			lightsOff = false;
			Color baseColor = square.renderer.material.color;
			baseColor.a = 1f;
			square.renderer.material.color = baseColor*3;
		}
		this.isAlive = true;
		
		Vector3 respawnPos = respawnPoints[Random.Range(0,respawnPoints.Length)].transform.position;
		
		// The int overload of Random.Range excludes its maximum, so the offset is -4 to 3 on each
		// axis.
		transform.position = new Vector3(respawnPos.x+Random.Range(-4,4),respawnPos.y,respawnPos.z+Random.Range(-4,4));
		if (NM) NM.sendRespawn();
	}
	
	internal void scoreFlag()
	{
		square.renderer.material.mainTexture = flagTexture;
		hasFlag = true;
		//show char data
		Camera.main.SendMessage("flagChanged",hasFlag);
		
		// In PRAY_BOOST the holder is faster but cannot fire until loseFlag.
		if (CharacterModel.gamePlay == GamePlay.PRAY_BOOST)
		{
			currentSpeed = forwardSpeed * CharacterModel.preyBoostRatio;
			canFire = false;
		}
		
		GM.scoreFlag();
	}
	
	internal void loseFlag()
	{
		square.renderer.material.mainTexture = normalTexture;
		hasFlag = false;
		//show char data
		Camera.main.SendMessage("flagChanged",hasFlag);
		
		
		// Without the flag every mode may fire again; PRAY_FIRE_IF_OTHERS may have left canFire off.
		canFire = true;
		// Only PRAY_BOOST changed speed on capture, so only it restores speed here.
		if (CharacterModel.gamePlay == GamePlay.PRAY_BOOST)
		{
			currentSpeed = forwardSpeed;
		}
		
		GM.loseFlag();
	}
	
	internal void setRadarColor(Color c)
	{
		radar.renderer.material.color = c;
	}
}
