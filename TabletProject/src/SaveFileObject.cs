/*
 * Saves an InkCanvas to a file chosen in a save dialog, picking the format from the chosen file
 * name's extension rather than from the selected filter. A .jpg name renders the canvas to a
 * bitmap and encodes it, and a .str name writes the ink strokes. A .spf name hands the file name
 * and stroke dictionary to StrokePlaybackSaver, which the constructor serializes only after the
 * dialog and stream handling have finished. Errors while writing are shown in a message box
 * instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using RemoteClasses;

namespace TabletProject
{
    class SaveFileObject
    {
        StrokePlaybackSaver s;
        bool isSPF; 

        public SaveFileObject(InkCanvas i, Dictionary<int, Dictionary<int, StrokeInfo>> strokes)
        {
            s = null;
            isSPF = false; 
            showFileDialog(i,strokes);

            // isSPF is set only when the user confirms a .spf name, so a cancelled dialog or any
            // other format leaves s null and skips serialization.
            if (isSPF)
            {
                s.Serialize();
            }
        }


        private void showFileDialog(InkCanvas i,Dictionary<int, Dictionary<int, StrokeInfo>> strokes)
        {
            Stream fs = null;
            System.Windows.Forms.SaveFileDialog svd = new System.Windows.Forms.SaveFileDialog();
            svd.Filter = "jpg files (*.jpg)|*.jpg|stroke files (*.str)|*.str|stroke playback files (*.spf)|*.spf|All files (*.*)|*.*";
            svd.FilterIndex = 1;
            svd.RestoreDirectory = true;
            svd.AddExtension = true; 

            if (svd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    if ((fs = svd.OpenFile()) != null)
                    {
                        // Because the extension decides, picking the jpg filter but typing
                        // "ink.str" saves strokes, and an unknown extension gives ERR and reaches
                        // the throw below.
                        SupportedTypes type = SupportedTypesExtract.getType(svd.FileName);

                        if (SupportedTypes.JPG == type)
                            saveImageToStream(fs, i);
                        else if (SupportedTypes.STR == type)
                            saveStrokesToStream(fs, i);
                        else if (SupportedTypes.SPF == type)
                        {
                            // Nothing is written to fs for this type; the saver receives only the
                            // file name, and fs is closed before Serialize runs.
                            s = new StrokePlaybackSaver(svd.FileName, strokes);
                            isSPF = true; 
                        }
                        else
                            throw new IOException("Saving for selected type unsupported"); 

                        // Skipped when an exception is thrown above; the finally below then
                        // closes the stream.
                        fs.Flush();
                        fs.Close();
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Error: Could not write file to disk. Original error: " + ex.Message);
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }

            }
        }


        private void saveStrokesToStream(Stream s, InkCanvas i)
        {
            i.Strokes.Save(s, true);
        }


        private void saveImageToStream(Stream s, InkCanvas i)
        {

            // Pixel size is the canvas's laid-out size truncated, so 640.7 by 480.2 gives a 640 by
            // 480 image.
            RenderTargetBitmap tb = new RenderTargetBitmap((int)i.ActualWidth, (int)i.ActualHeight, 0, 0, PixelFormats.Pbgra32);
            tb.Render(i);

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = 100;
            encoder.Frames.Add(BitmapFrame.Create(tb));
            encoder.Save(s);
        }


    }
}
