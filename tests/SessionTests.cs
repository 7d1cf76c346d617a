/*
 * Runs a real .NET Remoting round trip against Server inside one test. It opens a TCP channel on
 * port 9997, publishes Server as a singleton and reaches it through a proxy. Server events are
 * routed through an Events object into a local list, and the test checks login ids, duplicate
 * names, event order and handler removal. The channel is unregistered in the finally block, so the
 * port is released even when an assertion fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using RemoteClasses;
using Xunit;

namespace Tests
{
    public class SessionTests
    {
        // Hosts the Server and wires an Events object to it the way Window1's StartServerWork and
        // RegisterRemoteEvents do, then follows a guest's login, logout, login again and the host's close.
        [Fact]
        public void LoginLogoutAndCloseReachTheEventsSubscriber()
        {
            IDictionary props = new Hashtable();
            props["name"] = "Tablet_Server";
            props["priority"] = "100";
            props["port"] = 9997;
            BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
            // The Full filter level lets the server accept delegates passed in through the
            // channel, which the event subscriptions below rely on.
            serverProv.TypeFilterLevel = TypeFilterLevel.Full;
            TcpChannel serverChannel = new TcpChannel(props, null, serverProv);
            ChannelServices.RegisterChannel(serverChannel, false);
            try
            {
                RemotingConfiguration.RegisterWellKnownServiceType(new WellKnownServiceTypeEntry(typeof(Server),
                    "Tablet_Server", WellKnownObjectMode.Singleton));
                Server server = (Server)Activator.GetObject(typeof(Server), "tcp://127.0.0.1:9997/Tablet_Server");

                // The host logs in before any guest, so it takes id 0.
                Assert.Equal(0, server.Login("server"));
                // No lease: the session is never recycled while the host waits for guests.
                Assert.Null(RemotingServices.GetLifetimeService(server));

                List<string> seen = new List<string>();
                Events events = new Events();
                Events.RoutedTextHandler onLogin = (id, name) => seen.Add("login " + id + " " + name);
                Events.RoutedTextHandler onLogout = (id, name) => seen.Add("logout " + id + " " + name);
                Events.RoutedEventHandler onClose = () => seen.Add("close");
                events.RoutedLogin += onLogin;
                events.RoutedLogout += onLogout;
                events.RoutedClose += onClose;
                server.LoginMessage += new Server.TextHandler(events.LoginHandler);
                server.LogoutMessage += new Server.TextHandler(events.LogoutHandler);
                server.CloseMessage += new Server.EventHandler(events.CloseHandler);

                Assert.Equal(1, server.Login("guest"));
                // A name that is already logged in is refused with -1 instead of a new id.
                Assert.Equal(-1, server.Login("guest"));
                Assert.Equal(new[] { "server", "guest" }, server.GetAllClients().Select(c => c.Name).ToArray());
                // Logging out id 1 does not make that id reusable: the next login gets 2.
                server.Logout(1);
                // The name is free again once its user has logged out.
                Assert.Equal(2, server.Login("guest"));
                server.Close();
                Assert.Equal(new[] { "login 1 guest", "logout 1 guest", "login 2 guest", "close" }, seen.ToArray());

                // A fresh delegate removes the earlier subscription because delegate equality
                // compares target and method, so the second Close reaches nobody and the list
                // stays at four entries.
                server.CloseMessage -= new Server.EventHandler(events.CloseHandler);
                server.Close();
                Assert.Equal(4, seen.Count);
            }
            finally
            {
                ChannelServices.UnregisterChannel(serverChannel);
            }
        }
    }
}
