/*
 * Maps a file name to a SupportedTypes value by its final extension, with ERR for anything
 * unrecognised.
 */
using System;

namespace TabletProject
{
     public static class SupportedTypesExtract
    {
        private static String JPG_EXTENSION = ".jpg";
        private static String STR_EXTENSION = ".str";
        private static String SPF_EXTENSION = ".spf";

         /// <summary>
         /// Matching ignores case, so ".JPG" returns JPG.
         /// </summary>
         public static SupportedTypes getType(String filename)
        {
            String ext = getExtension(filename).ToLowerInvariant();

            if (ext.Equals(JPG_EXTENSION))
                return SupportedTypes.JPG;
            else if (ext.Equals(STR_EXTENSION))
                return SupportedTypes.STR;
            else if (ext.Equals(SPF_EXTENSION))
                return SupportedTypes.SPF;
            else
                return SupportedTypes.ERR; 
        }

        private static String getExtension(String filename)
        {
            // Only the last dot counts, so "a.b.jpg" gives ".jpg", while "dir.v2\file" gives
            // ".v2\file" and maps to ERR; no dot gives an empty string, also ERR.
            int index = filename.LastIndexOf('.');
            if (index < 0)
                return String.Empty;
            return filename.Substring(index);
        }


    }
}
