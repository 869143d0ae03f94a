// Stands in for GlobalShaderFog, the fog settings the game shares with the terrain library's shaders.
using Microsoft.Xna.Framework;

namespace TerrainLOD
{
    public static class GlobalShaderFog
    {
        public static bool FogOn;
        public static Color FogColor;
        public static float FogNear;
        public static float FogFar;
        public static float FogThining;
        public static float FogAltitudeScale;
    }
}
