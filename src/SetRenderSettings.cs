/*
 * Copies ambient light, fog and skybox values set in the inspector into the global RenderSettings
 * in Awake, so the scene uses them from its start.
 */
using UnityEngine;

public class SetRenderSettings : MonoBehaviour 
{
	public Color ambientLight = new Color(0.2F, 0.2F, 0.2F, 1.0F);
	
	public bool fog;
	public FogMode fogMode = FogMode.ExponentialSquared;
	public Color fogColor = new Color32(128, 128, 128, 255);
	public float fogDensity = 0.01f;
	public float fogStartDistance = 0.0f;
	public float fogEndDistance = 300.0f;
	
	public Material skybox;
  
  private void Awake()
  {
		RenderSettings.ambientLight = ambientLight;

		RenderSettings.fog = fog;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;
		
		// The skybox is replaced only when one is assigned; otherwise the current skybox stays.
		if(skybox)
		{
			RenderSettings.skybox = skybox;
		}
	}
}
