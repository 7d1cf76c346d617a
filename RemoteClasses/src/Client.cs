/*
 * Holds one user's numeric ID, display name and the strokes filed under that user, keyed by each
 * stroke's Id. It derives from MarshalByRefObject, so remote callers reach it by reference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Security;
using System.Security.Permissions;

namespace RemoteClasses
{
    public class Client : MarshalByRefObject
    {
        private Int32 id;
        public Int32 ID { get { return id; } set { id = value; } }

        private String name;
        public String Name { get{ return name; } set{ name = value; } }

        private Dictionary<int, StrokeInfo> strokes;
        public Dictionary<int, StrokeInfo> Strokes { get { return strokes; } }

        public Client(Int32 Id, String myName)
        {
            ID = Id;
            Name = myName;
            strokes = new Dictionary<int, StrokeInfo>();
        }

        public void AddStroke(StrokeInfo si)
        {
            // Dictionary.Add throws if a stroke with the same Id is already stored.
            strokes.Add(si.Id, si);
        }
    }
}
