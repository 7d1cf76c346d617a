/*
 * Runs a shared ink drawing window: strokes drawn on the InkCanvas go through .NET Remoting to a
 * Server singleton, which the instance that starts a session hosts on TCP port 9997, and strokes
 * that other clients add or erase come back through an Events object and are posted onto the UI
 * dispatcher. The strokes dictionary, keyed by client ID and then by stroke Id, mirrors what the
 * canvas shows. BackgroundWorker threads, remoting callbacks and UI handlers all reach it, so each
 * access takes its lock. Login has to finish before RegisterRemoteEvents and GetAllDataFromServer
 * run, and a two-second ping follows. Loading a playback file logs out, swaps in the saved strokes
 * and replays them in time order with a timer and a slider.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Ink;
using RemoteClasses;
using System.Linq;
using System.IO;
using System.Windows.Threading;


namespace TabletProject
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window {
        /// <summary>
        /// Signatures handed to Dispatcher.BeginInvoke so that remoting callbacks with one or two
        /// arguments run on the UI thread.
        /// </summary>
        private delegate void VoidDelegate(Object arg);
        private delegate void VoidDelegate2(Object arg, Object arg2);
        
        /// <summary>
        /// Keyed by stroke Id alone. StrokePlayback fills it, and both the slider and the playback
        /// timer read from it.
        /// </summary>
        private Dictionary<Int32, StrokeInfo> singleStrokes; // snaps strokes into one dictionary for playback
        /// <summary>
        /// Set by StartPlaybackStrokes and cleared when the slider moves. The playback timer
        /// disables itself on the first tick that finds it false.
        /// </summary>
        private bool playingBack = false;
        /// <summary>
        /// Highest stroke Id the playback timer has already handled. It is reset to -1, so the
        /// first tick starts at Id 0.
        /// </summary>
        private Int32 lastStrokePlayed = 0;
        private TimeSpan playbackTime;
        /// <summary>
        /// Time of the stroke with Id 0. Every stroke's replay moment is measured from it.
        /// </summary>
        private DateTime firstPlayback;
        /// <summary>
        /// Playback clock in milliseconds, advanced by 100 on each 100 ms timer tick.
        /// </summary>
        private float timeElapsed = 0;

        /// <summary>
        /// Created at most once, by StartServerWork. The null check keeps a second start from
        /// registering port 9997 again.
        /// </summary>
        private TcpChannel serverChannel = null;
        /// <summary>
        /// Created at most once, by LoginWork. Later login attempts reuse it.
        /// </summary>
        private TcpChannel clientChannel = null;
        /// <summary>
        /// True only on the hosting instance. Closing the window or starting playback then also
        /// calls server.Close.
        /// </summary>
        private Boolean isServer = false;
        /// <summary>
        /// Client ID that server.Login assigns. A value of -1 means the name was rejected.
        /// </summary>
        private Int32 ID;
        private Boolean connected = false;
        /// <summary>
        /// Gates sending strokes, erasing on the server, and the ping timer. CloseHandler clears
        /// it.
        /// </summary>
        private Boolean loggedIn = false;
        private String serverIP;
        private String username;
        /// <summary>
        /// First host address, set in Window_Loaded. It is sent as the login name when the username
        /// box is empty.
        /// </summary>
        private String myIP;
        /// <summary>
        /// Remoting proxy for the session's Server. The login paths assign it.
        /// </summary>
        private Server server;
        /// <summary>
        /// Bridge object: the server raises its events on it, and it re-raises them as the Routed*
        /// events handled here.
        /// </summary>
        private Events events;

        /// <summary>
        /// Pen diameter, applied to both height and width of the default drawing attributes.
        /// </summary>
        private Int32 myInkRad = 5;

        /// <summary>
        /// When true, the sidebar stays out and ignores mouse enter and leave.
        /// </summary>
        private Boolean sidebarLocked = false;

        // Right click
        private ContextCircle contextCircle;

        /// <summary>
        /// Last stroke placed on the canvas for a remote client. inkCanvas_StrokeCollected compares
        /// against it so that stroke is not sent to the server again.
        /// </summary>
        private System.Windows.Ink.Stroke strokeAdding = null;
        /// <summary>
        /// Last stroke sent for erasure. Further StrokeErasing events for a matching stroke are
        /// ignored.
        /// </summary>
        private System.Windows.Ink.Stroke strokeErasing = null;

        /// <summary>
        /// Client ID to (stroke Id to StrokeInfo). A client's key must exist before any of its
        /// strokes is indexed, which LoginHandler, GetAllDataFromServer and StartServerWork ensure.
        /// </summary>
        private Dictionary<Int32, Dictionary<Int32, StrokeInfo>> strokes;

        public Window1() {
            if (!Requirements.Net35Installed) {
                MessageBox.Show(".Net version 3.5 must be installed for this program to run properly\n");
            }

            InitializeComponent();

            TextBoxSessionAddress.Text = "127.0.0.1";

            strokes = new Dictionary<Int32, Dictionary<Int32, StrokeInfo>>();

            GridConnectToSession.Visibility = Visibility.Collapsed;
            GridStartSession.Visibility = Visibility.Collapsed;

            // One full turn and a quarter turn in radians, passed to ContextCircle.
            Double angleLength = System.Math.PI * 2;
            Double angleAddition = System.Math.PI / 2;

            // The circle is parented to GridApp, while ShowContextCircle positions it from
            // coordinates on inkCanvas.
            contextCircle = new ContextCircle(this, GridConnection, angleLength, angleAddition);

            GridApp.Children.Add(contextCircle);
            contextCircle.Visibility = Visibility.Collapsed;

            GridConnection.MouseMove += new MouseEventHandler(GridConnection_MouseMove);
            
            contextCircle.Closed += new ContextCircle.ContextCircleClosedHandler(contextCircle_Closed);

            ButtonStartNewSession.Click += new RoutedEventHandler(ButtonStartNewSession_Click);
            ButtonConnectToSession.Click += new RoutedEventHandler(ButtonConnectToSession_Click);

            SetInkColor(Colors.Red);
            SetInkRad(myInkRad);

            // IsChecked is a nullable bool, so it is cast. The starting mode follows the gesture
            // toggle, as ButtonGesture_Click and ButtonEraser_Click do later.
            inkCanvas.EditingMode = (Boolean)(ButtonGesture.IsChecked) ?
                InkCanvasEditingMode.InkAndGesture : InkCanvasEditingMode.Ink;
            inkCanvas.Gesture += new InkCanvasGestureEventHandler(GestureHandler);
            // Recognition is limited to these twenty gestures. The UpDown, DownUp, LeftRight and
            // RightLeft cases in GestureHandler are not among them.
            inkCanvas.SetEnabledGestures(new ApplicationGesture[] {
              ApplicationGesture.Circle,
              ApplicationGesture.Square,
              ApplicationGesture.Star,
              ApplicationGesture.Triangle,
              ApplicationGesture.Down,
              ApplicationGesture.Up,
              ApplicationGesture.Left,
              ApplicationGesture.Right,
              ApplicationGesture.LeftDown,
              ApplicationGesture.RightUp,
              ApplicationGesture.DownLeft,
              ApplicationGesture.UpRight,
              ApplicationGesture.LeftUp,
              ApplicationGesture.RightDown,
              ApplicationGesture.UpLeft,
              ApplicationGesture.DownRight,
              ApplicationGesture.UpRightLong,
              ApplicationGesture.UpLeftLong,
              ApplicationGesture.DownLeftLong,
              ApplicationGesture.DownRightLong
            });
        }

        /// <summary>
        /// A right-button press opens the context circle at the cursor. Marking the event handled
        /// keeps the canvas from starting ink. Any other press hides the circle.
        /// </summary>
        private void inkCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            if (e.RightButton == MouseButtonState.Pressed) {
                e.Handled = true;
                ShowContextCircle();
            }

            else
                contextCircle.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Treats the first stylus button being down as a right click, using the same circle logic
        /// as the mouse handler.
        /// </summary>
        private void inkCanvas_PreviewStylusDown(object sender, StylusDownEventArgs e) {
            if (e.StylusDevice.StylusButtons[0].StylusButtonState == StylusButtonState.Down) {
                Debug.WriteLine("Right");

                e.Handled = true;
                ShowContextCircle();
            }

            else
                contextCircle.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Height and width both get the same value. The size panel and context circle are updated
        /// too, so their previews match the pen.
        /// </summary>
        public void SetInkRad(Int32 i) {
            myInkRad = i;
            this.inkCanvas.DefaultDrawingAttributes.Height = myInkRad;
            this.inkCanvas.DefaultDrawingAttributes.Width = myInkRad;
            this.panelSize.SetPenSize(i);
            this.contextCircle.SetPenSize(i);
        }

        /// <summary>
        /// The brightness panel has to be re-initialised after its base colour changes, and
        /// InvalidateVisual forces it to redraw.
        /// </summary>
        public void ChangeBrightness(Color c ){
            this.panelBrightness.setColor(c);
            this.panelBrightness.Initialize();
            this.panelBrightness.InvalidateVisual();
        }

        public PanelBrightness getPb(){
            return panelBrightness;
        }
        /// <summary>
        /// Sets the pen colour and pushes it to the size panel and context circle so their previews
        /// use it.
        /// </summary>
        public void SetInkColor(Color c) {
            this.inkCanvas.DefaultDrawingAttributes.Color = c;
            this.panelSize.setColor(c);
            this.contextCircle.SetColor(c);
        }

        private void GridConnection_MouseMove(object sender, MouseEventArgs e) {
        }

        private void inkCanvas_GotMouseCapture(object sender, MouseEventArgs e) {
        }
        
        private void ButtonConnectToSession_Click(object sender, RoutedEventArgs e) {

            contextCircle.Visibility = Visibility.Collapsed;
            
        }

        private void ButtonStartNewSession_Click(object sender, RoutedEventArgs e) {

            contextCircle.Visibility = Visibility.Collapsed;
            
        }

        private void contextCircle_Closed(ContextCircle sender) {
            contextCircle.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Centres the circle on the cursor through its margin. Example: canvas 800 wide, circle
        /// 200 wide, mouse X 300 gives Left 200 and Right 800 − 400 = 400, a 200-wide slot centred
        /// on 300. Near an edge a margin goes negative.
        /// </summary>
        private void ShowContextCircle() {
            contextCircle.Visibility = Visibility.Visible;

            Point mousePosition = Mouse.GetPosition(inkCanvas);

            Thickness m = new Thickness();
            m.Right = inkCanvas.ActualWidth - (mousePosition.X + contextCircle.Width / 2);
            m.Left = mousePosition.X - contextCircle.Width / 2;
            m.Bottom = inkCanvas.ActualHeight - (mousePosition.Y + contextCircle.Height / 2);
            m.Top = mousePosition.Y - contextCircle.Height / 2;

            contextCircle.Margin = m;
        }

        /// <summary>
        /// The button is disabled until FinishLogin re-enables it, so only one login runs at a
        /// time. The text box values are read here, on the UI thread, because the worker must not
        /// touch controls.
        /// </summary>
        private void ButtonConnectSession_Click(object sender, RoutedEventArgs e) {
            this.Cursor = Cursors.Wait;

            ButtonConnectSession.IsEnabled = false;

            // Try to connect to a server
            serverIP = TextBoxSessionAddress.Text;
            username = TextBoxUsername.Text;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(LoginWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FinishLogin);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. A single client channel is used, with port 0 so the system
        /// picks a free port on which the server's callbacks arrive. After that come the proxy, the
        /// Events service and Login.
        /// </summary>
        private void LoginWork(object sender, DoWorkEventArgs e) {
            try {
                if (clientChannel == null) {
                    BinaryClientFormatterSinkProvider clientProv = new BinaryClientFormatterSinkProvider();
                    BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
                    // The callbacks carry only ids, names and StrokeInfo, which Low admits
                    serverProv.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                    IDictionary props = new Hashtable();
                    props["port"] = 0;

                    clientChannel = new TcpChannel(props, clientProv, serverProv);
                    ChannelServices.RegisterChannel(clientChannel, false);

                }

                if (!connected) {
                    // URL is the typed address, the fixed port 9997 and the object name that
                    // StartServerWork registers. GetObject only builds a proxy, so the first
                    // network contact is the Login call.
                    server = (Server)Activator.GetObject(typeof(Server), "tcp://" + serverIP + ":9997/Tablet_Server");
                    connected = true;
                }

                RemotingConfiguration.RegisterWellKnownServiceType(typeof(Events), "Events", WellKnownObjectMode.Singleton);

                if (server == null) {
                    connected = false;
                }

                else {
                    connected = true;

                    // An empty username logs in under this machine's IP address instead.
                    if (username == "") {
                        ID = server.Login(myIP);
                    }

                    else {
                        ID = server.Login(username);
                    }

                    // A rejected name returns with loggedIn still false, so FinishLogin skips the
                    // session setup.
                    if (ID == -1) {
                        MessageBox.Show("The username already exists. Please try again.");
                        return;
                    }

                    loggedIn = true;
                }
            }

            catch (Exception exc) {
                // Any failure, including an unreachable host at Login, lands here and leaves
                // loggedIn false.
                MessageBox.Show("Could not connect to server: " + serverIP + "\n" + exc);
            }
        }

        /// <summary>
        /// Runs on the UI thread after LoginWork. Only a successful login subscribes to events,
        /// plays the connect animation, loads existing strokes and starts pinging.
        /// </summary>
        private void FinishLogin(object sender, RunWorkerCompletedEventArgs e) {
            this.Cursor = Cursors.Arrow;

            ButtonConnectSession.IsEnabled = true;

            if (connected && loggedIn) {
                RegisterRemoteEvents();

                Storyboard storyboard = (Storyboard)this.FindResource("SuccessfullConnect");
                storyboard.Begin(this);

                GetAllDataFromServer();

                // Pings every two seconds. A new timer is made on each successful login.
                DispatcherTimer timerRefresh = new DispatcherTimer();
                timerRefresh.Interval = new TimeSpan(0, 0, 2);
                timerRefresh.Tick += new EventHandler(timerRefresh_Tick);
                timerRefresh.IsEnabled = true;
                timerRefresh.Start();
            }
        }

        /// <summary>
        /// A failed Ping is taken as the server being gone. CloseHandler then clears loggedIn, so
        /// later ticks do nothing.
        /// </summary>
        private void timerRefresh_Tick(object sender, EventArgs e) {

            if (loggedIn) {
                try {
                    server.Ping();
                }

                catch (Exception exc) {
                    Debug.WriteLine(exc);
                    CloseHandler();
                }
            }
        }


        /// <summary>
        /// Replaces the canvas and the strokes dictionary with the server's snapshot. Strokes
        /// flagged WillBeErased or Erased are skipped. Each stroke is indexed by its own ClientID,
        /// so that ID must be one added in this loop; otherwise the exception ends in the catch.
        /// </summary>
        private void GetAllDataFromServer() {
            try {
                inkCanvas.Strokes.Clear();
                lock (strokes) {
                    foreach (Dictionary<Int32, StrokeInfo> cS in strokes.Values) {
                        cS.Clear();
                    }
                    strokes.Clear();

                    // The remote call is made while the lock is held, so other threads wait on
                    // strokes until it returns.
                    List<Client> cList = server.GetAllClients();
                    foreach (Client c in cList) {
                        strokes.Add(c.ID, new Dictionary<Int32, StrokeInfo>());
                        Dictionary<Int32, StrokeInfo> sList = c.Strokes;
                        foreach (StrokeInfo s in sList.Values) {
                            if (!s.WillBeErased && !s.Erased) {
                                inkCanvas.Strokes.Add(s.Stroke);
                                strokes[s.ClientID].Add(s.Id, s);
                            }
                        }
                    }
                }
                
            }

            catch (Exception exc) {
                System.Diagnostics.Debug.WriteLine("Error getting data from server: \n" + exc);
            }
        }



        /// <summary>
        /// The typed address is stored, but StartServerWork always connects to itself over
        /// loopback.
        /// </summary>
        private void ButtonStartSession_Click(object sender, RoutedEventArgs e) {
            serverIP = TextBoxSessionAddress.Text;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(StartServerWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FinishStartServer);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Worker thread. It hosts the Server singleton on port 9997 the first time, then connects
        /// to it like any client and logs in under the name "server".
        /// </summary>
        private void StartServerWork(object sender, DoWorkEventArgs e) {
            
            Int32 hostPort = 9997;

            if (serverChannel == null) {


                IDictionary props = new Hashtable();
                props["name"] = "Tablet_Server";
                props["priority"] = "100";
                props["port"] = hostPort;

                BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
                // The host formatter uses Full, while the client formatter in LoginWork uses Low.
                serverProv.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

                serverChannel = new TcpChannel(props, null, serverProv);
                ChannelServices.RegisterChannel(serverChannel, false);

                WellKnownServiceTypeEntry entry = new WellKnownServiceTypeEntry(typeof(Server),
                    "Tablet_Server", WellKnownObjectMode.Singleton);
                RemotingConfiguration.RegisterWellKnownServiceType(entry);
            }

            server = (Server)Activator.GetObject(typeof(Server),
             "tcp://127.0.0.1:" + hostPort + "/Tablet_Server");

            // The host gets an ID like any client and an empty stroke slot, so its own strokes can
            // be indexed.
            ID = server.Login("server");
            Debug.WriteLine("Connected to self");
            lock (strokes) {
                if (!strokes.ContainsKey(ID)) {
                    strokes.Add(ID, new Dictionary<Int32, StrokeInfo>());
                }
            }

            connected = true;


            // -1 leaves loggedIn and isServer false, and FinishStartServer then stops early.
            if (ID == -1) {
                MessageBox.Show("The username already exists. Please try again.");
            }

            else {
                loggedIn = true;
                isServer = true;
            }



        }

        /// <summary>
        /// Exceptions thrown in StartServerWork, such as a failed channel registration, arrive
        /// through e.Error. Unlike FinishLogin, this path neither loads existing strokes nor starts
        /// the ping timer.
        /// </summary>
        private void FinishStartServer(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show("Could not start the session:\n" + e.Error);
                return;
            }

            if (ID == -1)
                return;

            Storyboard storyboard = (Storyboard)this.FindResource("SuccessfullConnect");
            storyboard.Begin(this);

            RegisterRemoteEvents();
        }

        /// <summary>
        /// Two links: the server's events go to handlers on the Events object, and its Routed*
        /// events go to this window's handlers. Returns false if any subscription throws.
        /// </summary>
        private Boolean RegisterRemoteEvents() {
            try {
                events = new Events();

                events.RoutedLogin += new Events.RoutedTextHandler(LoginHandler);
                events.RoutedLogout += new Events.RoutedTextHandler(LogoutHandler);
                events.RoutedClose += new Events.RoutedEventHandler(CloseHandler);
                events.RoutedStrokeAdded += new Events.RoutedDataHandler(StrokeAddedHandler);
                events.RoutedStrokeErased += new Events.RoutedData2Handler(StrokeErasedHandler);

                server.LoginMessage += new Server.TextHandler(events.LoginHandler);
                server.LogoutMessage += new Server.TextHandler(events.LogoutHandler);
                server.CloseMessage += new Server.EventHandler(events.CloseHandler);
                server.StrokeAddedMessage += new Server.DataHandler(events.StrokeAddedHandler);
                server.StrokeErasedMessage += new Server.DataHandler2(events.StrokeErasedHandler);
            }

            catch (Exception exc) {
                System.Diagnostics.Debug.WriteLine(exc);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removing a new delegate instance works because delegate removal matches on target and
        /// method. If events was never set, the exception is caught and false is returned.
        /// </summary>
        private Boolean UnregisterRemoteEvents() {
            try {
                events.RoutedLogin -= new Events.RoutedTextHandler(LoginHandler);
                events.RoutedLogout -= new Events.RoutedTextHandler(LogoutHandler);
                events.RoutedClose -= new Events.RoutedEventHandler(CloseHandler);
                events.RoutedStrokeAdded -= new Events.RoutedDataHandler(StrokeAddedHandler);
                events.RoutedStrokeErased -= new Events.RoutedData2Handler(StrokeErasedHandler);

                server.LoginMessage -= new Server.TextHandler(events.LoginHandler);
                server.LogoutMessage -= new Server.TextHandler(events.LogoutHandler);
                server.CloseMessage -= new Server.EventHandler(events.CloseHandler);
                server.StrokeAddedMessage -= new Server.DataHandler(events.StrokeAddedHandler);
                server.StrokeErasedMessage -= new Server.DataHandler2(events.StrokeErasedHandler);
            }

            catch (Exception exc) {
                System.Diagnostics.Debug.WriteLine(exc);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Runs on a remoting thread. Strokes from this client are skipped because AddStroke has
        /// already recorded them. Others are posted to the UI thread.
        /// </summary>
        private void StrokeAddedHandler(StrokeInfo val) {
            if (val.ClientID == ID)     // strokes are already added
                return;

            inkCanvas.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new VoidDelegate(StrokeAdded),
                val);
        }

        /// <summary>
        /// The worker only passes the argument through, so StrokeAddedFinish runs on the UI thread
        /// that started it.
        /// </summary>
        private void StrokeAdded(Object arg) // this gets called when a client adds a stroke
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(StrokeAddedWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StrokeAddedFinish);
            worker.RunWorkerAsync(arg);
        }

        private void StrokeAddedWork(object sender, DoWorkEventArgs e) {
            StrokeInfo val = (StrokeInfo)e.Argument;
            e.Result = val;
        }

        /// <summary>
        /// Adds the stroke only if its Id is new for that client, so repeated notifications do not
        /// draw it twice. The client's key must already exist in strokes.
        /// </summary>
        private void StrokeAddedFinish(object sender, RunWorkerCompletedEventArgs e) {
            StrokeInfo val = (StrokeInfo)e.Result;

            lock (strokes) {
                if (!strokes[val.ClientID].ContainsKey(val.Id)) {   // File load first strokes into strokes and onto inkCanvas, then onto server
                                                                    // When it's done into server, it will send a new stroke added event

                    strokeAdding = val.Stroke;

                    lock (inkCanvas.Strokes) {
                        inkCanvas.Strokes.Add(strokeAdding);
                    }

                    strokes[val.ClientID].Add(val.Id, val); // so when the strokeAdded index comes back from the server,
                } // it can ignore it
            }


        }

        /// <summary>
        /// Posts both StrokeInfo values from the remoting thread to the UI dispatcher.
        /// </summary>
        private void StrokeErasedHandler(StrokeInfo val, StrokeInfo val2) {
            inkCanvas.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new VoidDelegate2(StrokeErased),
                val,
                val2);
        }

        /// <summary>
        /// The second argument is recorded if its Id is new, and the first is marked WillBeErased.
        /// The worker then looks up the stored Stroke, and StrokeErasedFinish removes it from the
        /// canvas.
        /// </summary>
        private void StrokeErased(Object arg, Object arg2) { // this gets called when a client erases a stroke

            StrokeInfo val2 = (StrokeInfo)arg2;

            lock (strokes) {
                if (!strokes[val2.ClientID].ContainsKey(val2.Id)) {
                    strokes[val2.ClientID].Add(val2.Id, val2);
                }
            }

            StrokeInfo val = (StrokeInfo)arg;
            val.WillBeErased = true;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(StrokeErasedWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StrokeErasedFinish);
            worker.RunWorkerAsync(arg2);
        }

        /// <summary>
        /// Reads the Stroke kept under the erased stroke's client and Id. It runs under the lock
        /// because other threads add to these dictionaries.
        /// </summary>
        private void StrokeErasedWork(object sender, DoWorkEventArgs e) {

            StrokeInfo sval = (StrokeInfo)e.Argument;

            lock (strokes) {
                e.Result = strokes[sval.ClientID][sval.Id].Stroke;
            }

        }

        /// <summary>
        /// Removes the first canvas stroke whose points match. The break is needed because changing
        /// the collection during foreach would throw on the next step.
        /// </summary>
        private void StrokeErasedFinish(object sender, RunWorkerCompletedEventArgs e) {
            lock (inkCanvas.Strokes) {
                foreach (Stroke s in inkCanvas.Strokes) {
                    if (CompareStrokes(s, (Stroke)e.Result)) {
                        inkCanvas.Strokes.Remove(s);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called by the server's close event and by a failed ping. Clearing both flags keeps later
        /// drawing local and stops the pings.
        /// </summary>
        private void CloseHandler() // this gets called if the server quits
        {
            connected = false;
            loggedIn = false;

            MessageBox.Show("Server has closed the connection.", "Server closed",
                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);

        }

        private void LogoutHandler(Int32 id, String name) // this gets called when someone logs out
        {
            Debug.WriteLine("Logout: " + id + ": " + name);
        }

        /// <summary>
        /// Gives the new client an empty stroke slot so its strokes can be indexed. Dictionary.Add
        /// throws if that ID already has one.
        /// </summary>
        private void LoginHandler(Int32 id, String name) // this gets called when someone logs in
        {
            Debug.WriteLine("Login " + name + ".");

            lock (strokes) {
                strokes.Add(id, new Dictionary<Int32, StrokeInfo>());
            }
        }

        /// <summary>
        /// Wires the colour and size panels to this window. The host's first address becomes myIP,
        /// the fallback login name, and is shown in the title and label.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            panelHueSaturation.Initialize();
            panelHueSaturation.SetWindow(this);
            panelBrightness.Initialize();
            panelBrightness.setWindow(this);

            panelSize.SetWindow(this);


            IPHostEntry host = Dns.GetHostByName(Dns.GetHostName());
            this.myIP = host.AddressList[0].ToString();
            this.Title = "Networked Drawing - " + myIP;

            LabelIPAddress.Content = host.AddressList[0].ToString();
        }

        private void button_Click(object sender, RoutedEventArgs e) {
            
        }

        /// <summary>
        /// The SaveFileObject is built while the lock is held, so the dictionary cannot change
        /// during construction.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e) {
            lock (strokes) {
                SaveFileObject s = new SaveFileObject(inkCanvas, strokes);
            }
        }

        /// <summary>
        /// A file marked wasSPF switches the window into playback. Errors from starting playback
        /// are shown in a message box.
        /// </summary>
        private void ButtonLoad_Click(object sender, RoutedEventArgs e) {
            LoadFileObject load = null;
            lock (strokes) {
                load = new LoadFileObject(inkCanvas, this);
            }
            if (load != null) {
                if (load.wasSPF) {
                    try {
                        StrokePlayback(load.getSaver());
                    }

                    catch (Exception exc) {
                        MessageBox.Show("Could not play back the file:\n" + exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Entry point both for hand-drawn ink and for shapes from GestureHandler. When logged in,
        /// the stroke is wrapped and sent to the server on a worker thread.
        /// </summary>
        public void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e) {

            if (e.Stroke == strokeAdding)       // so strokes added in file Load are not reput to the server
                return;

            if (loggedIn) {
                StrokeInfo val = new StrokeInfo(e.Stroke);

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(AddStroke);
                worker.RunWorkerAsync(val);
            }
        }

        /// <summary>
        /// The server returns the StrokeInfo with its ClientID and Id assigned, and it is indexed
        /// under those. StrokeAddedHandler then skips the echo by its ClientID.
        /// </summary>
        private void AddStroke(object sender, DoWorkEventArgs e) {
            StrokeInfo si = (StrokeInfo)e.Argument;
            si = server.AddStroke(ID, si);

            lock (strokes) {
                strokes[si.ClientID].Add(si.Id, si);
            }
        }

        /// <summary>
        /// Searches all clients' strokes that are not erased for one with matching points. The
        /// first match is erased on the server by a worker, and the return leaves both loops and
        /// the lock.
        /// </summary>
        private void inkCanvas_StrokeErasing(object sender, InkCanvasStrokeErasingEventArgs e) // called when a stroke is being erased
        {

            if (!loggedIn || CompareStrokes(e.Stroke, strokeErasing))
                return;

            strokeErasing = e.Stroke;

            lock (strokes) {
                foreach (Dictionary<Int32, StrokeInfo> strokeList in strokes.Values) {
                    foreach (StrokeInfo stroke in strokeList.Values) {
                        if (!stroke.Erased) {
                            if (CompareStrokes(stroke.Stroke, e.Stroke)) {

                                BackgroundWorker worker = new BackgroundWorker();
                                worker.DoWork += new DoWorkEventHandler(EraseStroke);
                                worker.RunWorkerAsync(stroke);
                                return;
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Strokes count as equal when they have the same number of points and each X and Y differs
        /// by at most 1. Example: (10,10),(20,20) matches (10.5,9.2),(20.9,20), but (10,10) does
        /// not match (11.5,10). Null on either side gives false.
        /// </summary>
        private Boolean CompareStrokes(System.Windows.Ink.Stroke s1, System.Windows.Ink.Stroke s2) {

            if (s1 == null || s2 == null)
                return false;

            if (s1.StylusPoints.Count != s2.StylusPoints.Count)
                return false;

            for (int i = 0; i < s1.StylusPoints.Count; ++i) {
                if (Math.Abs(s1.StylusPoints[i].X - s2.StylusPoints[i].X) > 1)
                    return false;

                if (Math.Abs(s1.StylusPoints[i].Y - s2.StylusPoints[i].Y) > 1)
                    return false;
            }

            return true;

        }

        /// <summary>
        /// The server returns the erased stroke's record, which is indexed only if its Id is not
        /// already present.
        /// </summary>
        private void EraseStroke(object sender, DoWorkEventArgs e) {
            StrokeInfo tempVal = (StrokeInfo)e.Argument;
            StrokeInfo val = server.EraseStroke(tempVal.ClientID, tempVal.Id);

            lock (strokes) {
                if (!strokes[val.ClientID].ContainsKey(val.Id)) {
                    strokes[val.ClientID].Add(val.Id, val);
                }
            }
        }

        /// <summary>
        /// Each click toggles the lock. Locking slides the sidebar out, unlocking slides it in, and
        /// the arrow shows the next action.
        /// </summary>
        private void ButtonSidebar_Click(object sender, RoutedEventArgs e) {
            sidebarLocked = !sidebarLocked;

            if (sidebarLocked) {
                Storyboard storyboard = (Storyboard)this.FindResource("SidebarOut");
                storyboard.Begin(this);
                ButtonSidebar.Content = "►";
            }

            else {
                Storyboard storyboard = (Storyboard)this.FindResource("SidebarIn");
                storyboard.Begin(this);
                ButtonSidebar.Content = "◄";
            }


        }

        /// <summary>
        /// When unlocked, hovering shows the sidebar and leaving hides it.
        /// </summary>
        private void DockPanelSidebar_MouseEnter(object sender, MouseEventArgs e) {
            if (!sidebarLocked) {
                Storyboard storyboard = (Storyboard)this.FindResource("SidebarOut");
                storyboard.Begin(this);
            }
        }

        private void DockPanelSidebar_MouseLeave(object sender, MouseEventArgs e) {
            if (!sidebarLocked) {
                Storyboard storyboard = (Storyboard)this.FindResource("SidebarIn");
                storyboard.Begin(this);
            }
        }

        /// <summary>
        /// While the eraser is checked, the mode is left alone. ButtonEraser_Click reads the
        /// gesture toggle when the eraser is switched off.
        /// </summary>
        private void ButtonGesture_Click(object sender, RoutedEventArgs e) {

            // Turning off the eraser
            if (ButtonEraser.IsChecked == true)
                return;

            if (ButtonGesture.IsChecked == true)
                inkCanvas.EditingMode = InkCanvasEditingMode.InkAndGesture;

            else
                inkCanvas.EditingMode = InkCanvasEditingMode.Ink;

        }

        /// <summary>
        /// Uses the top recognition result and the first stroke. A confident match becomes a shape
        /// that is drawn and then sent through inkCanvas_StrokeCollected like hand-drawn ink. Poor
        /// confidence produces no shape.
        /// </summary>
        private void GestureHandler(object sender, InkCanvasGestureEventArgs e)
        {
            System.Windows.Ink.GestureRecognitionResult result = e.GetGestureRecognitionResults()[0];
            System.Windows.Ink.Stroke stroke = e.Strokes[0];
            System.Windows.Ink.Stroke shape = null;

            if (result.RecognitionConfidence != RecognitionConfidence.Poor) {

                // Opposite directions of a line map to the same shape, so Up and Down both give a
                // vertical line.
                switch (result.ApplicationGesture) {
                    case ApplicationGesture.Square:
                    shape = StrokeShapes.Rectangle(stroke, inkCanvas);
                        break;

                    case ApplicationGesture.Circle:
                    shape = StrokeShapes.Circle(stroke, inkCanvas);
                        break;

                    case ApplicationGesture.Star:
                    shape = StrokeShapes.Star(stroke, inkCanvas);
                        break;

                    case ApplicationGesture.Triangle:
                    shape = StrokeShapes.Triangle(stroke, inkCanvas);
                        break;


                    case ApplicationGesture.Up:
                    case ApplicationGesture.Down:
                    shape = StrokeShapes.Vertical(stroke, inkCanvas);
                        break;

                    case ApplicationGesture.Left:
                    case ApplicationGesture.Right:
                    shape = StrokeShapes.Horizontal(stroke, inkCanvas);
                        break;

                    // These six directions share one diagonal, and the next group shares the
                    // other.
                    case ApplicationGesture.LeftDown:
                    case ApplicationGesture.RightUp:
                    case ApplicationGesture.DownLeft:
                    case ApplicationGesture.DownLeftLong:
                    case ApplicationGesture.UpRightLong:
                    case ApplicationGesture.UpRight:
                    shape = StrokeShapes.DiagonalForward(stroke, inkCanvas);

                        break;

                    case ApplicationGesture.LeftUp:
                    case ApplicationGesture.RightDown:
                    case ApplicationGesture.DownRight:
                    case ApplicationGesture.DownRightLong:
                    case ApplicationGesture.UpLeftLong:
                    case ApplicationGesture.UpLeft:
                    shape = StrokeShapes.DiagonalBackward(stroke, inkCanvas);
                        break;

                    // These produce no shape, so nothing is added.
                    case ApplicationGesture.UpDown:
                    case ApplicationGesture.DownUp:
                    case ApplicationGesture.LeftRight:
                    case ApplicationGesture.RightLeft:
                        break;
                }
            }

            if (shape != null) {
                this.inkCanvas.Strokes.Add(shape);
                this.inkCanvas_StrokeCollected(this.inkCanvas, new InkCanvasStrokeCollectedEventArgs(shape));
            }
        }

        /// <summary>
        /// Checking the eraser switches to whole-stroke erasing. Unchecking restores gesture or
        /// plain ink mode according to the gesture toggle.
        /// </summary>
        private void ButtonEraser_Click(object sender, RoutedEventArgs e) {
            
            if ((Boolean)ButtonEraser.IsChecked)
                this.inkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;

            else {
                if ((Boolean)(ButtonGesture.IsChecked))
                    inkCanvas.EditingMode = InkCanvasEditingMode.InkAndGesture;

                else
                    inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            }

        }
        /// <summary>
        /// Recognised text is cut to 15 characters, and the ink is cleared only on success. A
        /// failure, such as no ink analyser, points the user to the text box.
        /// </summary>
        private void ButtonRecognizeSessionAddress_Click(object sender, RoutedEventArgs e) {
            if (0 < CanvasSessionAddress.Strokes.Count) {
                try {
                    TextBoxSessionAddress.Text = UniversalTextRecognition(CanvasSessionAddress.Strokes, 15);
                    CanvasSessionAddress.Strokes.Clear();
                }

                catch (Exception exc) {
                    Debug.WriteLine(exc);
                    MessageBox.Show("Ink Analyzer is not available on this machine\nPlease use the textbox to input a session address.");
                    TextBoxSessionAddress.Focus();
                }
            }
        }

        /// <summary>
        /// Keeps the two username boxes in sync. The equality check stops each box's change event
        /// from copying back into the other without end.
        /// </summary>
        private void TextBoxUsername_Changed(object sender, RoutedEventArgs e) {
            if (TextBoxUsername1.Text.Equals(TextBoxUsername.Text))
                return;

            if (sender.Equals(TextBoxUsername)) {
                    TextBoxUsername1.Text = TextBoxUsername.Text;
            }

            else if (sender.Equals(TextBoxUsername1)) {
                TextBoxUsername.Text = TextBoxUsername1.Text;
            }
        }

        /// <summary>
        /// Two username areas share this handler. The sender decides which canvas is read and which
        /// box is filled, and 0 means no length limit.
        /// </summary>
        private void ButtonRecognizeUsername_Click(object sender, RoutedEventArgs e) {
            if (sender.Equals(ButtonRecognizeUsername)) {
                if (0 < CanvasUsername.Strokes.Count) {
                    try {
                        TextBoxUsername.Text = UniversalTextRecognition(CanvasUsername.Strokes, 0);
                        CanvasUsername.Strokes.Clear();
                    }

                    catch (Exception exc) {
                        Debug.WriteLine(exc);
                        MessageBox.Show("Ink Analyzer is not available on this machine\nPlease use the textbox to input a session address.");
                        TextBoxUsername.Focus();
                    }
                }
            }

            else if (sender.Equals(ButtonRecognizeUsername1)) {
                if (0 < CanvasUsername1.Strokes.Count) {
                    try {
                        TextBoxUsername1.Text = UniversalTextRecognition(CanvasUsername1.Strokes, 0);
                        CanvasUsername1.Strokes.Clear();
                    }

                    catch (Exception exc) {
                        Debug.WriteLine(exc);
                        MessageBox.Show("Ink Analyzer is not available on this machine\nPlease use the textbox to input a session address.");
                        TextBoxUsername1.Focus();
                    }
                }
            }
        }
        /// <summary>
        /// Runs ink analysis on the given strokes. A maxLength of 0 returns the full text;
        /// otherwise the text is cut. Example: maxLength 15 and "abcdefghijklmnopq" gives
        /// "abcdefghijklmno". A string exactly 15 long comes back whole.
        /// </summary>
        private String UniversalTextRecognition(System.Windows.Ink.StrokeCollection strokes, Int32 maxLength) {

            System.Windows.Ink.InkAnalyzer ink = new System.Windows.Ink.InkAnalyzer();
            ink.AddStrokes(strokes);
            ink.Analyze();

            String recognized = ink.GetRecognizedString();

            if (maxLength != 0 && maxLength <= recognized.Length)
                return recognized.Substring(0, maxLength);
            
            return recognized;
        }


        /// <summary>
        /// Unsubscribes, then logs out. The hosting instance also closes the server for everyone.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            UnregisterRemoteEvents();

            if (loggedIn) {
                server.Logout(ID); // logging out

                // close the server if it is the server
                if (isServer)
                    server.Close();
            }
        }

        /// <summary>
        /// Leaves the session as closing does, replaces strokes with the saved dictionary and makes
        /// the canvas read-only. It then builds singleStrokes in Id order and starts timed replay;
        /// the slider can scrub from 0 to the saved stroke count.
        /// </summary>
        private void StrokePlayback(StrokePlaybackSaver s) {

            UnregisterRemoteEvents();

            if (loggedIn) {
                server.Logout(ID); // logging out

                // close the server if it is the server
                if (isServer)
                    server.Close();
            }

            strokes = s.Deserialize(); // sets strokes dictionary

            GridTools.Visibility = Visibility.Collapsed;
            DockPanelSidebar.Visibility = Visibility.Collapsed;

            slider1.Visibility = Visibility.Visible;
            slider1.Minimum = 0;
            slider1.Maximum = s.CheckStrAmt();

            inkCanvas.EditingMode = InkCanvasEditingMode.None;
            inkCanvas.Strokes.Clear();

            singleStrokes = new Dictionary<int, StrokeInfo>();

            // For each Id from 0 to the slider maximum, every user is scanned for that Id.
            // Example: user A holds 0 and 2, user B holds 1. Pass one takes 0 from A and 1 from B,
            // leaving i at 2. Pass two takes 2 from A, giving the order 0, 1, 2.
            int i = 0;
            while (i < slider1.Maximum){
                int first = i;
                foreach (var user in strokes.Values){
                    foreach (var stroke in user.Values){
                       if (stroke.Id == i){
                            if (singleStrokes.ContainsKey(stroke.Id)) {
                                System.Diagnostics.Debug.WriteLine("Collision at key" + stroke.Id);
                            }
                            singleStrokes.Add(stroke.Id, stroke);
                            ++i;
                        }
                        // Each user's strokes are expected in ascending Id order, so a larger Id
                        // means i is not further along in this user.
                        if (stroke.Id > i) // ‘don’t keep going’
                            break;
                    }
                }
                if (i == first) // no user holds this id
                    ++i;
            }


            StartPlaybackStrokes();



            // The slider handler is attached only after timed playback has started.
            slider1.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slider1_ValueChanged);
        }

        /// <summary>
        /// Any slider move stops timed playback and rebuilds the canvas from the first slider-value
        /// entries of singleStrokes. Erased entries remove their matching stroke. Example: add A,
        /// add B, erase A at value 3 leaves only B.
        /// </summary>
        void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            playingBack = false;

            int strokeAmount = (int)slider1.Value;

            int count = 1;
            inkCanvas.Strokes.Clear();
            
            foreach (StrokeInfo stroke in singleStrokes.Values) {
                if (count > strokeAmount)
                    break;
                if (stroke.Erased) {
                    foreach (Stroke s in inkCanvas.Strokes) {
                        if (CompareStrokes(stroke.Stroke, s)) {
                            inkCanvas.Strokes.Remove(s);
                            break;
                        }
                    }
                }
                else
                    inkCanvas.Strokes.Add(stroke.Stroke);

                ++count;
            


            }
        }


        /// <summary>
        /// Starting after lastStrokePlayed, skips missing Ids and applies every stroke whose offset
        /// from firstPlayback is below timeElapsed. It stops at the first one not yet due. Example:
        /// strokes at 0 ms and 250 ms appear on the second and fourth ticks.
        /// </summary>
        private void timerPlayback_Tick(object sender, EventArgs e) {
                        

            if (playingBack) {
                
                for (int i = lastStrokePlayed + 1; i < singleStrokes.Count; ++i) {
                    if (!singleStrokes.ContainsKey(i)) {
                      lastStrokePlayed=i;
                    } else {
                      StrokeInfo info = singleStrokes[i];
                      TimeSpan timeDiff = info.Time - firstPlayback;
                      if (timeDiff.TotalMilliseconds < timeElapsed) {
                       if (info.Erased) {
                        foreach (Stroke s in inkCanvas.Strokes) {
                         if (CompareStrokes(info.Stroke, s)) {
                          inkCanvas.Strokes.Remove(s);
                          break;
                          }
                        }
                      } else
                       inkCanvas.Strokes.Add(info.Stroke);
                       lastStrokePlayed=i;
                      } else 
                       break;
                    }   
                }
                
                timeElapsed += 100; // timer tick increments           
            
            }
            
        
            else {
                ((DispatcherTimer)sender).IsEnabled = false;
            }
        }

        /// <summary>
        /// singleStrokes must hold keys 0 and Count − 1, or the lookups throw. The 100 ms interval
        /// matches the 100 that each tick adds to timeElapsed.
        /// </summary>
        private void StartPlaybackStrokes() {
            // singleStrokes dictionary set up static

            playingBack = true;

            firstPlayback = singleStrokes[0].Time;
            StrokeInfo lastStroke = singleStrokes[singleStrokes.Count-1];
            playbackTime = lastStroke.Time - firstPlayback;

            lastStrokePlayed = -1;

            timeElapsed = 0;

            DispatcherTimer timerPlayback = new DispatcherTimer();
            timerPlayback.Interval = new TimeSpan(0, 0, 0, 0, 100);
            timerPlayback.Tick += new EventHandler(timerPlayback_Tick);
            timerPlayback.IsEnabled = true;
            timerPlayback.Start();


        }
    }
}
