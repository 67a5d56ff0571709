/*
 * Editor-created asset storing camera shake parameters and turning them into an EZCameraShake
 * shake instance on demand.
 */
using EZCameraShake;
using Sirenix.OdinInspector;
using UnityEngine;


[CreateAssetMenu(fileName = "CameraShakeAsset", menuName = "Dravelin/CameraShakeAsset", order = 1)]
public class CameraShakerAsset : ScriptableObject {
	public float magnitude;
	public float roughness;
	public float fadeInTime;
	public float fadeOutTime;
	public Vector3 positionInfluence;
	public Vector3 rotationInfluence;

	/// <summary>
	/// Each read builds a new CameraShakeInstance, so callers get independent shakes, and later
	/// edits to the fields take effect on the next read.
	/// </summary>
	public CameraShakeInstance ShakerInstance { get { 
			CameraShakeInstance cameraShake = new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime);
			cameraShake.PositionInfluence = positionInfluence;
			cameraShake.RotationInfluence = rotationInfluence;
			return cameraShake; } }
}
