/*
 *  Stand-in for the Tablet PC Ink Analysis InkAnalyzer, which no package registry serves.
 *  It recognizes nothing: Analyze() throws, so Window1 tells the user that the Ink Analyzer
 *  is not available and sends them to the text box.
 */
using System;

namespace System.Windows.Ink
{
    public class InkAnalyzer
    {
        public void AddStrokes(StrokeCollection strokes)
        {
        }

        public void Analyze()
        {
            throw new NotSupportedException("Handwriting recognition is not available on this machine.");
        }

        public String GetRecognizedString()
        {
            return String.Empty;
        }
    }
}
