/*
 * Converts colors between WPF RGB and an HSL form whose parts run 0 to 1: HSL_to_RGB computes the
 * channels directly, RGB_to_HSL takes them from System.Drawing.Color, and the colors returned are
 * always opaque.
 */
using System.Windows.Media;
using System.Windows;

namespace TabletProject {
    static class ColorUtilities {
        public static Color HSL_to_RGB(HSL hsl) {
            double R = 0, G = 0, B = 0;
            if (hsl.L == 0) {
                R = G = B = 0;
            } else {
                if (hsl.S == 0) {
                    R = G = B = hsl.L;
                } else {
                    // temp2 is the highest channel value and temp1 the lowest.
                    double temp2 = ((hsl.L <= 0.5) ? (hsl.L * (1.0 + hsl.S)) : ((hsl.L + hsl.S) - (hsl.L * hsl.S)));
                    double temp1 = 2.0 * hsl.L - temp2;
                    double[] t3 = new double[] { hsl.H + (1.0 / 3.0), hsl.H, hsl.H - (1.0 / 3.0) };
                    double[] clr = new double[] { 0, 0, 0 };
                    for (int i = 0; i < 3; i++) {
                        if (t3[i] < 0)
                            t3[i] += 1.0;
                        if (t3[i] > 1)
                            t3[i] -= 1.0;

                        // Traced for H=0, S=1, L=0.5 (temp2=1, temp1=0): red at t=1/3 gives 1,
                        // green at t=0 gives 0, and blue wraps to 2/3 and gives 0, so the result
                        // is pure red.
                        if (6.0 * t3[i] < 1.0)
                            clr[i] = temp1 + (temp2 - temp1) * t3[i] * 6.0;
                        else if (2.0 * t3[i] < 1.0)
                            clr[i] = temp2;
                        else if (3.0 * t3[i] < 2.0)
                            clr[i] = (temp1 + (temp2 - temp1) * ((2.0 / 3.0) - t3[i]) * 6.0);
                        else
                            clr[i] = temp1;
                    }
                    R = clr[0];
                    G = clr[1];
                    B = clr[2];
                }
            }
            // Channels lie in 0..1, so the cast truncates: 0.999 gives 254.
            return Color.FromArgb(255, (byte)(255 * R), (byte)(255 * G), (byte)(255 * B));
        }

        public static HSL RGB_to_HSL(Color c) {
            System.Drawing.Color h = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
            HSL hsl = new HSL();
            // GetHue returns degrees, scaled here to 0..1.
            hsl.H = h.GetHue() / 360.0;
            hsl.L = h.GetBrightness();
            hsl.S = h .GetSaturation();
            return hsl;
        }
    }
}
