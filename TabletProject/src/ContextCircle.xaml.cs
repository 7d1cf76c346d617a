/*
 * Builds a fixed 350 by 350 pen-settings circle that places a ContextColor on the left and a
 * ContextSize on the right of GridControls, keeping both in the buttons list. Outside color and
 * pen-size changes go only to the ContextSize so it can redraw its preview. Close just raises
 * Closed, leaving removal to whoever subscribed, and the cursor swaps between arrow and pen as
 * visibility changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

namespace TabletProject
{
    public partial class ContextCircle : UserControl
    {
        public delegate void ContextCircleClosedHandler(ContextCircle sender);

        private double targetOpacity;

        private double arcLength;
        private double startRads;

        private Grid parentGrid;
        private Window1 window;

        private ContextColor contextColor;
        private ContextSize contextSize;
        
        public double TargetOpacity
        {
            set
            {
                this.targetOpacity = value;
            }
            get
            {
                return this.targetOpacity;
            }
        }

        public event ContextCircleClosedHandler Closed;

        private List<FrameworkElement> buttons = new List<FrameworkElement>();


        /// <summary>
        /// Width and Height are set first because the center point and every child margin below are
        /// computed from them.
        /// </summary>
        public ContextCircle(Window1 window, Grid parentGrid, double arcLength, double startRads)
        {
            this.Width = 350;
            this.Height = 350;

            this.window = window;
            
            this.targetOpacity = 1;
        
            this.parentGrid = parentGrid;
        
            this.arcLength = arcLength;
            this.startRads = startRads;

            InitializeComponent();

            Point center = new Point(this.Width / 2, this.Height / 2);

            //Color Context 
            contextColor = new ContextColor(this);
            contextColor.Initialize();
            contextColor.Width = 98;
            contextColor.Height = 120;
            contextColor.SetWindow(window);
            // Vertically centered: with Height 120 and center.Y 175, top and bottom margins are
            // both 115, and 115 + 120 + 115 fills the 350 height.
            contextColor.Margin = new Thickness(10, center.Y - contextColor.Height / 2, 60 + contextColor.Width, center.Y - contextColor.Height / 2);
            GridControls.Children.Add(contextColor);
            buttons.Add(contextColor);

            //Size Context 
            contextSize = new ContextSize(this);
            contextSize.Width = 150;
            contextSize.Height = 200;
            contextSize.SetWindow(window); 
            // Replaces ContextSize's default start angle of PI/8, which moves where its size dots
            // are drawn and changes how pointer height maps back to a size.
            contextSize.SetStartRads(Math.PI/2.0); 
            // Right-aligned 20 from the edge: left margin is 350 - 20 - 150 = 180, and top and
            // bottom are 175 - 100 = 75 each, again filling 350.
            contextSize.Margin = new Thickness(this.Width - 20 - contextSize.Width, center.Y - contextSize.Height / 2, 20, center.Y - contextSize.Height / 2);
            GridControls.Children.Add(contextSize);
            buttons.Add(contextSize);

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ContextCircle_IsVisibleChanged);
        }

        /// <summary>
        /// Any Visibility other than Visible, whether hidden or collapsed, restores the pen cursor.
        /// </summary>
        private void ContextCircle_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                this.Cursor = Cursors.Pen;
            }
        }

        public void Close()
        {
            if (Closed != null)
            {
                Closed(this);
            }
        }



        public void SetColor(System.Windows.Media.Color c)
        {
            contextSize.SetColor(c);
        }


        public void SetPenSize(int i)
        {
            contextSize.SetPenSize(i);
        }


    }
}
