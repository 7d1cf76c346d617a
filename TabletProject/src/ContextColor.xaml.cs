/*
 *  This is the control that handles the Color selector for the context circle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;
using System;

namespace TabletProject
{
    /// <summary>
    /// Interaction logic for ContextColor.xaml
    /// </summary>
    public partial class ContextColor : UserControl
    {
        /// <summary>
        /// HueRainbow holds num hues; colorMatrix is num hues by resB saturation steps; colors
        /// holds the resB brightness steps of myColor.
        /// </summary>
        Color[] HueRainbow;
        Color[,] colorMatrix;
        Color[] colors;
        Color myColor;
        int num;
        int resB;
        double startRads;
        int hsw;
        int hsh;
        int bw;
        int bh;
        Window1 myWindow;
        ContextCircle parent;

        /*
         * Initialize the Color
         */
        public ContextColor(ContextCircle parent)
        {
            InitializeComponent();
            myColor = Colors.Red;
            startRads = 0;
            // The hue/saturation grid spans hsw by hsh pixels below a brightness strip that is bw
            // by bh pixels.
            hsw = hsh = 100;
            bw = 98;
            bh = 20;
            this.parent = parent;
            num = 50;
            resB = 100; //Brightness resolution
            HueRainbow = new Color[num];
            colorMatrix = new Color[num, resB];
            colors = new Color[resB];
        }
        /*
         * Called when the context circle wishes to snap to
         * a predefined color
         */
        public void SetStartRads(double startRads)
        {
            this.startRads = startRads;
        }

        /*
         * Called when the canvas is forced to redraw
         */
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            SolidColorBrush blackBrush =
                new SolidColorBrush(Color.FromArgb(200, 0, 0, 0));
            drawingContext.DrawRectangle(blackBrush, null,
                new Rect(-3, -3, Width + 6, Height + 6));
            // Each strip runs from its start to the right edge, so later strips paint over earlier
            // ones and leave a stepped gradient. The last two entries are never drawn.
            for (int x = 0; x < resB - 2; x++)
            {
                SolidColorBrush xBrush = new SolidColorBrush(colors[x]);
                Rect r = new Rect(bw * x / resB, 0, bw - bw * x / resB, bh);
                drawingContext.DrawRectangle(
                xBrush, new Pen(), r);
            }
            for (int y = 0; y < num - 2; y++)
            {
                LinearGradientBrush yBrush =
                    new LinearGradientBrush(colorMatrix[y, 0],
                                            colorMatrix[y, resB - 1], 90);
                // Each column is two slots wide (4 px when hsw is 100 and num is 50), so each one
                // overlaps its neighbour by half.
                Rect rect = new Rect((double)hsw / num * y, bh, (double)hsw / num * 2, hsh);
                drawingContext.DrawRectangle(
                yBrush, new Pen(), rect);
            }
        }
        /*
         * Called when the user clicks on the color wheel to initialize
         * the color
         */
        public void Initialize()
        {
            //Adjusting the Hue
            int index = 0;
            // The index bounds the loop, so it fills HueRainbow's num slots whatever the
            // floating-point steps of 1/50 add up to.
            for (double hue = 0; index < num; hue += 1.0 / num)
            {
                HueRainbow[index] = Functions.SetHue(Colors.Red, hue);
                index++;
            }

            //Adjusting the brightness & saturation
            for (int a = 0; a < num; a++)
                for (double b = 0; b <= 1; b += .01)
                    colorMatrix[a, (int)Math.Round(b * resB)] =
                        Functions.SetSaturation(HueRainbow[a], 1 - b);

            UpdateBrightness();

            InvalidateVisual();
        }

        /*
         * Updates the brightness of the color given
         * the state of the circle
         */
        private void UpdateBrightness()
        {
            // Same index mapping as above, with colors sized resB (100): x = 0.5 gives slot 50.
            for (double x = 0; x <= 1; x += .01)
                colors[(int)Math.Round(x * resB)] = Functions.SetBrightness(myColor, x);
        }
        /*
         * Sets the handle to the currently used backend mainClass
         */
        public void SetWindow(Window1 window)
        {
            this.myWindow = window;
        }
        /*
         * If one of the mouse buttons is down while the user moves the mouse,
         * redraw the screen given the position of the mouse.
         */
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                ChangeColor();
        }
        /*
         * If the mouse button is pressed, update the screen given the position
         * of the mouse.  A right click also closes the context circle.
         */
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both branches change the colour; a right click also closes the circle afterwards.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                ChangeColor();
                parent.Close();
            }
            else
                ChangeColor();
        }

        /*
         * Where the update actually takes place
         */
        private void ChangeColor()
        {
            // Retrieve the coordinate of the mouse position.
            Point point = Mouse.GetPosition(this);
            if (point.Y > bh)
            {
                // Columns are found with hsh (100) where the grid is drawn with hsw; the two are
                // equal here. Example: X = 37 gives 37 / 2 = column 18.
                int x = (int)(point.X / ((double)hsh / num));
                // Example: Y = 70 gives (70 - 20) / 1 = saturation row 50.
                int y = Math.Min((int)((point.Y - bh) / ((double)hsh / resB)), resB - 1);
                if (x >= num)
                    x = num - 1;
                if (x < 0)
                    x = 0;
                if (y >= resB)
                    y = resB - 1;
                if (y < 0)
                    y = 0;
                Color c = colorMatrix[x, y];
                myWindow.ChangeBrightness(c);
                // Reads the brightness panel's current entry, so ChangeBrightness must run first
                // to refresh that panel from c.
                myWindow.SetInkColor(myWindow.getPb().getEquivBright());
                myColor = c;
                UpdateBrightness();
                InvalidateVisual();
            }
            else if (point.Y < bh)
            {
                // Example: X = 49 with bw 98 gives 49 / 0.98 = slot 50.
                int x = Math.Min((int)(point.X / ((double)bw / resB)), resB - 1);
                if (x >= resB)
                    x = resB - 1;
                if (x < 0)
                    x = 0;
                Color c = colors[x];
                System.Diagnostics.Debug.WriteLine("Mouse Move in PanelB at X = " +
                    point.X + ", Y = " + point.Y);
                System.Diagnostics.Debug.WriteLine("Color is : " + c.ToString());
                myWindow.SetInkColor(c);
            }
        }
        /*
         * Do nothing special here
         */
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
        
        }

    }
}
