/*
 * Draws a pen-size picker as a row of growing dots along an arc and turns pointer height over it
 * into an ink radius sent to the window. SetPenSize(int) and SetColor store the shown size and
 * fill and trigger a redraw, while pointer presses and left-button drags compute a new size and
 * pass it to Window1.SetInkRad without changing the stored penSize. OnRender outlines the stored
 * size with a focus dot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;

namespace TabletProject
{
    /// <summary>
    /// Interaction logic for ContextSize.xaml
    /// </summary>
    public partial class ContextSize : System.Windows.Controls.UserControl
    {

        private Window1 myWindow;
        private ContextCircle parent;
        private Brush brush; //The inner color of the circle 
        private Brush shadowBrush; //The shadows 
        private Pen pen; //The outer line.

        //Default palette values 
        private Color color = Colors.Red;
        //Original circle's start and end position 
        private double startRads = Math.PI / 8;
        private double arcLength = 2 * Math.PI * 0.45;

        //Radius of the circle 
        private int radius = 80;

        //This defines how many possible sizes the circle can have 
        private int numSizes = 30;
        private int penSize = 0;

        public ContextSize(ContextCircle parent)
        {
            InitializeComponent();
            this.parent = parent;

            //Shadow values 
            shadowBrush = new SolidColorBrush(Color.FromArgb(128,0,0,0));
            
            //Creating the outer line, the focus. It focuses on the current size. 
            RadialGradientBrush linebrush = new RadialGradientBrush();
            linebrush.GradientStops.Add(new GradientStop(Color.FromArgb(255,0,0,0),0.8));
            linebrush.GradientStops.Add(new GradientStop(Color.FromArgb(64,0,0,0),1.0));
            pen = new Pen(linebrush, 2.0);
        }


        public void SetStartRads(double startRads)
        {
            this.startRads = startRads;
        }

        //Handles the rendering of the brush sizes
                protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Point p = new Point(Width / 3, Height / 2);

            //Shadows 

            for (float i = 0; i < numSizes ; i += 0.5f)
            {
                double currAngle = (startRads + (i * arcLength) / numSizes);
                double x = p.X - radius * Math.Cos(currAngle) * 0.5;
                double y = p.Y - radius * Math.Sin(currAngle);


                // Skips the dot at the current size's index, penSize / 2 - 2 by integer division,
                // so the focus dot stands alone; half-step values of i never equal that integer
                // and are always drawn.
                if (i != (penSize / 2) - 2)
                {
                    drawingContext.DrawEllipse(shadowBrush, null, new Point(x, y), 6 + i, 6 + i);

                }
            }


            //Brush Size represntations 

            for (float i = 0; i < numSizes ; i += 0.5f)
            {
                double currAngle = (startRads + (i * arcLength) / numSizes);
                double x = p.X - radius * Math.Cos(currAngle) * 0.5;
                double y = p.Y - radius * Math.Sin(currAngle);


                if (i != (penSize / 2) - 2)
                {
                    drawingContext.DrawEllipse(brush, null, new Point(x, y), 2 + i, 2 + i);

                }

            }

            Debug.WriteLine("Pen size = " + ((penSize / 2) - 2));

            //Focus 

            double angle = (startRads + ((penSize / 2) - 2) * arcLength / numSizes);
            double Focusx = p.X - radius * Math.Cos(angle) * 0.5;
            double Focusy = p.Y - radius * Math.Sin(angle);

            // Focus radius penSize / 2.0 equals the skipped dot's 2 + i: for penSize 20 the index
            // is 8, the angle is startRads + 8 * arcLength / 30, and both radii are 10.
            drawingContext.DrawEllipse(brush, pen, new Point(Focusx, Focusy), penSize / 2.0, penSize / 2.0);
        }

        public void SetWindow(Window1 window)
        {
            myWindow = window;
        }

        public void SetColor(System.Windows.Media.Color c)
        {
            color = c;
            brush = new SolidColorBrush(c);
            this.InvalidateVisual();
        }


        public void SetPenSize(int penSize)
        {
            this.penSize = penSize;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Inverts OnRender's y formula, so ystep is the sine of the pointer's angle; a pointer
        /// more than radius above or below the center is ignored. myWindow must already be set
        /// through SetWindow.
        /// </summary>
        private void SetPenSize()
        {
            Point eventPos = Mouse.GetPosition(this);
            
            Point center = new Point(this.Width / 3, this.Height / 2);

            double ystep = (center.Y - eventPos.Y) / (radius);

            if (ystep > 1 || ystep < -1) return;

            double angle = Math.Asin(ystep);

            // With startRads PI/2, a pointer at center height gives angle 0 and newPos = (PI/2) *
            // 30 / (0.9 PI) ≈ 16.7, so (int)(18.7 * 2) = 37 is sent; at the top edge angle is PI/2
            // and 4 is sent.
            double newPos = (startRads - angle) * numSizes / arcLength;

            //The bounds of the posible pen sizes 
            if (newPos < 0)
                newPos = 0;


            if (newPos > numSizes)
                newPos = numSizes;

            // After clamping newPos to 0..30, (2 + newPos) * 2 spans 4 to 64, the inverse of
            // OnRender's penSize / 2 - 2 index.
            myWindow.SetInkRad((int)((2.0 + newPos) * 2.0));

            // Redraws with the unchanged penSize field; the focus moves only once SetPenSize(int)
            // receives the new value.
            this.InvalidateVisual();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                SetPenSize();
            }
        }

        /// <summary>
        /// Both branches call the same method, so a press of any button updates the size.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                SetPenSize();
            }
            else
            {
                SetPenSize(); 
            }
        }

        private void ChangeColor()
        {
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
