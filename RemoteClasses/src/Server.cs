/*
 * Keeps the shared drawing session. It registers users under unique names, stamps each incoming
 * stroke with a server-wide Id, a time and an owner, and records an erasure as a new stroke entry
 * instead of a deletion. Each state-changing call updates the clients dictionary first and then
 * raises the matching event. Subscribers therefore run inside the call and, for the synchronized
 * methods, while this instance's lock is held. Client IDs and stroke Ids come from two counters
 * that only increase. A logged-out client keeps its entry, so its ID is never handed out again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace RemoteClasses
{
    public class Server : MarshalByRefObject
    {
        /// <summary>
        /// Keyed by client ID; no code here removes an entry, and logout only sets the client's
        /// name to null.
        /// </summary>
        private Dictionary<Int32, Client> clients = new Dictionary<Int32, Client>();        
        private Int32 nextClientID = 0;
        /// <summary>
        /// Shared by AddStroke and EraseStroke, so stroke Ids are unique across all clients. For
        /// example, client 0 adds stroke 0, client 1 adds stroke 1, and erasing stroke 0 then
        /// yields record 2.
        /// </summary>
        private Int32 nextID = 0;
        public Server()
        {
            Debug.WriteLine("Someone called the constructor");
        }
        public override object InitializeLifetimeService()
        {
            //Returns null so that the session's lease never expires
            return null;
        }
        public Boolean Ping()
        {
            return true;
        }

        public delegate void TextHandler(Int32 id, String msg);
        private event TextHandler loginMessage;
        public event TextHandler LoginMessage
        {
            add { loginMessage += value; }
            remove { loginMessage -= value; }
        }

        private event TextHandler logoutMessage;
        public event TextHandler LogoutMessage
        {
            add { logoutMessage += value; }
            remove { logoutMessage -= value; }
        }

        public delegate void EventHandler();
        private event EventHandler closeMessage;
        public event EventHandler CloseMessage
        {
            add { closeMessage += value; }
            remove { closeMessage -= value; }
        }

        public delegate void DataHandler(StrokeInfo val);
        private event DataHandler strokeAddedMessage;
        public event DataHandler StrokeAddedMessage
        {
            add { strokeAddedMessage += value; }
            remove { strokeAddedMessage -= value; }
        }

        public delegate void DataHandler2(StrokeInfo val, StrokeInfo val2);
        private event DataHandler2 strokeErasedMessage;
        public event DataHandler2 StrokeErasedMessage
        {
            add { strokeErasedMessage += value; }
            remove { strokeErasedMessage -= value; }
        }

        /// <summary>
        /// Synchronized locks this instance for the whole call, which keeps the name check, the
        /// counter increment and the insert together.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Int32 Login(String name)
        {
            Debug.WriteLine("Someone trying to log in: " + nextClientID + " " + name);
            foreach (Client c in clients.Values)
            {
                // A name held by any client still in the dictionary makes the login fail with -1.
                // A logged-out client's name is null and no longer blocks that name.
                if (c.Name == name)
                    return -1;
            }
            Client client = new Client(nextClientID++, name);
            clients.Add(client.ID, client);
            
            if (loginMessage != null)
            {
                loginMessage(client.ID, name);
            }
            return client.ID;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Logout(Int32 id)
        {
            Debug.WriteLine("Someone trying to log out: " + id);
            if (logoutMessage != null)
            {
                // Raised before the name is cleared, so subscribers still receive it; an unknown
                // id throws KeyNotFoundException.
                logoutMessage(clients[id].ID, clients[id].Name);
            }
            // The name is free again; the client and its strokes stay for the others
            clients[id].Name = null;
        }

        /// <summary>
        /// Not synchronized; it only raises CloseMessage and changes no state.
        /// </summary>
        public void Close()
        {
            if (closeMessage != null)
            {
                closeMessage();
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public StrokeInfo AddStroke(Int32 id, StrokeInfo strokeData)
        {
            // Overwrites whatever Id, time and owner the caller set, and returns the same object
            // so the caller learns its Id.
            strokeData.Id = nextID++;
            strokeData.Time = DateTime.Now;
            strokeData.ClientID = id;
            clients[id].AddStroke(strokeData);
            if (strokeAddedMessage != null)
            {
                strokeAddedMessage(strokeData);
            }
            return strokeData;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public StrokeInfo EraseStroke(Int32 id, Int32 strokeID)
        {
            // Looks the stroke up only among client id's own strokes, so asking to erase another
            // client's stroke throws KeyNotFoundException.
            StrokeInfo erasedStroke = clients[id].Strokes[strokeID];
            
            // The erase record is a clone under a new Id that shares the original's Stroke and
            // owner, and the original is kept and only flagged. For example, erasing stroke 3 when
            // nextID is 7 adds record 7 with Erased set to true.
            StrokeInfo erasedStrokeData = erasedStroke.Clone(nextID++);
            erasedStrokeData.Time = DateTime.Now;
            erasedStrokeData.Erased = true;
            erasedStroke.WillBeErased = true;
            clients[id].AddStroke(erasedStrokeData);
            if (strokeErasedMessage != null)
            {
                // Subscribers get the original stroke first and the erase record second.
                strokeErasedMessage(erasedStroke, erasedStrokeData);
            }
            return erasedStrokeData;
        }

        public Dictionary<int, StrokeInfo> GetAllStrokes(Int32 id)
        {
            // Returns this client's own dictionary, erase records included; an unknown id throws
            // KeyNotFoundException.
            return clients[id].Strokes;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Client> GetAllClients()
        {
            // The list includes logged-out clients, whose Name is null.
            return clients.Values.ToList();
        }
    }
}
