using System;
using System.Linq;
using System.Windows.Controls;

using System.Windows.Forms;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace TabletProject
{
    /* This class is responsible for opening supported files */
    class LoadFileObject
    {
        //keeps track of whatever the window that is being interacted with;
        Window1 window;

        //wasSPF is whether or not the file is of type spf
        public bool wasSPF;
        StrokePlaybackSaver s;

        public LoadFileObject(InkCanvas i, Window1 window1) {
            wasSPF = false;
            s = null;
            window = window1;
            // The dialog opens from the constructor, so creating this object blocks until the user
            // picks a file or cancels.
            showFileDialog(i);
        }

        private void showFileDialog(InkCanvas i)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Environment.GetEnvironmentVariable("systemdrive");
            // The filter order is only for display. The type comes from SupportedTypesExtract on
            // the file name, so a file chosen under "All files" is still handled by that type.
            openFileDialog.Filter = "jpg files (*.jpg)|*.jpg|stroke files (*.str)|*.str|stroke playback files (*.spf)|*.spf|All files (*.*)|*.*";
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    System.Diagnostics.Debug.WriteLine(openFileDialog.FileName);
                    SupportedTypes type = SupportedTypesExtract.getType(openFileDialog.FileName );
                    // Any failure, such as a bad image or stroke data, is shown to the user.
                    if (SupportedTypes.JPG == type)
                        openImageFromFilename(openFileDialog.FileName ,i);
                    else if (SupportedTypes.STR == type)
                        using (System.IO.Stream stream = openFileDialog.OpenFile())
                            openStrokesFromStream(stream, i);
                    else if (SupportedTypes.SPF == type)
                    {
                        // The playback file is only handed to the saver here; the caller reads it
                        // through getSaver().
                        s = new StrokePlaybackSaver(openFileDialog.FileName, null);
                        wasSPF = true;
                    }
                    else
                        throw new System.IO.IOException("Loading for selected type unsupported");
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error: Could not read file from disk. Original " + 
                        "error: " + e.Message);
                }
            }
        }

        public StrokePlaybackSaver getSaver()
        {
            return s;
        }

        private void openImageFromFilename(String s, InkCanvas i)
        {
            BitmapImage src = new BitmapImage(new Uri(s));
            ImageBrush brush = new ImageBrush(src);

            // Background image style to repeat as tiles of its default size
            brush.TileMode = TileMode.Tile;
            // The absolute viewport in image units makes each tile the image's own size, not
            // stretched to the canvas.
            brush.Viewport = new System.Windows.Rect(0, 0, src.Width, src.Height);
            brush.ViewportUnits = BrushMappingMode.Absolute;
            i.Background = brush;
        }

        private void openStrokesFromStream(System.IO.Stream s, InkCanvas i)
        {
            // The caller's using closes the stream when the loop throws.
            if (null != s)
            {
                StrokeCollection collection = new StrokeCollection(s);
                foreach (Stroke sa in collection)
                {

                    i.Strokes.Add(sa);
                    // Each loaded stroke goes through the same handler as a drawn one, so it gets
                    // the same processing.
                    window.inkCanvas_StrokeCollected(i, new InkCanvasStrokeCollectedEventArgs(sa));
                }
                s.Flush();
                s.Close();
            }
        }

    }
}
