/*
 * Holds a color's hue, saturation and lightness as doubles, each clamped to 0..1 when set, so
 * input such as -0.2 or 1.5 is stored as 0 or 1; a new instance starts all zero, which HSL_to_RGB
 * turns into black.
 */
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows;

namespace TabletProject
{
    public class HSL
    {
        private double _h;
        private double _s;
        private double _l;
        public HSL()
        {
            _h = 0;
            _s = 0;
            _l = 0;
        }

        public double H
        {
            get
            {
                return _h;
            }

            set
            {
                _h = value;
                _h = _h > 1 ? 1 : (_h < 0 ? 0 : _h);
            }
        }

        public double S
        {
            get
            {
                return _s;
            }

            set
            {
                _s = value;
                _s = _s > 1 ? 1 : (_s < 0 ? 0 : _s);
            }
        }

        public double L
        {
            get
            {
                return _l;
            }

            set
            {
                _l = value;
                _l = _l > 1 ? 1 : (_l < 0 ? 0 : _l);
            }
        }

    }
}
