/*
 * Wraps one ink Stroke together with the Id, owner, time and erase flags that the server assigns.
 * For serialization, GetObjectData saves the stroke as ink-format bytes from a one-stroke
 * StrokeCollection. The protected constructor loads those bytes back and takes the first stroke.
 * Both sides must use the same six keys. Clone builds a new wrapper with a fresh Id around the
 * same Stroke instance.
 */
using System;
using System.Linq;
using System.Windows.Ink;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.IO;

namespace RemoteClasses
{
    [Serializable]
    public class StrokeInfo : ISerializable
    {
        protected StrokeInfo(SerializationInfo info, StreamingContext c)
        {
            byte[] ar = (byte[])info.GetValue("Stroke", typeof(byte[]));                                
            MemoryStream stream = new MemoryStream(ar);            
            StrokeCollection coll = new StrokeCollection(stream);
            // Takes the first stroke, which is the only one GetObjectData writes.
            stroke = coll[0];            
            id = info.GetInt32("ID");
            clientID = info.GetInt32("ClientID");
            time = info.GetDateTime("Time");
            erased = info.GetBoolean("Erased");
            willBeErased = info.GetBoolean("WillBeErased");
        }

        public StrokeInfo(Stroke stroke)
        {
            this.stroke = stroke;
        }

        public StrokeInfo Clone(Int32 id)
        {
            // The Stroke reference is shared, not copied, so changing its points affects both
            // wrappers.
            StrokeInfo newStroke = new StrokeInfo(stroke);
            newStroke.id = id;
            newStroke.clientID = clientID;
            newStroke.time = time;
            newStroke.erased = erased;
            newStroke.willBeErased = willBeErased;
            return newStroke;
        }

        private Stroke stroke;
        public Stroke Stroke { get{ return stroke;}}

        private Int32 id;
        public Int32 Id { get { return id; } set { id = value; } }

        private Int32 clientID;
        public Int32 ClientID { get { return clientID; } set { clientID = value; } }

        private DateTime time;
        public DateTime Time { get { return time; } set { time = value; } }

        private Boolean erased = false;
        public Boolean Erased { get { return erased; } set { erased = value; } }

        private Boolean willBeErased = false;
        public Boolean WillBeErased { get { return willBeErased; } set { willBeErased = value; } }

        /// <summary>
        /// The LinkDemand requires immediate callers to hold the serialization formatter
        /// permission.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            MemoryStream stream = new MemoryStream();            
            StrokeCollection strokeCollection = new StrokeCollection();
            strokeCollection.Add(stroke);
            strokeCollection.Save(stream);
            stream.Flush();
            stream.Close();
            // MemoryStream.ToArray still works after Close, which is why the bytes are read after
            // the stream is closed.
            byte[] strokeBytes = stream.ToArray();

            info.AddValue("Stroke", strokeBytes);            
            info.AddValue("ID", id);
            info.AddValue("ClientID", clientID);
            info.AddValue("Time", time);
            info.AddValue("Erased", erased);
            info.AddValue("WillBeErased", willBeErased);
        }        
    }
}
