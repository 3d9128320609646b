/*
 * Static tuning values read by the camera, player motor and ghosting. Every instance shares them,
 * so changing one affects all users at once.
 */
using UnityEngine;

public class CharacterModel 
{
	/// <summary>
	/// A jump doubles speed for jumpDuration seconds, and rejumpTime is the minimum gap between
	/// jumps.
	/// </summary>
	public static float jumpDuration = 0.3f;
	public static float rejumpTime = 0.5f;
	public static float repawnTime = 3f;
	public static bool countKills = false;
	
	public static GhostType ghostType = GhostType.FLAG_HOLDER;
	public static float ghostInterval = .15f;
	public static float ghostDuration = 4;
	public static float ghostMinDistance = 2f;
	
	public static GamePlay gamePlay = GamePlay.PRAY_BOOST;
	public static CameraEffect cameraEffect = CameraEffect.ZOOM_IF_FIRE;
	
	public static float timerMax=60;
	public static float criticalTimer = 15;
	
	public static bool accurateRadarOnBoost = true;

	
	/// <summary>
	/// PRAY_BOOST CONFIGURATION
	/// <summary>
	public static float preyBoostRatio = 1.25f;
	
	/// <summary>
	/// PRAY_FIRE CONFIGURATION (PRAY_BOOST also uses firePenalty)
	/// <summary>
	public static float preyFireTimeout = 0.5f;
	
	
	/// <summary>
	/// Camera effect configuration
	/// <summary>
	public static float zoomRatio = 0.8f; //between 0.5 and 1
	public static float minZoomRatio = 1f; //between 0.5 and 1
	/// <summary>
	/// The closest camera goal is maxDistance / maxZoomRatio.
	/// </summary>
	public static float maxZoomRatio = 1.6f;
	public static float zoomBackDelay = 2f;
	/// <summary>
	/// Fraction of maxDistance removed from the camera goal per shot.
	/// </summary>
	public static float firePenalty = 0.1f;
	public static float cameraReturnDelay = 1f;
	public static float cameraReturnSpeed = 8f;
	
}
