// Stands in for BloomPostprocess.BloomSettings, the bloom sample's settings and presets.
namespace BloomPostprocess
{
    public class BloomSettings
    {
        public float BaseIntensity;
        public float BlurAmount;

        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings { BaseIntensity = 1, BlurAmount = 4 },
            new BloomSettings { BaseIntensity = 1, BlurAmount = 2 },
        };
    }
}
