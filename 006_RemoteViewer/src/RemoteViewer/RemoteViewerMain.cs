/*
 * This form wraps an image viewer control and lets the user drive a remote network client from it,
 * keeping a list of recently used servers in an XML options file under the user's application-data
 * folder. The constructor loads that list and keeps every other options node in configCache;
 * closing the form disconnects and writes both back. connectToServer builds a NetworkingClient,
 * wires its events to the handlers below and hands it to the viewer, and disconnect tears it down
 * again. Network callbacks can arrive off the UI thread, so UI updates go through BeginInvoke on
 * the static instance, which is set to the first form constructed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using ImageViewer;
using Squad_Manager.General;

namespace SquadManagerRemoteViewer
{
	/*
	 * Diese Klasse fungiert im Endeffekt nur als Layer, der die Hauptfunktionen von ImageViewerControl umgibt,
	 * so dass der Nutzer die netzwerkarchitektur direkt bedienen kann.
	 */

    public class RemoteViewerMain : Form
    {
        #region UI Stuff
        /// <summary>
        /// Owns the status timer so that Dispose releases it together with the form.
        /// </summary>
        private IContainer components;

        public RemoteViewerMain()
        {
            // Must run first, because the status label, the timer and the menus used below are
            // created here.
            InitializeComponent();

            // Only the first form becomes the shared instance that printStatus and the callbacks
            // marshal through; a second form still works but gets no status updates of its own.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                printStatus("Achtung: mehrere Instanzen der Hauptklasse geladen!");
            }
            
            // store the path where the program and options are located
            rootDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Starts with an empty connection label; ConnectionChanged fills it later.
            toolStripConnectionStatus.Text = "";
            
            // initialize cache and load options
            imageCache = new ImageCache();
            dataHandler = new CustomDataHandler();
            // Both handlers are attached once to this single data handler, which every later
            // client receives through provideCustomDataHandler.
            dataHandler.SoundError += new CustomDataHandler.MessageHandler(dataHandler_SoundError);
            dataHandler.RequestForward += new CustomDataHandler.MessageHandler(dataHandler_RequestForward);
            // The initial capacity of 5 does not bound the queue: loadMRU enqueues every stored
            // server, and only connectToServer trims back to five.
            serverMRU = new Queue<Server>(5);
            configCache = new List<XmlNode>();
            // Needs rootDir, serverMRU and configCache to exist already, because it fills them
            // from the options file.
            loadMRU();
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menus, status strip, timer and viewer, and attaches the event handlers
        /// defined below; the status timer gets its 10-second interval here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteViewerMain));
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.verbindungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuMRUSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenuExitSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.extrasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.charakterdateiAnServerSchickenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.farbeWechselnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.zwischengespeicherteBilderLöschenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zwischengespeicherteBilderspeichernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bilderInDieZwischenablageladenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.netzwerkprotokollSpeichernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.überToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolstripMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolstripTransferLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolstripTransferProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripConnectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusTimer = new System.Windows.Forms.Timer(this.components);
            this.layout = new ImageViewer.ImageViewerControl();
            this.openCharDesc = new System.Windows.Forms.OpenFileDialog();
            this.mainMenu.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.BackColor = System.Drawing.Color.Transparent;
            this.mainMenu.BackgroundImage = global::SquadManagerRemoteViewer.Properties.Resources.menu;
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.verbindungToolStripMenuItem,
            this.extrasToolStripMenuItem,
            this.toolStripMenuItem1});
            resources.ApplyResources(this.mainMenu, "mainMenu");
            this.mainMenu.Name = "mainMenu";
            // 
            // verbindungToolStripMenuItem
            // 
            this.verbindungToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenuConnect,
            this.mainMenuDisconnect,
            this.mainMenuMRUSeparator,
            this.mainMenuExitSeparator,
            this.mainMenuExit});
            this.verbindungToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.verbindungToolStripMenuItem.Name = "verbindungToolStripMenuItem";
            resources.ApplyResources(this.verbindungToolStripMenuItem, "verbindungToolStripMenuItem");
            this.verbindungToolStripMenuItem.DropDownOpening += new System.EventHandler(this.verbindungToolStripMenuItem_DropDownOpening);
            // 
            // mainMenuConnect
            // 
            this.mainMenuConnect.Image = global::SquadManagerRemoteViewer.Properties.Resources.connected;
            this.mainMenuConnect.Name = "mainMenuConnect";
            resources.ApplyResources(this.mainMenuConnect, "mainMenuConnect");
            this.mainMenuConnect.Click += new System.EventHandler(this.mainMenuConnect_Click);
            // 
            // mainMenuDisconnect
            // 
            resources.ApplyResources(this.mainMenuDisconnect, "mainMenuDisconnect");
            this.mainMenuDisconnect.Image = global::SquadManagerRemoteViewer.Properties.Resources.notConnected;
            this.mainMenuDisconnect.Name = "mainMenuDisconnect";
            this.mainMenuDisconnect.Click += new System.EventHandler(this.mainMenuDisconnect_Click);
            // 
            // mainMenuMRUSeparator
            // 
            this.mainMenuMRUSeparator.Name = "mainMenuMRUSeparator";
            resources.ApplyResources(this.mainMenuMRUSeparator, "mainMenuMRUSeparator");
            // 
            // mainMenuExitSeparator
            // 
            this.mainMenuExitSeparator.Name = "mainMenuExitSeparator";
            resources.ApplyResources(this.mainMenuExitSeparator, "mainMenuExitSeparator");
            // 
            // mainMenuExit
            // 
            this.mainMenuExit.Name = "mainMenuExit";
            resources.ApplyResources(this.mainMenuExit, "mainMenuExit");
            this.mainMenuExit.Click += new System.EventHandler(this.mainMenuExit_Click);
            // 
            // extrasToolStripMenuItem
            // 
            this.extrasToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.charakterdateiAnServerSchickenToolStripMenuItem,
            this.farbeWechselnToolStripMenuItem,
            this.toolStripMenuItem2,
            this.zwischengespeicherteBilderLöschenToolStripMenuItem,
            this.zwischengespeicherteBilderspeichernToolStripMenuItem,
            this.bilderInDieZwischenablageladenToolStripMenuItem});
            this.extrasToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.extrasToolStripMenuItem.Name = "extrasToolStripMenuItem";
            resources.ApplyResources(this.extrasToolStripMenuItem, "extrasToolStripMenuItem");
            this.extrasToolStripMenuItem.DropDownOpening += new System.EventHandler(this.extrasToolStripMenuItem_DropDownOpening);
            // 
            // charakterdateiAnServerSchickenToolStripMenuItem
            // 
            this.charakterdateiAnServerSchickenToolStripMenuItem.Name = "charakterdateiAnServerSchickenToolStripMenuItem";
            resources.ApplyResources(this.charakterdateiAnServerSchickenToolStripMenuItem, "charakterdateiAnServerSchickenToolStripMenuItem");
            this.charakterdateiAnServerSchickenToolStripMenuItem.Click += new System.EventHandler(this.charakterdateiAnServerSchickenToolStripMenuItem_Click);
            // 
            // farbeWechselnToolStripMenuItem
            // 
            this.farbeWechselnToolStripMenuItem.Name = "farbeWechselnToolStripMenuItem";
            resources.ApplyResources(this.farbeWechselnToolStripMenuItem, "farbeWechselnToolStripMenuItem");
            this.farbeWechselnToolStripMenuItem.Click += new System.EventHandler(this.farbeWechselnToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // zwischengespeicherteBilderLöschenToolStripMenuItem
            // 
            this.zwischengespeicherteBilderLöschenToolStripMenuItem.Name = "zwischengespeicherteBilderLöschenToolStripMenuItem";
            resources.ApplyResources(this.zwischengespeicherteBilderLöschenToolStripMenuItem, "zwischengespeicherteBilderLöschenToolStripMenuItem");
            this.zwischengespeicherteBilderLöschenToolStripMenuItem.Click += new System.EventHandler(this.zwischengespeicherteBilderLöschenToolStripMenuItem_Click);
            // 
            // zwischengespeicherteBilderspeichernToolStripMenuItem
            // 
            this.zwischengespeicherteBilderspeichernToolStripMenuItem.Name = "zwischengespeicherteBilderspeichernToolStripMenuItem";
            resources.ApplyResources(this.zwischengespeicherteBilderspeichernToolStripMenuItem, "zwischengespeicherteBilderspeichernToolStripMenuItem");
            this.zwischengespeicherteBilderspeichernToolStripMenuItem.Click += new System.EventHandler(this.zwischengespeicherteBilderspeichernToolStripMenuItem_Click);
            // 
            // bilderInDieZwischenablageladenToolStripMenuItem
            // 
            this.bilderInDieZwischenablageladenToolStripMenuItem.Name = "bilderInDieZwischenablageladenToolStripMenuItem";
            resources.ApplyResources(this.bilderInDieZwischenablageladenToolStripMenuItem, "bilderInDieZwischenablageladenToolStripMenuItem");
            this.bilderInDieZwischenablageladenToolStripMenuItem.Click += new System.EventHandler(this.bilderInDieZwischenablageladenToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.netzwerkprotokollSpeichernToolStripMenuItem,
            this.überToolStripMenuItem});
            this.toolStripMenuItem1.ForeColor = System.Drawing.Color.Black;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // netzwerkprotokollSpeichernToolStripMenuItem
            // 
            this.netzwerkprotokollSpeichernToolStripMenuItem.Name = "netzwerkprotokollSpeichernToolStripMenuItem";
            resources.ApplyResources(this.netzwerkprotokollSpeichernToolStripMenuItem, "netzwerkprotokollSpeichernToolStripMenuItem");
            this.netzwerkprotokollSpeichernToolStripMenuItem.Click += new System.EventHandler(this.netzwerkprotokollSpeichernToolStripMenuItem_Click);
            // 
            // überToolStripMenuItem
            // 
            this.überToolStripMenuItem.Name = "überToolStripMenuItem";
            resources.ApplyResources(this.überToolStripMenuItem, "überToolStripMenuItem");
            this.überToolStripMenuItem.Click += new System.EventHandler(this.überToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.Transparent;
            this.statusStrip1.BackgroundImage = global::SquadManagerRemoteViewer.Properties.Resources.menu;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolstripMessage,
            this.toolstripTransferLabel,
            this.toolstripTransferProgress,
            this.toolStripConnectionStatus});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolstripMessage
            // 
            this.toolstripMessage.ForeColor = System.Drawing.Color.Black;
            this.toolstripMessage.Name = "toolstripMessage";
            resources.ApplyResources(this.toolstripMessage, "toolstripMessage");
            this.toolstripMessage.Spring = true;
            // 
            // toolstripTransferLabel
            // 
            this.toolstripTransferLabel.ForeColor = System.Drawing.Color.Black;
            this.toolstripTransferLabel.Name = "toolstripTransferLabel";
            resources.ApplyResources(this.toolstripTransferLabel, "toolstripTransferLabel");
            // 
            // toolstripTransferProgress
            // 
            this.toolstripTransferProgress.Name = "toolstripTransferProgress";
            resources.ApplyResources(this.toolstripTransferProgress, "toolstripTransferProgress");
            this.toolstripTransferProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // toolStripConnectionStatus
            // 
            this.toolStripConnectionStatus.ForeColor = System.Drawing.Color.Black;
            this.toolStripConnectionStatus.Image = global::SquadManagerRemoteViewer.Properties.Resources.notConnected;
            this.toolStripConnectionStatus.Name = "toolStripConnectionStatus";
            resources.ApplyResources(this.toolStripConnectionStatus, "toolStripConnectionStatus");
            // 
            // statusTimer
            // 
            this.statusTimer.Interval = 10000;
            this.statusTimer.Tick += new System.EventHandler(this.statusTimer_Tick);
            // 
            // layout
            // 
            this.layout.AllowDrop = true;
            resources.ApplyResources(this.layout, "layout");
            this.layout.BackColor = System.Drawing.Color.Transparent;
            this.layout.BorderSize = null;
            this.layout.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.layout.CalibrationData = 0D;
            this.layout.Center = null;
            this.layout.Decoration = ImageViewer.DecorationLevel.NONE;
            this.layout.Image = null;
            this.layout.MetricSystem = true;
            this.layout.Name = "layout";
            this.layout.ScaleMarkersWithZoom = false;
            this.layout.ZoomFactor = 1D;
            this.layout.ZoomOnMouseWheel = true;
            this.layout.OnUnhandledClick += new ImageViewer.ClickHandler(this.layout_OnUnhandledClick);
            this.layout.SizeChanged += new System.EventHandler(this.layout_SizeChanged);
            // 
            // openCharDesc
            // 
            this.openCharDesc.DefaultExt = "sractor";
            resources.ApplyResources(this.openCharDesc, "openCharDesc");
            this.openCharDesc.ShowReadOnly = true;
            // 
            // RemoteViewerMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = global::SquadManagerRemoteViewer.Properties.Resources.bg;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.layout);
            this.Controls.Add(this.mainMenu);
            this.ForeColor = System.Drawing.Color.Lime;
            this.MainMenuStrip = this.mainMenu;
            this.Name = "RemoteViewerMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RemoteViewerMain_FormClosing);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /*
         * VIEWER TESTING
         */
        public static void dumpLogToStream(Stream output)
        {
            // Returns silently when no form exists or when no connection has created a logger, so
            // callers get an output stream with nothing added.
            if (instance == null || instance.logger == null)
            {
                return;
            }

            instance.logger.writeToStream(output);
        }



        /// <summary>
        /// A parameterless delegate type, used to wrap the lambdas handed to BeginInvoke.
        /// </summary>
        delegate void DelegateHelper();
        // for thread-safe updates
        // prints a short status message to the status bar for up to 10 seconds
        public static void printStatus(string message)
        {
            // BeginInvoke queues the update on the UI thread and returns at once, so worker
            // threads can call this. Stopping and restarting the timer gives each new message the
            // full ten seconds before statusTimer_Tick replaces it.
            instance.BeginInvoke(new DelegateHelper(() =>
            {
                instance.statusTimer.Stop();
                instance.statusTimer.Start();
                instance.toolstripMessage.Text = message;
            }));
        }

        // reads information on the most recently used servers and
        // loads them into the MRU property
        private void loadMRU() 
        {
            // The per-user copy of the options file lives in the application-data folder; the copy
            // next to the executable serves only as the template.
            string settingDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string settingFileName = "SquadManagerOptions.xml";
            string configSettingFile = Path.Combine(settingDir, settingFileName);
            if (!File.Exists(configSettingFile))
            {
                try
                {
                    Directory.CreateDirectory(settingDir); // a new account on Mono may lack it
                    // If the copy fails, the method returns with an empty MRU list and no message
                    // to the user.
                    File.Copy(rootDir + settingFileName, configSettingFile);
                }
                catch (Exception)
                {
                    return;
                }
            }

            try
            {
                XmlDocument options = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                options.XmlResolver = null;
                options.Load(configSettingFile);
                // The schema is attached after loading, so only the explicit Validate call checks
                // it. A null handler makes the first violation throw XmlSchemaValidationException,
                // which the first catch below reports.
                options.Schemas.Add(null, rootDir + "SquadManagerSchema.xsd");
                options.Validate(null);

                // the root node
                XmlNodeList serverList = options.GetElementsByTagName("SRSquadManager");
                // If the file has no root element of that name, serverList[0] is null and the
                // general catch reports the error.
                XmlNode localconfig = null;

                // find the local configuration node (if it exists) and store it
                foreach (XmlNode node in serverList[0].ChildNodes)
                {
                    if (node.Name.ToString() == "Options")
                    {
                        localconfig = node;
                        break;
                    }
                }
                if (localconfig == null)
                {
                    // Lands in the general catch below, so the user sees this text in the error
                    // box.
                    throw new Exception("Keine Daten in der Konfigurationsdatei gefunden!");
                }

                // scan for other configuration attributes
                foreach (XmlNode node in localconfig.ChildNodes)
                {
                    // Only the RemoteServers node is parsed. Every other child of Options goes
                    // into configCache untouched, so saveMRU can write it back as it was.
                    if (node.Name.ToString() == "RemoteServers")
                    {
                        foreach (XmlNode servernode in node.ChildNodes)
                        {
                            string host = "", pass = "", username = "", color = "";
                            // -1 marks a missing Port element, so the Server keeps its own default
                            // port.
                            int port = -1;
                            foreach (XmlNode setting in servernode.ChildNodes)
                            {
                                if (setting.Name.ToString() == "Host")
                                {
                                    host = setting.InnerText;
                                }
                                else if (setting.Name == "Port")
                                {
                                    // A non-numeric port throws a FormatException, which aborts
                                    // the rest of the load through the general catch; servers
                                    // already enqueued stay in the list.
                                    port = Convert.ToInt32(setting.InnerText);
                                }
                                else if (setting.Name == "Username")
                                {
                                    username = setting.InnerText;
                                }
                                else if (setting.Name == "Password")
                                {
                                    pass = setting.InnerText;
                                }
                                else if (setting.Name == "Color")
                                {
                                    color = setting.InnerText;
                                }
                            }

                            // A Server element without a Name attribute throws a
                            // NullReferenceException here, which also ends the load.
                            Server s = new Server(servernode.Attributes["Name"].Value, host, username);
                            s.Password = pass;
                            if (port > -1)
                            {
                                s.Port = (uint)port;
                            }

                            // An empty string means no Color element was read, so the Server keeps
                            // its default color.
                            if (color != "")
                            {
                                try
                                {
                                    // try to convert the color and store it
                                    s.Col = ColorTranslator.FromHtml(color);
                                }
                                catch
                                {
                                    // any conversation exception will leave the value as-is
                                }
                            }

                            // store the client
                            serverMRU.Enqueue(s);
                        }
                    }
                    else
                    {
                        // unknown config node, store it for later
                        configCache.Add(node);
                    }
                }
            }
            catch (XmlSchemaValidationException schemaMismatch)
            {
                MessageBox.Show("Beim Überprüfen der Konfiguration ist folgender Fehler aufgetreten:\n"
                    + schemaMismatch.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Servers enqueued before the failure are kept.
                return;
            }
            catch (Exception allExcept)
            {
                MessageBox.Show("Beim Laden der Konfiguration ist folgender allgemeiner Fehler aufgetreten:\n"
                    + allExcept.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        // stores the servers provided in the serverMRU variable in the config file and saves
        // other attributes in the configCache
        private void saveMRU()
        {
            // Uses the same path as loadMRU, so the file read at startup is the one overwritten
            // here.
            string settingDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string settingFileName = "SquadManagerOptions.xml";
            string configSettingFile = Path.Combine(settingDir, settingFileName);
            if (!File.Exists(configSettingFile))
            {
                try
                {
                    File.Copy(rootDir + settingFileName, configSettingFile);
                }
                catch (Exception)
                {
                    return;
                }
            }

            // Any exception is swallowed and the method returns, so a failed save leaves no notice
            // for the user.
            try 
            {
                // SRSquadManager default namespace
                string defaultNameSpace = "http://squadmanager.example/sr/squad_manager";

                // create new document writer and attach header
                XmlTextWriter textWriter = new XmlTextWriter(configSettingFile, Encoding.UTF8);
                textWriter.Formatting = System.Xml.Formatting.Indented;
                textWriter.Indentation = 1;
                textWriter.IndentChar = '\t';

                // Writes the XML declaration with standalone="yes".
                textWriter.WriteStartDocument(true);
                textWriter.WriteStartElement("", "SRSquadManager", defaultNameSpace);
                
                // write  local options
                textWriter.WriteStartElement("", "Options", defaultNameSpace);
                // WriteRaw copies each cached node's markup verbatim, so options this form does
                // not understand round-trip unchanged ahead of RemoteServers.
                foreach (XmlNode n in configCache)
                {
                    textWriter.WriteRaw(n.OuterXml);
                }

                // With no servers, the RemoteServers element is left out entirely.
                if (serverMRU.Count > 0)
                {
                    textWriter.WriteStartElement("", "RemoteServers", defaultNameSpace);

                    // store each server into a named container
                    foreach (Server s in serverMRU.ToArray())
                    {
                        textWriter.WriteStartElement("", "Server", defaultNameSpace);
                        textWriter.WriteAttributeString("Name", s.Name);
                        
                        textWriter.WriteElementString("Host", defaultNameSpace, s.Host);
                        textWriter.WriteElementString("Username", defaultNameSpace, s.Username);

                        // only store port if it's defined
                        if (s.Port > 0 && s.Port != 23000)
                        {
                            // A port of 0 or 23000 is not written, so on reload the Server keeps
                            // its default port.
                            textWriter.WriteElementString("Port", defaultNameSpace, s.Port.ToString());
                        }

                        // only store password if it's used
                        if (s.Password != null && s.Password != "")
                        {
                            // A null or empty password is not written, and loadMRU then passes an
                            // empty string.
                            textWriter.WriteElementString("Password", defaultNameSpace, s.Password);
                        }

                        // store color
                        textWriter.WriteElementString("Color", defaultNameSpace, ColorTranslator.ToHtml(s.Col));
                        // Closes the Server element.
                        textWriter.WriteEndElement();
                    }
                    textWriter.WriteEndElement();
                }
                textWriter.WriteEndDocument();
                // Close flushes the writer and releases the file; it is reached only if nothing
                // above threw.
                textWriter.Close();
            }
            catch
            {
                return;
            }
        }

        // creates a client for the given server and prepares it for connecting
        public void connectToServer(Server s)
        {
            // Tears down any existing client first, so only one NetworkingClient is ever attached
            // to the viewer.
            disconnect();

            // make this server the most recently used
            if (!serverMRU.Contains(s))
            {
                // When five servers are already stored, the oldest is dropped before the new one
                // is added. For example, a count of 5 becomes 4 after Dequeue and 5 again after
                // Enqueue.
                if (serverMRU.Count >= 5)
                {
                    serverMRU.Dequeue();
                }
                serverMRU.Enqueue(s);
            }

            // attach new client, pass the data cache and the custom scene post handler
            ConnectionChanged(ConnectionState.CONNECTING);
            // Set before the client exists, so currentServer.Name is available when the client
            // later reports CONNECTED to ConnectionChanged.
            currentServer = s;
            layoutMaster = new NetworkingClient(s.Host, s.Username, s.Password, (int)s.Port);
            // All handlers are attached before setMaster hands the client to the viewer, so no
            // early event is missed.
            layoutMaster.OnConnectionChange += new NetworkConnectionChanged(ConnectionChanged);
            layoutMaster.OnInformationalFeedback += new NetworkInformationalFeedback(printStatus);
            layoutMaster.OnDisconnection += new NetworkInformationalFeedback(disconnected);
            layoutMaster.OnNetworkError += new NetworkErrorHandler(NetworkErrorHandler);
            layoutMaster.OnLargeDataTransfer += new NetworkTransferProgress(largeDataProgress);

            // The client shares the form's image cache and data handler, so cached images survive
            // reconnects until the user clears them.
            layoutMaster.provideImageCache(imageCache);
            layoutMaster.provideCustomDataHandler(dataHandler);

            // Each connection gets a fresh logger, so a saved network log covers only the current
            // connection.
            logger = new ClientLogger();
            layoutMaster.Logger = logger;

            layout.setMaster(layoutMaster);
        }

        // progress notification delegate
        private void largeDataProgress(int percent)
        {
            instance.BeginInvoke(new DelegateHelper(() =>
            {
                // Only values strictly between 0 and 100 show the bar. For example, 45 shows it at
                // 45, while 0 and 100 both hide it along with its label.
                if (percent > 0 && percent < 100)
                {
                    toolstripTransferProgress.Value = percent;
                    toolstripTransferProgress.Visible = true;
                    toolstripTransferLabel.Visible = true;
                }
                else
                {
                    toolstripTransferProgress.Visible = false;
                    toolstripTransferLabel.Visible = false;
                }
            }));
        }

        // called on disconnect, notifies the user
        private void disconnected(string message)
        {
            instance.BeginInvoke(new DelegateHelper(() =>
            {
                // Runs on the UI thread, so the viewer and the menus are reset before the message
                // box blocks.
                disconnect();
                string alert = String.Format("Die Verbindung wurde getrennt:\n\n{0}", message);
                MessageBox.Show(alert, "Verbindung getrennt", MessageBoxButtons.OK, MessageBoxIcon.Error);

                printStatus("Verbindung getrennt.");
            }));
        }

        // called on exception, informs the user of the unknown dangers that await
        private void NetworkErrorHandler(Exception ex)
        {
            instance.BeginInvoke(new DelegateHelper(() =>
            {
                disconnect();
                // The exception type is shown along with the message, so the user can report which
                // error happened.
                string alert = String.Format("In der Netzwerkkommunikation ist ein Fehler aufgetreten.\n\n{0}\n({1})",
                    ex.Message, ex.GetType().ToString());
                MessageBox.Show(alert, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);

                printStatus("In der Netzwerkkommunikation ist ein Fehler aufgetreten.");
            }));
        }

        // called either on connecting to a server or at the network client when teh status changes
        private void ConnectionChanged(ConnectionState state)
        {
            // The defaults describe the not-connected state, so any state other than CONNECTING or
            // CONNECTED shows the not-connected icon, empty text and a disabled disconnect item.
            bool enableDisc = false;
            Image stateImage = Properties.Resources.notConnected;
            string text = "";

            if (state == ConnectionState.CONNECTING)
            {
                stateImage = Properties.Resources.connectionPending;
                text = "Verbindung wird aufgebaut...";
            }

            if (state == ConnectionState.CONNECTED)
            {
                enableDisc = true;
                stateImage = Properties.Resources.connected;
                text = currentServer.Name;
            }

            // The values are computed on the calling thread; only the control updates are
            // marshalled to the UI thread.
            instance.BeginInvoke(new DelegateHelper(() =>
            {
                instance.toolStripConnectionStatus.Image = stateImage;
                instance.toolStripConnectionStatus.Text = text;
                mainMenuDisconnect.Enabled = enableDisc;
            }));
        }

        // display the connect dialog and attempt to create the connection
        private void mainMenuConnect_Click(object sender, EventArgs e)
        {
            ConnectToServer connectionDialog = new ConnectToServer();
            if (connectionDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // create a server instance that represents the data the user entered
                Server s = new Server(connectionDialog.Username + "@" + connectionDialog.Host, connectionDialog.Host, connectionDialog.Username);
                s.Port = connectionDialog.Port;
                s.Password = connectionDialog.Password;
                connectToServer(s);
            }
        }

        // disconnect from the server
        private void mainMenuDisconnect_Click(object sender, EventArgs e)
        {
            disconnect();
        }



        // reset the status message to "ready"
        private void statusTimer_Tick(object sender, EventArgs e)
        {
            // Disabling the timer stops repeated ticks until printStatus starts it again.
            instance.statusTimer.Enabled = false;
            instance.toolstripMessage.Text = "Bereit";
        }
        private void mainMenuExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void überToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About aboutDialog = new About();
            aboutDialog.ShowDialog();
        }

        private void RemoteViewerMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Disconnects before saving. saveMRU swallows its own errors, so closing always
            // proceeds.
            disconnect();
            saveMRU();
        }

        // cuts all connections. used on exit and on resetting the connection
        private void disconnect()
        {
            // Updates the status bar before teardown begins.
            ConnectionChanged(ConnectionState.NOT_CONNECTED);

            // Detaches the client from the viewer before it is disposed.
            layout.setMaster(null);

            if (layoutMaster != null)
            {
                layoutMaster.Dispose();
                // Dispose, a 1 ms sleep, then disconnect is the teardown order used by every path
                // here: the menu item, reconnecting, errors, the network's own disconnect notice
                // and closing the form.
                Thread.Sleep(1);
                layoutMaster.disconnect();
            }
            // Clearing both fields turns off the other handlers, which check layoutMaster or
            // logger for null, and removes the option to save the network log.
            layoutMaster = null;
            logger = null;
        }
        /// <summary>
        /// Rebuilds the drop-down every time it opens, so it always matches the current contents of
        /// serverMRU.
        /// </summary>
        private void verbindungToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {

            // scan mru
            ToolStripItemCollection menuItems = verbindungToolStripMenuItem.DropDown.Items;
            menuItems.Clear();

            // insert connect/disconnect
            menuItems.Add(mainMenuConnect);
            menuItems.Add(mainMenuDisconnect);

            // insert mru
            if (serverMRU.Count > 0)
            {
                menuItems.Add(mainMenuMRUSeparator);
                // Each MRU item is inserted right after the separator, which reverses the queue
                // order so the newest appears first. For example, a queue of A, B, C is inserted
                // as A, then B above A, then C above B, and shows as C, B, A.
                int mruSepIndex = menuItems.IndexOf(mainMenuMRUSeparator);

                foreach (Server mruServer in serverMRU.ToArray())
                {
                    ToolStripMenuItem mruItem = new System.Windows.Forms.ToolStripMenuItem();

                    mruItem.Text = mruServer.Name;
                    // The Tag holds the Server instance itself, which serverMRU_Click hands to
                    // connectToServer.
                    mruItem.Tag = mruServer;
                    mruItem.Click += new EventHandler(serverMRU_Click);

                    menuItems.Insert(mruSepIndex + 1, mruItem);
                }
            }

            // insert exit
            menuItems.Add(mainMenuExitSeparator);
            menuItems.Add(mainMenuExit);

        }

        // connect to the selected item
        private void serverMRU_Click(object sender, EventArgs e)
        {
            Server s = (Server)((System.Windows.Forms.ToolStripMenuItem)sender).Tag;
            // Passes the same instance that sits in the queue, so connectToServer finds it with
            // Contains and does not add it a second time.
            connectToServer(s);
        }

        // reset the cache and clear all previously stored attachments
        private void zwischengespeicherteBilderLöschenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The old cache is simply replaced. A live client is pointed at the new one, and later
            // clients receive it in connectToServer.
            imageCache = new ImageCache();

            if (layoutMaster != null)
            {
                layoutMaster.provideImageCache(imageCache);
            }
        }

        // store all current attachments in the selected folder
        // files are name OBJECTID.PNG or .JPG
        private void zwischengespeicherteBilderspeichernToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dirDialog = new FolderBrowserDialog();
            if (dirDialog.ShowDialog() == DialogResult.OK)
            {
                // The separator is appended because the cache method takes a directory prefix; the
                // status line shows the count it returns.
                int numStored = imageCache.storeAllImages(dirDialog.SelectedPath + Path.DirectorySeparatorChar);
                printStatus(String.Format("{0} Bilder gespeichert", numStored));
            }
        }
        
        // load images from the selected folder and put them in the client's memory
        // files are expected in the format OBJECTID.PNG or .JPG
        private void bilderInDieZwischenablageladenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dirDialog = new FolderBrowserDialog();
            if (dirDialog.ShowDialog() == DialogResult.OK)
            {
                // Loads into the current cache, which a connected client already shares.
                int numStored = imageCache.loadAllImages(dirDialog.SelectedPath + Path.DirectorySeparatorChar);
                printStatus(String.Format("{0} Bilder geladen", numStored));
            }
        }

        // catch click on layout panel, beacon will be activated in the plot's
        // approximated coordinates
        private void layout_OnUnhandledClick(object sender, MouseEventArgs click, Point coord)
        {
            // Clicks before a connection, or after one ends, are ignored.
            if (layoutMaster != null)
            {
                // The beacon carries the clicked viewer coordinate plus the current server's
                // username and color, so the color chosen through the color menu item shows up on
                // the beacon.
                layoutMaster.sendBeacon(new ImageViewerControl.BeaconType(coord, currentServer.Username, currentServer.Col));
            }
        }

        // a custom sound could not be played, notify the player
        private void dataHandler_SoundError(string msg)
        {
            // Reported only on the status bar, with no dialog.
            printStatus("Ein Geräusch vom Server konnte nicht abgespielt werden: " + msg);
        }
        
        // got a player update packet, send it off to the server
        private void dataHandler_RequestForward(string msg)
        {
            if (layoutMaster != null)
            {
                // The string is sent with a one-element byte array as the payload; requests while
                // disconnected are dropped.
                layoutMaster.sendCustomDataToServer(msg, new byte[1]);
            }
        }

        // player used resized the window, pass on the new size to the server
        private void layout_SizeChanged(object sender, EventArgs e)
        {
            // The null check also covers resizes that happen while InitializeComponent lays out
            // the form, before any client exists.
            if (layoutMaster != null)
            {
                layoutMaster.slaveSizeUpdated(layout.Size);
            }
        }

        // the user wants to send a character description file to the operation leader
        private void charakterdateiAnServerSchickenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (openCharDesc.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // initialize the regular expression first
                if (encodingRegEx == null)
                {
                    // Created once on first use and shared through the static field. The count of
                    // 1 below replaces only the first encoding attribute found.
                    encodingRegEx = new Regex("encoding=\"(?<ENC>[^ ]+)\"", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }

                Stream fileData = null;
                try
                {
                    // open the text file
                    fileData = System.IO.File.Open(openCharDesc.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    // The whole file is read as text with the reader's default encoding, and the
                    // result is passed on as a string.
                    StreamReader data = new StreamReader(fileData);

                    // replace the stand-in encoding tag with utf-8, so that it doesn't crash on reading it
                    string fileContents = data.ReadToEnd();
                    fileContents = encodingRegEx.Replace(fileContents, "encoding=\"utf-8\"", 1);

                    // Every exception, including the schema-validation one, is swallowed, so a
                    // failed send gives the user no message.
                    layoutMaster.sendActorToServer(fileContents);
                }
                catch (XmlSchemaValidationException) 
                {
                }
                catch (Exception)
                {
                }

                // Closing the stream here runs whether or not the send succeeded.
                if (fileData != null)
                {
                    fileData.Close();
                }
            }
        }

        /// <summary>
        /// The chosen color is stored on currentServer. It goes into the beacons and is written to
        /// the options file by saveMRU.
        /// </summary>
        private void farbeWechselnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorDialog colorSelect = new ColorDialog();
            colorSelect.AllowFullOpen = true;
            colorSelect.SolidColorOnly = true;
            // currentServer is null until the first connection;
            // extrasToolStripMenuItem_DropDownOpening keeps this item disabled until then.
            colorSelect.Color = currentServer.Col;
            if (colorSelect.ShowDialog() == DialogResult.OK)
            {
                currentServer.Col = colorSelect.Color;
            }
        }

        private void extrasToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Both items depend on currentServer, which is set by the first connectToServer call
            // and is not cleared by disconnect.
            if (currentServer != null)
            {
                // enable functionality
                charakterdateiAnServerSchickenToolStripMenuItem.Enabled = true;
                farbeWechselnToolStripMenuItem.Enabled = true;
                farbeWechselnToolStripMenuItem.BackColor = currentServer.Col;

                // brightness function
                Color col = currentServer.Col;
                // Integer average of the channels picks readable text. For example, (200, 50, 50)
                // sums to 300, averages 100 (at most 128) and gets white text, while (200, 200,
                // 100) averages 166 and gets black.
                int integral = col.R + currentServer.Col.G + currentServer.Col.B;
                if ((integral / 3) <= 128)
                {
                    farbeWechselnToolStripMenuItem.ForeColor = Color.White;
                }
                else
                {
                    farbeWechselnToolStripMenuItem.ForeColor = Color.Black;
                }
            }
            else
            {
                // disable functionality
                charakterdateiAnServerSchickenToolStripMenuItem.Enabled = false;
                farbeWechselnToolStripMenuItem.Enabled = false;
                // Restores the system colors when no server has been used yet.
                farbeWechselnToolStripMenuItem.BackColor = Color.FromKnownColor(KnownColor.Control);
                farbeWechselnToolStripMenuItem.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
            }
        }

        // user wants to store the networking protocol
        private void netzwerkprotokollSpeichernToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // No logger exists without an active connection, so there is nothing to save.
            if (logger == null)
            {
                return;
            }

            SaveFileDialog fileSave = new SaveFileDialog();
            fileSave.DefaultExt = "txt";
            fileSave.AddExtension = true;
            fileSave.RestoreDirectory = true;
            fileSave.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The timestamp is built from digits and dashes, with no characters that are invalid
            // in a file name.
            fileSave.FileName = String.Format("Network Log {0}.txt", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
            if (fileSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // store full logged session
                FileStream file = new FileStream(fileSave.FileName, FileMode.Append, FileAccess.Write);
                StreamWriter writer = new StreamWriter(file);
                writer.WriteLine(String.Format("\n\t= = = Network protocol client, saved {0} = = =\n", DateTime.Now));
                // The flush pushes the header into the FileStream before dumpLogToStream writes
                // its bytes to the same stream directly, so the header comes first.
                writer.Flush();
                dumpLogToStream(file);

                file.Close();
            }
        }
        #endregion


        // paths and main data classes
        private string rootDir;
        /// <summary>
        /// Holds at most five entries after connectToServer trims it, ordered from oldest at the
        /// head to newest at the tail.
        /// </summary>
        private Queue<Server> serverMRU;
        /// <summary>
        /// Options children other than RemoteServers, as loaded at startup, written back verbatim
        /// by saveMRU.
        /// </summary>
        private List<XmlNode> configCache;
        private ImageViewerControl layout;
        private MenuStrip mainMenu;
        private ToolStripMenuItem verbindungToolStripMenuItem;
        private ToolStripMenuItem mainMenuConnect;
        private ToolStripSeparator mainMenuMRUSeparator;
        private ToolStripSeparator mainMenuExitSeparator;
        private ToolStripMenuItem mainMenuExit;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem überToolStripMenuItem;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolstripMessage;
        private System.Windows.Forms.Timer statusTimer;
        private ToolStripStatusLabel toolStripConnectionStatus;
        private ToolStripMenuItem extrasToolStripMenuItem;
        private ToolStripMenuItem zwischengespeicherteBilderLöschenToolStripMenuItem;
        private ToolStripMenuItem zwischengespeicherteBilderspeichernToolStripMenuItem;
        private ToolStripMenuItem bilderInDieZwischenablageladenToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripStatusLabel toolstripTransferLabel;
        private ToolStripProgressBar toolstripTransferProgress;
        private ToolStripMenuItem mainMenuDisconnect;
        private ToolStripMenuItem farbeWechselnToolStripMenuItem;
        private ToolStripMenuItem charakterdateiAnServerSchickenToolStripMenuItem;
        private OpenFileDialog openCharDesc;
        private ToolStripMenuItem netzwerkprotokollSpeichernToolStripMenuItem;
        /// <summary>
        /// The active network client, or null when disconnected; handlers check it before sending
        /// anything.
        /// </summary>
        private NetworkingClient layoutMaster;
        /// <summary>
        /// The first form constructed; printStatus and the network callbacks marshal through it.
        /// </summary>
        private static RemoteViewerMain instance;

        // the network cache, client and the network logger are critical to the program
        private Server currentServer;
        private ImageCache imageCache;
        private CustomDataHandler dataHandler;
        /// <summary>
        /// Recreated on each connection and cleared on disconnect, so it holds only the current
        /// connection's log.
        /// </summary>
        private ClientLogger logger;
        /// <summary>
        /// Created lazily by the character-file handler and shared by all forms.
        /// </summary>
        static Regex encodingRegEx;
    }
}
