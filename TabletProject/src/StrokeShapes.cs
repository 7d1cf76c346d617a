/*
 *  An extensible and maintainable set of shapes that
 *  can directly replace the InkCanvas.Strokes strokes with
 *  a more precise, uniform and beautiful shape.
 */ 
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Ink;
using System.Windows.Input;

namespace TabletProject
{
    class StrokeShapes
    {
        /*
         * Called to find the max and min x and y positions of the stroke given
         * This assumes only one dimension of points pressure.
         */
        private static void precomputation(Stroke approximation,
            InkCanvas canvas, out double left, out double right, 
            out double top, out double bottom) {
            double thickness = approximation.DrawingAttributes.Width / 2;
            Rect bounds = approximation.GetBounds();
            left = bounds.Left + thickness;
            // For a stroke narrower than its pen, right can fall below left, which flips the new
            // shape.
            right = bounds.Right - thickness;
            top = bounds.Top + thickness;
            bottom = bounds.Bottom - thickness;
        }
        /*
         * Called to compute the radial X and Y components used
         * to create a simple ellipsis.
         */
        private static void radialComputation(double left, double right, double top, double bottom,
            out double radiusX, out double radiusY,
            out double centerX, out double centerY) {
            radiusX = (right - left) / 2;
            radiusY = (bottom - top) / 2;
            centerX = left + ((right - left) / 2);
            centerY = top + ((bottom - top) / 2);
        }
        /*
         * Called to create an systematic stroke around a center point at radii
         * offset by an increment.
         */
        private static Stroke RadialStroke(Stroke approximation,
            InkCanvas canvas, double thetaInitial, double thetaIncrement, int numberOfPoints)
        {
            double left, right, top, bottom;
            precomputation(approximation, canvas, out left, out right, out top, out bottom);
            
            double radiusX, radiusY, centerX, centerY;
            radialComputation(left, right, top, bottom, out radiusX, out radiusY, out centerX, out centerY);

            StylusPointCollection newPoints = new StylusPointCollection();
            double i = thetaInitial;
            // numberOfPoints includes the closing point, which repeats the first one after a full
            // turn.
            for (int x = 0; x < numberOfPoints; x++, i+=thetaIncrement)
            {
                newPoints.Add(new StylusPoint(
                    centerX + Math.Cos((2 * Math.PI) * (i / (360))) * radiusX,
                    centerY + Math.Sin((2 * Math.PI) * (i / (360))) * radiusY));
            }
            Stroke newStroke = new Stroke(
                newPoints, canvas.DefaultDrawingAttributes.Clone());
            return newStroke;
        }
        /*
         * Called to create an equilateral triangle constrained by the
         * bounds of the original shape
         */
        public static Stroke Triangle(Stroke approximation,
            InkCanvas canvas)
        {
            double left, right, top, bottom;
            precomputation(approximation, canvas, out left, out right, out top, out bottom);

            StylusPointCollection newPoints = new StylusPointCollection();
            newPoints.Add(new StylusPoint(left, bottom));
            // The apex is centred on the bounding box. The triangle is equilateral only when
            // height equals about 0.866 of the width.
            newPoints.Add(new StylusPoint((left + right) / 2, top));
            newPoints.Add(new StylusPoint(right, bottom));
            newPoints.Add(new StylusPoint(left, bottom));
            Stroke newStroke = new Stroke(
                newPoints, canvas.DefaultDrawingAttributes.Clone());
            return newStroke;
        }
        /*
         * Called to create a simple rectangle bounded by the
         * max and min values of the original shape.
         */
        public static Stroke Rectangle(Stroke approximation, InkCanvas canvas)
        {
            double left, right, top, bottom;
            precomputation(approximation, canvas, out left, out right, out top, out bottom);

            StylusPointCollection newPoints = new StylusPointCollection();
            newPoints.Add(new StylusPoint(left, bottom));
            newPoints.Add(new StylusPoint(left, top));
            newPoints.Add(new StylusPoint(right, top));
            newPoints.Add(new StylusPoint(right, bottom));
            // Repeats the first corner to close the outline.
            newPoints.Add(new StylusPoint(left, bottom));
            Stroke newStroke = new Stroke(
                newPoints, canvas.DefaultDrawingAttributes.Clone());
            return newStroke;
        }
        /*
         * Called to create a simple 5-pointed star, but only designed
         * to work in equal dimensions.
         */
        public static Stroke Star(Stroke approximation, InkCanvas canvas)
        {
            // Six points 144 degrees apart visit every second tip of a pentagon (270, 54, 198,
            // 342, 126, 270) and close it. A box that is not square stretches the star.
            return RadialStroke(approximation, canvas, 270, 144, 6);
        }

        /*
         * Called to create a simple circle given a radius of circle.
         */
        public static Stroke Circle(Stroke approximation, InkCanvas canvas)
        {
            // 37 points every 10 degrees cover 0 to 360, so the last point closes the circle.
            return RadialStroke(approximation, canvas, 0, 10, 37);
        }
        /*
         * Called to create a simple vertical line in the middle.
         */
        public static Stroke Vertical(Stroke approximation, InkCanvas canvas)
        {
            double left, right, top, bottom;
            precomputation(approximation, canvas, out left, out right, out top, out bottom);

            double centerPoint = (left + right) / 2;

            StylusPointCollection newPoints = new StylusPointCollection();
            newPoints.Add(new StylusPoint(centerPoint, bottom));
            newPoints.Add(new StylusPoint(centerPoint, top));
            Stroke newStroke = new Stroke(
                newPoints, canvas.DefaultDrawingAttributes.Clone());
            return newStroke;
        }
        /*
         * Called to create a simple horizontal lin ein the middle
         */
        public static Stroke Horizontal(Stroke approximation, InkCanvas canvas)
        {
            double left, right, top, bottom;

            precomputation(approximation, canvas, out left, out right, out top, out bottom);

            double centerPoint = (bottom + top) / 2;

            StylusPointCollection newPoints = new StylusPointCollection();
            newPoints.Add(new StylusPoint(left, centerPoint));
            newPoints.Add(new StylusPoint(right, centerPoint));
            Stroke newStroke = new Stroke(
                newPoints, canvas.DefaultDrawingAttributes.Clone());
            return newStroke;
        }
        /*
         * Called to create a simple diagonal line going at a corner
         */
        public static Stroke DiagonalForward(Stroke approximation, InkCanvas canvas)
        {
            double left, right, top, bottom;
            precomputation(approximation, canvas, out left, out right, out top, out bottom);

            StylusPointCollection newPoints = new StylusPointCollection();
            newPoints.Add(new StylusPoint(left, bottom));
            newPoints.Add(new StylusPoint(right, top));
            Stroke newStroke = new Stroke(
                newPoints, canvas.DefaultDrawingAttributes.Clone());
            return newStroke;
        }
        /*
         * Called to create a simple diagonal line going the other way
         * at a corner.
         */
        public static Stroke DiagonalBackward(Stroke approximation, InkCanvas canvas)
        {
            double left, right, top, bottom;
            precomputation(approximation, canvas, out left, out right, out top, out bottom);

            StylusPointCollection newPoints = new StylusPointCollection();
            newPoints.Add(new StylusPoint(left, top));
            newPoints.Add(new StylusPoint(right, bottom));
            Stroke newStroke = new Stroke(
                newPoints, canvas.DefaultDrawingAttributes.Clone());
            return newStroke;
        }

    }
}
