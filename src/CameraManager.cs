/*
 * Follows a target from a fixed yaw and an eased pitch. The camera sits a smoothed distance back
 * along its view direction from a point 4 units off the target along its yaw. distanceToSet is the
 * shared zoom goal. CharacterMotor sends flagChanged and shoot to the main camera through
 * SendMessage, and both handlers move that goal. Update eases the actual distance toward the goal
 * and lets the goal drift back out. The mode and tuning values are read from the static
 * CharacterModel fields.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
	
	public Transform target;
	public float maxDistance = 20f;
	public float verticalAngle = 50;
	public float horizontalAngle = -90;
	public Vector3 cameraOffset = Vector3.zero;
	public LayerMask lineOfSightMask = 0;
	public float closerSnapLag = .2f;
	
	float currentDistance = 20f;
	float cameraMoveLag = 1.4f;
	float distanceVelocity;
	float yAngle;
	float distanceToSet = 20f;
	
	float lastFireTime = -5f;
	
	bool hasFlag;
	
	void Awake()
	{
		distanceToSet = maxDistance;
		yAngle = verticalAngle;
		
		if (rigidbody) rigidbody.freezeRotation = true;
	}
	
	void Update()
	{
		if (target)
		{
			// The pitch is eased toward verticalAngle at a lerp factor of 5 per second, so a
			// changed inspector value takes effect gradually.
			yAngle = Mathf.Lerp(yAngle, verticalAngle, 5*Time.deltaTime);
			
			Quaternion rotation = Quaternion.Euler(yAngle, horizontalAngle, 0);
			Vector3 defaultOffset = Quaternion.AngleAxis(target.rotation.eulerAngles.y -90, Vector3.up) * Vector3.forward * 4; //set the default offset as the target's forwards directotion
			cameraOffset = Vector3.Lerp(cameraOffset, defaultOffset, Time.deltaTime * cameraMoveLag);
			Vector3 position = target.position + cameraOffset;
			
			Vector3 dir = rotation * -Vector3.forward;
			
			// The smooth time is closerSnapLag * cameraMoveLag, which is 0.2 * 1.4 = 0.28 s with
			// the defaults.
			currentDistance = Mathf.SmoothDamp(currentDistance, distanceToSet, ref distanceVelocity, closerSnapLag*cameraMoveLag);
			
			transform.rotation = rotation;
			
			Vector3 nextPos = position + dir * currentDistance;
			
			// Position is lerped on top of the smoothed distance, so movement is damped twice.
			transform.position = Vector3.Lerp(transform.position, nextPos, 10 * Time.deltaTime * cameraMoveLag);
			
			//grow back to normal distance if we havent fired in a while
			if (Time.time - lastFireTime > CharacterModel.cameraReturnDelay && CharacterModel.cameraEffect == CameraEffect.ZOOM_IF_FIRE)
			{
				// This only starts once the last shot is more than cameraReturnDelay seconds old.
				distanceToSet = Mathf.Lerp(distanceToSet, maxDistance, Time.deltaTime*CharacterModel.cameraReturnSpeed);
			}
		}
	}
	
	/// <summary>
	/// lastFireTime is stamped on every shot, but zooming in happens only while holding the flag in
	/// ZOOM_IF_FIRE mode. Example: maxDistance 20 with firePenalty 0.1 removes 2 per shot.
	/// maxZoomRatio 1.6 floors the goal at 12.5, so after four shots the 12 becomes 12.5.
	/// </summary>
	void shoot()
	{
		lastFireTime = Time.time;
		if (hasFlag && CharacterModel.cameraEffect == CameraEffect.ZOOM_IF_FIRE)
		{
			//get closer
			distanceToSet -= maxDistance * CharacterModel.firePenalty;
			// but honor the max zoom
			distanceToSet = (maxDistance/distanceToSet>CharacterModel.maxZoomRatio)? maxDistance/CharacterModel.maxZoomRatio : distanceToSet;
		}
	}
	
	/// <summary>
	/// In ZOOM_FOR_PREY a flag holder jumps to the closest goal, maxDistance / maxZoomRatio. Every
	/// other case, including dropping the flag, resets the goal to maxDistance.
	/// </summary>
	void flagChanged(bool _hasFlag)
	{
		hasFlag = _hasFlag;
		
		if (hasFlag && CharacterModel.cameraEffect == CameraEffect.ZOOM_FOR_PREY)
		{
			distanceToSet = maxDistance / CharacterModel.maxZoomRatio;
		}
		else
		{
			distanceToSet = maxDistance;
		}
	}
}
