/*
 *  This control handles the drawing of the vertical bar on the right
 *  of the screen that colors the ink with the current brightness.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;

namespace TabletProject
{
    /// <summary>
    /// Interaction logic for PanelBrightness.xaml
    /// </summary>
    public partial class PanelBrightness : UserControl
    {
        /// <summary>
        /// colors holds resB (100) brightness steps of myColor, top to bottom.
        /// </summary>
        Color[] colors;
        Color myColor;
        int resB;
        Window1 myWindow;
        int lastBrightness;

        /*
         * Normal inillzation
         */
        public PanelBrightness()
        {
            InitializeComponent();
            myColor = Colors.Red;
            // Starting at 50 lets getEquivBright return a mid step before any click.
            lastBrightness = 50;
            resB = 100; //Brightness resolution
            colors = new Color[resB];
        }
        /*
         * Called whenever the screen is redrawn
         *
         */
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Bands extend to the bottom, so later ones cover earlier ones and only the top slice
            // of each shows.
            for (int x = 0; x < resB - 2; x++)
            {
                SolidColorBrush xBrush = new SolidColorBrush(colors[x]);
                Rect r = new Rect(0, Height * x / resB, Width, Height - Height * x / resB);
                drawingContext.DrawRectangle(
                xBrush, new Pen(), r);
            }
        }

        /*
         * If the mouse click is down, redraw the line below
         */
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                ChangeColor();
        }


        /*
         * If the mouse button IS clicked, redraw the line below accordingly
        */
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Retrieve the coordinate of the mouse position.
            ChangeColor();
        }

        private void ChangeColor()
        {
                Point point = Mouse.GetPosition(this);
                // Example: Height 200 gives 2 px a step, so Y = 90 is step 45. Min caps at 99, but
                // a Y above the control gives a negative index.
                lastBrightness = System.Math.Min((int)(point.Y / (Height / resB)), resB - 1);
                Color c = colors[lastBrightness];          
                myWindow.SetInkColor(c);
        }

        /*
         * Returns the color of the given place
         */
        public Color getEquivBright()
        {
            return colors[lastBrightness];
        }
        /*
         * Sets the current color to be based on
         */
        public void setColor(Color c)
        {
            // Takes effect only after Initialize() rebuilds the colours.
            myColor = c;
        }
        /*
         * Generates all brightness values according to the input given above
         */
        public void Initialize()
        {
            //Adjusting the brightness & saturation
            for (double y = 0; y <= 1; y += .01)
                colors[(int)System.Math.Round(y * resB)] = Functions.SetBrightness(myColor, y);
            InvalidateVisual();
        }

        public void setWindow(Window1 window)
        {
            myWindow = window;
        }
    }
}
