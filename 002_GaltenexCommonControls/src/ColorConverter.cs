/*
 * Lightens or darkens a solid brush by a percentage and returns a new brush with the original
 * alpha.
 */
using System.Windows.Media;

namespace Galtenex.CommonControls
{
    public class ColorConverter
    {
        public static SolidColorBrush ChangeBrightness(SolidColorBrush solidColorBrush, int changePercent)
        {
            var color = solidColorBrush.Color;

            float correctionFactor = changePercent / 100f;
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            // A negative percent scales each channel toward 0: -20 gives a factor of 0.8, so R 200
            // becomes 160. A positive percent moves it toward 255: 50 turns R 100 into 155*0.5+100
            // = 177.5, which the byte cast truncates to 177.
            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else {
                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            return new SolidColorBrush(Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue));
        }
    }
}
