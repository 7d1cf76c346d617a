using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TabletProject
{
    /// <summary>
    /// Interaction logic for PanelHueSaturation.xaml
    /// </summary>
    public partial class PanelHueSaturation : UserControl
    {
        private Color[] HueRainbow;
        private Color[,] colorMatrix;
        private int num = 50;
        private int resB = 100;

        private Window1 myWindow;





        public PanelHueSaturation()
        {
            this.InitializeComponent();

            HueRainbow = new Color[num];
            colorMatrix = new Color[num, resB];



        }




        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Each strip is two columns wide, so neighbouring strips overlap; the last two columns
            // get no strip of their own.
            for (int a = 0; a < num - 2; a++)
            {
                LinearGradientBrush myBrush = new LinearGradientBrush(colorMatrix[a, 0], colorMatrix[a, resB - 1], 90);
                Rect rect = new Rect((this.Width / num) * a, 0, (this.Width / num) * 2, this.Height);
                drawingContext.DrawRectangle(myBrush, new Pen(), rect);
            }

        }

        public void Initialize()
        {
            //Prepare Rainbow
            double hue = 0.0;
            // The loop stops on the index, so it fills the num slots whatever the floating-point
            // steps of 0.02 add up to.
            for (int a = 0; a < num; a++)
            {
                HueRainbow[a] = Functions.SetHue(Colors.Red, hue);
                hue += 1.0 / num;
            }

            for (int a = 0; a < num; a++)
            {
                // Column index is b times 100 rounded, so b from 0.0 to 0.99 fills each of the
                // columns 0 to 99 despite accumulated error.
                for (double b = 0.0; b <= 1.00; b += 0.01)
                {
                    colorMatrix[a, (int)System.Math.Round(b * resB)] = Functions.SetSaturation(HueRainbow[a], 1.0 - b);
                }
            }
            this.InvalidateVisual();
        }

        public void SetWindow(Window1 window)
        {
            myWindow = window;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ChangeColor();
            }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ChangeColor();
        }

        private void ChangeColor()
        {
            Point p = Mouse.GetPosition(this);
            // With a width of 500, each column is 10 units wide, so x 123 maps to column 12.
            int x = (int)(p.X / (this.Width / num));
            int y = (int)(p.Y / (this.Height / resB));
            // A click on the bottom edge gives y 100, which is clamped to the last row; the right
            // edge gives x 50, clamped to the last column.
            if (y > resB - 1)
            {
                y = resB - 1;
            }
            if (x > num - 1)
            {
                x = num - 1;
            }
            
            Color c = colorMatrix[x, y];
            myWindow.ChangeBrightness(c);

            // Ink takes the brightness-adjusted colour from the window, not the raw matrix colour.
            myWindow.SetInkColor(myWindow.getPb().getEquivBright());


        }
    }
}
