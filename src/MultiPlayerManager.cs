using UnityEngine;

/// <summary>
/// NONE and NORMAL are 0, so they are each enum's default value.
/// </summary>
public enum CameraEffect {
	NONE = 0,
	ZOOM_FOR_PREY,
	ZOOM_IF_FIRE
}

public enum GamePlay {
	NORMAL = 0,
	PRAY_BOOST,
	PRAY_FIRE_IF_OTHERS // camera change + prey can fire, if no other players are connected
}

public enum GhostType {
	NONE = 0,
	FLAG_HOLDER,
	ALL
}
