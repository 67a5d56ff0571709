// Stand-in for EZ Camera Shake's CameraShakeInstance (keeps the shake's values; shakes nothing).
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude { get; set; }
        public float Roughness { get; set; }
        public float FadeInDuration { get; set; }
        public float FadeOutDuration { get; set; }
        public Vector3 PositionInfluence { get; set; }
        public Vector3 RotationInfluence { get; set; }

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            FadeInDuration = fadeInTime;
            FadeOutDuration = fadeOutTime;
        }
    }
}
