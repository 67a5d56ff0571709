// Stand-in for UnityEngine's QualitySettings (keeps the values it is given).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int shadowCascades { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
    }
}
