/*
 * Holds texture and shadow quality values, pushes them into Unity's QualitySettings, or reads the
 * engine's current values back into the asset. Each setter stores the value on the asset and
 * applies it to the engine at once. ApplyGraphicsSettingsToEngine runs all four setters with the
 * stored values, while CopyToCurrentQuality only fills the fields and applies nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GraphicsSettingsAsset", menuName = "Dravelin/GraphicsSettingsAsset", order = 1)]
public class GraphicsSettingsAsset : ScriptableObject
{
	public TextureQuality textureQuality;
	public ShadowQuality shadowQuality;
	public ShadowCascadeType shadowCascadeType;
	public float shadowDistance;

	public void ApplyGraphicsSettingsToEngine(){
		SetTextureQuality(this.textureQuality);
		SetShadowQuality(this.shadowQuality);
		SetShadowCascade(this.shadowCascadeType);
		SetShadowDistance(this.shadowDistance);
	}

	/// <summary>Copies the [TextureQuality, ShadowQuality, ShadowCascadeType, shadowDistance]</summary>
	public void CopyToCurrentQuality(){
		// Texture quality is the inverse of Unity's masterTextureLimit, the number of mip levels
		// dropped: an enum value of 3 gives limit 0, which is full resolution, and a value of 0
		// gives limit 3.
		textureQuality = (TextureQuality)(3 - QualitySettings.masterTextureLimit);
		shadowQuality = QualitySettings.shadows;
		shadowCascadeType = (ShadowCascadeType)QualitySettings.shadowCascades;
		shadowDistance = QualitySettings.shadowDistance;
	}

	public void SetTextureQuality(TextureQuality textureQuality){
		this.textureQuality = textureQuality; 
		QualitySettings.masterTextureLimit = 3 - (int)textureQuality;
	}

	public void SetShadowQuality(ShadowQuality quality){
		this.shadowQuality = quality;
		QualitySettings.shadows = quality;
	}
	
	public void SetShadowCascade(ShadowCascadeType type){
		this.shadowCascadeType = type;
		QualitySettings.shadowCascades = (int)type;
	}

	public void SetShadowDistance(float distance){
		this.shadowDistance = distance;
		QualitySettings.shadowDistance = distance;
	}

}
