using System.Windows.Media;

namespace TabletProject
{
    /// <summary>
    /// Each method converts c to HSL, replaces one component and converts back, so the other two
    /// components stay as the conversion produced them.
    /// </summary>
    public class Functions
    {
        /// <summary>
        /// Returns the given color with its hue set to the given value
        /// </summary>
        /// <param name="c">The original color</param>
        /// <param name="Hue">The desired hue</param>
        /// <returns></returns>
        public static Color SetHue(Color c, double Hue)
        {
            HSL _hsl = ColorUtilities.RGB_to_HSL(c);

            _hsl.H = Hue;

            return ColorUtilities.HSL_to_RGB(_hsl);
        }

        public static Color SetSaturation(Color c, double Saturation)
        {
            HSL _hsl = ColorUtilities.RGB_to_HSL(c);

            _hsl.S = Saturation;

            return ColorUtilities.HSL_to_RGB(_hsl);
        }

        /// <summary>
        /// Brightness here means HSL lightness (L), not HSV value.
        /// </summary>
        public static Color SetBrightness(Color c, double brightness)
        {
            HSL _hsl = ColorUtilities.RGB_to_HSL(c);

            _hsl.L = brightness;

            return ColorUtilities.HSL_to_RGB(_hsl);
        }


    }
}
