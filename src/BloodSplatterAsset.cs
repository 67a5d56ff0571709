/*
 * Editor-created asset holding a blood splatter's on-screen time and its fade-in and fade-out
 * speeds.
 */
using UnityEngine;
[CreateAssetMenu (fileName = "BloodSplatterAsset", menuName = "Dravelin/BloodSplatterAsset", order = 1)]
public class BloodSplatterAsset : ScriptableObject {
	public float timeOnScreen = 2f;
	public float fadeInSpeed = 6f;
	public float fadeOutSpeed = 0.3f;
}
