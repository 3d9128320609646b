/*
 * The light is off while this component is enabled and on otherwise.
 */
using UnityEngine;

public class DirectionalLightController : MonoBehaviour {
	void OnEnable()
	{
		light.enabled = false;
	}
	
	void OnDisable()
	{
		light.enabled = true;
	}
}
