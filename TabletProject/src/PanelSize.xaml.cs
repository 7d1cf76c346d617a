/*
 * Shows a filled circle as a preview of pen size and lets the user resize it by dragging sideways
 * inside the control. Mouse-down records the start point, each move adds the horizontal movement
 * to penSize and redraws the circle, and mouse-up or leaving the control ends the drag and passes
 * the truncated size to the window through SetInkRad. SetWindow must be called before a drag ends,
 * since both end handlers call through myWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Media;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Shapes;


namespace TabletProject
{
    /// <summary>
    /// Interaction logic for PanelSize.xaml
    /// </summary>
    public partial class PanelSize : UserControl 
    {
        Point initialPos;
        /// <summary>
        /// Matches the preview circle's initial 10 by 10 size.
        /// </summary>
        double initialPenSize = 10;
        double penSize;
        Color myColor;
        Ellipse circle;
        bool mouseDown = false;
        Window1 myWindow;

        private bool mouseMoveLock = false;
        
        public PanelSize()
        {
             InitializeComponent();
             this.BorderBrush = new SolidColorBrush(Colors.Black);
             this.BorderThickness = new Thickness(2);
             penSize = initialPenSize;
             myColor = Colors.Red;
             circle = new Ellipse();
             circle.Width = 10;
             circle.Height = 10;
             circle.Fill = new SolidColorBrush(myColor);
             GridControls.Children.Add(circle);
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
        public void setColor(Color c)
        {
            myColor = c;
            circle.Fill = new SolidColorBrush(myColor);
        }

        /// <summary>
        /// Uses the size as the circle's diameter.
        /// </summary>
        public void SetPenSize(int penSize)
        {
            this.penSize = penSize;
            circle.Width = penSize;
            circle.Height = penSize;
            InvalidateVisual();
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            initialPos = Mouse.GetPosition(this);
            mouseDown = true;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            //Guard flag against re-entrant updates
            if (!mouseMoveLock)
            { 
                mouseMoveLock = true;
                if (mouseDown)
                {
                    Point currentPos = Mouse.GetPosition(this);
               
                    // Movement is measured from the previous move, not from the press, because
                    // initialPos.X advances each time; dragging right grows the pen and dragging
                    // left shrinks it. With penSize 10 and a step from X=50 to X=53.5, penSize
                    // becomes 13.5 and the circle 13.
                    double distance = currentPos.X - initialPos.X;
               
                    initialPos.X = currentPos.X;
     
                    penSize = penSize + distance;
               
                    // Range is 1..Width. Zero or less becomes 1.
                    if (penSize <= 0)
                    {
                        penSize = 1;
                    }
                    else if (penSize >= Width)
                    {
                        // Caps the diameter at the control's own width.
                        penSize = Width;
                    }
               
                    // SetPenSize keeps the whole size; the fraction stays for the next move.
                    double size = penSize;
                    SetPenSize((int)penSize);
                    penSize = size;
                }
                mouseMoveLock = false;
             }
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseDown)
            {
                mouseDown = false;
                initialPos = new Point(0, 0);
                // Truncates, so 13.5 reaches the window as 13.
                myWindow.SetInkRad((int)penSize);
            }
        }

        /// <summary>
        /// Leaving the control ends the drag as a release would, so the size is still committed if
        /// the button is let go outside it.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                mouseDown = false;
                initialPos = new Point(0, 0);
                myWindow.SetInkRad((int)penSize);
            }
        }

        public void SetWindow(Window1 window)
        {
            this.myWindow = window;
        }

    }
}
