/*
 *  Used to check if the OS has the required framework installed
 *  for TabletProject.
 */ 

using System;

namespace TabletProject
{
    class Requirements
    {

        /// <summary>
        /// Only checks that the v3.5 framework folder exists under the Windows directory; the
        /// registry is never read.
        /// </summary>
        public static bool Net35Installed
        {
            get
            {
                string windir =
                    Environment.GetEnvironmentVariable("windir");

                // An unset windir gives a relative path starting at "\Microsoft.NET", which will
                // usually not exist, so the result is false.
                string frameworkPath =
                    windir + "\\Microsoft.NET" + "\\Framework\\" + "v3.5";

                return System.IO.Directory.Exists(frameworkPath);
            }
        }

    }
}
