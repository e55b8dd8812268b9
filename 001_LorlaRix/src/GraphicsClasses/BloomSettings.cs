namespace LorlaRix.Graphics
{
    /// <summary>
    /// Settings of the bloom post process (BloomManager), with a table of presets (the XNA "Bloom Postprocess" sample's settings)
    /// </summary>
    public class BloomSettings
    {
        // How bright a pixel needs to be before it blooms: 0 makes everything bloom, 1 only the very brightest parts
        public float BloomThreshold;

        // How much the bloom image is blurred
        public float BlurAmount;

        // How much of the bloom and of the base image is mixed into the final scene
        public float BloomIntensity;
        public float BaseIntensity;

        // Color saturation of the bloom and of the base image: 0 is grayscale, 1 the original colors, above 1 more saturated
        public float BloomSaturation;
        public float BaseSaturation;

        public BloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        /// <summary>
        /// A copy of a preset, free to be changed
        /// </summary>
        public static BloomSettings GetPreset(int nPreset)
        {
            BloomSettings oPreset = ms_aoPresets[nPreset];
            return new BloomSettings(oPreset.BloomThreshold, oPreset.BlurAmount, oPreset.BloomIntensity, oPreset.BaseIntensity, oPreset.BloomSaturation, oPreset.BaseSaturation);
        }

        public static float GetPresetBloomThreshold(int nPreset) { return ms_aoPresets[nPreset].BloomThreshold; }
        public static float GetPresetBlurAmount(int nPreset) { return ms_aoPresets[nPreset].BlurAmount; }
        public static float GetPresetBloomIntensity(int nPreset) { return ms_aoPresets[nPreset].BloomIntensity; }
        public static float GetPresetBaseIntensity(int nPreset) { return ms_aoPresets[nPreset].BaseIntensity; }
        public static float GetPresetBloomSaturation(int nPreset) { return ms_aoPresets[nPreset].BloomSaturation; }
        public static float GetPresetBaseSaturation(int nPreset) { return ms_aoPresets[nPreset].BaseSaturation; }

        private static readonly BloomSettings[] ms_aoPresets =
        {
            //                Threshold Blur Bloom  Base  BloomSat BaseSat
            new BloomSettings(0.25f,    4,   1.25f, 1,    1,       1),     // Default
            new BloomSettings(0,        3,   1,     1,    1,       1),     // Soft
            new BloomSettings(0.5f,     8,   2,     1,    0,       1),     // Desaturated
            new BloomSettings(0.25f,    4,   2,     1,    2,       0),     // Saturated
            new BloomSettings(0,        2,   1,     0.1f, 1,       1),     // Blurry
            new BloomSettings(0.5f,     2,   1,     1,    1,       1),     // Subtle
        };
    }
}
