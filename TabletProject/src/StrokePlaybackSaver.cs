/*
 * Saves and loads stroke-playback data, a map from int keys to maps of int to StrokeInfo, as one
 * BinaryFormatter stream in the file named at construction. Serialize overwrites the file with the
 * held map; Deserialize reads it back through a binder that admits only the map's own types,
 * replaces the held map and logs the stroke count. In both directions a SerializationException is
 * written to the console and rethrown, and the file is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using RemoteClasses;
using System.Diagnostics;


namespace TabletProject
{
    class StrokePlaybackSaver
    {
        private Dictionary<int, Dictionary<int, StrokeInfo>> strokes;
        private string fileName;
        public StrokePlaybackSaver(string fn, Dictionary<int, Dictionary<int, StrokeInfo>> str) 
        {
            strokes = str;
            fileName = fn;
        }

        /// <summary>
        /// Counts StrokeInfo entries across every inner map; a null outer map gives 0.
        /// </summary>
        public int CheckStrAmt()
        {
            int count = 0;
            if (strokes != null)
            {
                foreach (Dictionary<int, StrokeInfo> dict in strokes.Values)
                {
                    foreach (StrokeInfo s in dict.Values)
                    {
                        count++;
                    }
                }
            }
            Debug.WriteLine("There are " + count + " strokes.");
            return count;
        }
        public void Serialize()
        {
            // FileMode.Create truncates an existing file; a failure to open it happens outside the
            // try and propagates without the console message.
            FileStream filestream = new FileStream(fileName, FileMode.Create);
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(filestream, strokes);
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                filestream.Close();
            }
        }

        public Dictionary<int, Dictionary<int, StrokeInfo>> Deserialize()
        {
            Dictionary<int, Dictionary<int, StrokeInfo>> sf;
            FileStream filestream = new FileStream(fileName, FileMode.Open);
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new PlaybackBinder();
                sf = (Dictionary<int, Dictionary<int, StrokeInfo>>)bf.Deserialize(filestream);
                
            }           
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                filestream.Close();
            }
            // Reached only after a successful read, so a failed load leaves the previous map in
            // place.
            strokes = sf;
            CheckStrAmt();
            return sf;
        }

        /// <summary>
        /// Lets the formatter build only the types that Serialize writes.
        /// </summary>
        private class PlaybackBinder : SerializationBinder
        {
            /// <summary>
            /// Besides the two map types, a serialized Dictionary also carries its entries as
            /// KeyValuePair arrays and its comparer, so those runtime types have to be listed as
            /// well.
            /// </summary>
            private static readonly Type[] allowed = {
                typeof(Dictionary<int, Dictionary<int, StrokeInfo>>), typeof(KeyValuePair<int, Dictionary<int, StrokeInfo>>[]),
                typeof(KeyValuePair<int, Dictionary<int, StrokeInfo>>), typeof(Dictionary<int, StrokeInfo>),
                typeof(KeyValuePair<int, StrokeInfo>[]), typeof(KeyValuePair<int, StrokeInfo>),
                typeof(StrokeInfo), EqualityComparer<int>.Default.GetType() };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name that does not resolve gives null, which IndexOf never finds, so it and
                // any unlisted type, including one a StrokeInfo field would need, raise
                // SerializationException.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (Array.IndexOf(allowed, type) < 0)
                    throw new SerializationException("Not a stroke playback type: " + typeName);
                return type;
            }
        }
      }
}
