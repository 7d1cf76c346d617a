/*
 * Relays five kinds of notification: login, logout, close, stroke added and stroke erased. Each
 * public handler method re-raises its call on a matching event. Every handler first checks its
 * private delegate for null, so a call with no subscribers does nothing, and then invokes the
 * subscribers in order with the arguments it received. The handlers are marked OneWay, so a
 * remoting caller does not wait for them and gets no exception back. Because the class derives
 * from MarshalByRefObject, the instance is reached remotely by reference.
 */
using System;

namespace RemoteClasses
{
    public class Events : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            //Returns null so that the object's lease never expires
            return null;
        }
        
        public delegate void RoutedTextHandler(int id, string name);
        private RoutedTextHandler onRoutedLogin;
        /// <summary>
        /// The custom accessors let one private delegate back both this event and LoginHandler,
        /// which raises it.
        /// </summary>
        public event RoutedTextHandler RoutedLogin
        {
            add { onRoutedLogin += value; }
            remove { onRoutedLogin -= value; }
        }
        [System.Runtime.Remoting.Messaging.OneWay]
        public void LoginHandler(int id, string name)
        {
            if (onRoutedLogin != null)
            {
                onRoutedLogin(id, name);
            }
        }
        
        /// <summary>
        /// Logout reuses RoutedTextHandler, so subscribers get the same id-and-name pair as for
        /// login.
        /// </summary>
        private RoutedTextHandler onRoutedLogout;
        public event RoutedTextHandler RoutedLogout
        {
            add { onRoutedLogout += value; }
            remove { onRoutedLogout -= value; }
        }
        [System.Runtime.Remoting.Messaging.OneWay]
        public void LogoutHandler(int id, string name)
        {
            if (onRoutedLogout != null)
            {
                onRoutedLogout(id, name);
            }
        }

        /// <summary>
        /// Close carries no arguments, so it has its own parameterless delegate.
        /// </summary>
        public delegate void RoutedEventHandler();
        private RoutedEventHandler onRoutedClose;
        public event RoutedEventHandler RoutedClose
        {
            add { onRoutedClose += value; }
            remove { onRoutedClose -= value; }
        }
        [System.Runtime.Remoting.Messaging.OneWay]
        public void CloseHandler()
        {
            if (onRoutedClose != null)
            {
                onRoutedClose();
            }
        }

        public delegate void RoutedDataHandler(StrokeInfo val);
        private RoutedDataHandler onRoutedStroke;
        public event RoutedDataHandler RoutedStrokeAdded
        {
            add { onRoutedStroke += value; }
            remove { onRoutedStroke -= value; }
        }
        [System.Runtime.Remoting.Messaging.OneWay]
        public void StrokeAddedHandler(StrokeInfo val)
        {
            if (onRoutedStroke != null)
            {
                onRoutedStroke(val);
            }
        }

        /// <summary>
        /// The two strokes are passed on unchanged and in the order StrokeErasedHandler received
        /// them.
        /// </summary>
        public delegate void RoutedData2Handler(StrokeInfo val, StrokeInfo val2);
        private RoutedData2Handler onRoutedErase;
        public event RoutedData2Handler RoutedStrokeErased
        {
            add { onRoutedErase += value; }
            remove { onRoutedErase -= value; }
        }
        [System.Runtime.Remoting.Messaging.OneWay]
        public void StrokeErasedHandler(StrokeInfo val, StrokeInfo val2)
        {
            // Subscribers run one after another, and a subscriber that throws stops the ones after
            // it.
            if (onRoutedErase != null)
            {
                onRoutedErase(val, val2);
            }
        }
    }
}
