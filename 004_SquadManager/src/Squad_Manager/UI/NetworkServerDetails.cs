/*
 * Shows and edits server settings: the port and password, a client list that other threads can
 * refresh through setClientList, and this machine's LAN and public addresses. Once the form is
 * Shown, determineIpAddresses collects local IPv4 addresses and then either reuses a public
 * address cached for up to five minutes or fetches it over HTTP. The asynchronous callbacks chain
 * into determinePortVisibility and then parse the returned page to judge reachability. Each stage
 * reports through updateIpStatus, which remembers the last stage, rebuilds the address text and
 * posts icon and message changes to the UI thread. Callers read Port, Password and portChanged
 * after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Dialog window that displays network server status:
    ///  - list of connected clients
    ///  - used server port
    ///  - server password
    ///  - discovered IP (lan and remote via http query)
    ///  - external port visibility via http query
    /// </summary>
    public class NetworkStatusWindow  : Form  
    {
        /// <summary>
        /// Created on the first completed port check and then shared by every instance.
        /// </summary>
        private static Regex portVisibleRegEx = null;

        #region IPStatusQuery Helperclass


        delegate void invokeHelperClients (string[] clients);
        delegate void invokeHelperIpAddresses(string address);

        /// <summary>
        /// Stages of the address and port check. NONE is only the parameter default of
        /// updateIpStatus and means "show the last stage again".
        /// </summary>
        private enum ipStatus {NONE, QueryingPublicIP, CheckingPortVisibility, NoInternet, PortReachable, PortUnreachable};
        #endregion

        #region kickClient event

        public delegate void kickClientHandler(string name);

        #endregion

        /// <summary>
        /// The constructor values. oldPort drives the restart warning and portChanged.
        /// </summary>
        private int oldPort;
        private string oldPass;
        private ipStatus lastStatus;
               
        #region IPStatus Helperfunctions

        /// <summary>
        /// Static, so a fetched public address outlives the dialog and is reused by the next one
        /// within five minutes of publicIpLastCheck.
        /// </summary>
        private static DateTime publicIpLastCheck = DateTime.MinValue;
        private static string publicIp = null;

        /// <summary>
        /// Display entries: LAN addresses are appended, and the public one is inserted at index 0
        /// so it comes first; updateIpStatus joins them with " - ".
        /// </summary>
        List<string> ips;
        private void determineIpAddresses()
        {
            // Resolves this machine's own name; only non-loopback IPv4 addresses are kept.
            IPAddress[] lanIps = Dns.GetHostAddresses(Environment.MachineName);
            ips.Clear();
            foreach (IPAddress i in lanIps)
                if (!IPAddress.IsLoopback(i) && i.AddressFamily == AddressFamily.InterNetwork)
                    ips.Add("LAN: " + i.ToString());

            // Example: opening the dialog 4 minutes after the last fetch reuses the cached address
            // and goes straight to the port check; after 6 minutes a new request is made.
            if (publicIp != null && (DateTime.Now-publicIpLastCheck) <= new TimeSpan(0, 5, 0))
            {
                ips.Insert(0, string.Format("Internet: {0}", publicIp));
                determinePortVisibility(publicIp);
            }
            else
            {
                // The waiting state is shown before the request; the response is handled later by
                // ipRequestCallback on a worker thread.
                updateIpStatus(ipStatus.QueryingPublicIP);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://automation.whatismyip.com/n09230945.asp");
                req.BeginGetResponse(ipRequestCallback, req);
            }            
        }


        private void determinePortVisibility(string ip)
        {
            updateIpStatus(ipStatus.CheckingPortVisibility);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(string.Format("http://www.canyouseeme.org/?IP={0}&port={1}&submit=Check", ip, Port.ToString()));
            req.BeginGetResponse(portRequestCallback, req);
        }

        /// <summary>
        /// Reads the whole response, takes the body as the public address, caches it with the
        /// current time, puts it first in ips and starts the port check. A WebException is reported
        /// as NoInternet. An InvalidOperationException thrown by updateIpStatus once the form is
        /// gone ends the callback quietly.
        /// </summary>
        private void ipRequestCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)result.AsyncState;
                HttpWebResponse resp = (HttpWebResponse)req.EndGetResponse(result);


                StringBuilder sb = new StringBuilder();
                Stream stream = resp.GetResponseStream();
                byte[] buf = new byte[1024];
                int len = 1;
                // Falls back to UTF-8 when the response names no charset.
                Encoding enc = string.IsNullOrEmpty(resp.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(resp.CharacterSet);
                string tempString;
                // len starts at 1 only so the loop runs; a Read result of 0 marks the end of the
                // stream.
                while (len > 0)
                {
                    len = stream.Read(buf, 0, buf.Length);
                    if (len > 0)
                    {
                        tempString = enc.GetString(buf, 0, len);
                        sb.Append(tempString);
                    }
                }

                stream.Close();
                resp.Close();

                string str = sb.ToString();

                // The whole response body is used as the address text.
                string l = str;
                NetworkStatusWindow.publicIp = l;
                NetworkStatusWindow.publicIpLastCheck = DateTime.Now;
                ips.Insert(0, string.Format("Internet: {0}", NetworkStatusWindow.publicIp));

                determinePortVisibility(l);                
            }
            catch (WebException)
            {
                // ignore error: no internet => assuming lan
                try
                {
                    // updateIpStatus itself throws once the form is gone, so that exception is
                    // swallowed here as well.
                    updateIpStatus(ipStatus.NoInternet);
                } catch { }
            } catch (InvalidOperationException) {
                // form already closed - just exit.
            }
        }

        /// <summary>
        /// Uses the same reading loop as ipRequestCallback and searches the page for the first
        /// coloured label that ends in a colon. If no label matches, the status stays at
        /// CheckingPortVisibility. Every exception, including one from updateIpStatus, is
        /// swallowed.
        /// </summary>
        private void portRequestCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)result.AsyncState;
                HttpWebResponse resp = (HttpWebResponse)req.EndGetResponse(result);

                StringBuilder sb = new StringBuilder();
                Stream stream = resp.GetResponseStream();
                byte[] buf = new byte[1024];
                int len = 1;
                Encoding enc = string.IsNullOrEmpty(resp.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(resp.CharacterSet);
                string tempString;
                while (len > 0)
                {
                    len = stream.Read(buf, 0, buf.Length);
                    if (len > 0)
                    {
                        tempString = enc.GetString(buf, 0, len);
                        sb.Append(tempString);
                    }
                }

                stream.Close();
                resp.Close();

                string str = sb.ToString();
                if (portVisibleRegEx == null)
                    portVisibleRegEx = new Regex(@"<font color=""(?<COLOR>\w+)"">(?<STATE>\w+):</font>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                Match match = portVisibleRegEx.Match(str);

                // Example: a page containing <font color="red">Error:</font> gives STATE "Error",
                // which lowercases to "error" and selects PortUnreachable; any other matched word
                // counts as reachable.
                if (match.Success)
                {
                    string visibility = match.Groups["STATE"].Value.ToLower();

                    if (visibility == "error")
                    {
                        updateIpStatus(ipStatus.PortUnreachable);
                    }                    
                    else
                    {
                        updateIpStatus(ipStatus.PortReachable);
                    }
                }
            }
            catch
            {
                // ignore all errors
            }
        }

        /// <summary>
        /// Stores the stage so calls without an argument, such as those from numPort changes,
        /// repeat it. It throws InvalidOperationException before posting anything if the form is
        /// not created or textIPs has no live handle. The callbacks rely on that exception to stop
        /// once the dialog has closed.
        /// </summary>
        private void updateIpStatus(ipStatus current = ipStatus.NONE)
        {
            if(current == ipStatus.NONE)
                current = lastStatus;
            lastStatus = current;

            if (!this.Created || this.textIPs.IsDisposed || !this.textIPs.IsHandleCreated)
                throw new InvalidOperationException();

            string ips = "";
            foreach (string s in this.ips)
            {
                if (ips.Length > 0) ips += " - ";
                ips += s;
            }

            // Callers may be worker threads, so the text is posted to textIPs' UI thread rather
            // than set directly.
            invokeHelperIpAddresses  setIpAddressFunc = delegate(string address)
            {
                this.textIPs.Text = address;
            };
            textIPs.BeginInvoke(setIpAddressFunc, ips);


            // Recomputed on every call. An empty string clears the warning once the port is set
            // back to oldPort.
            string portWarn = "";
            if (Convert.ToInt32(this.numPort.Value) != oldPort)
                portWarn = Messages.Network_Status_PortChangeRequiresServerRestart;

            // set info icons & messages
            this.BeginInvoke((Action)delegate { 
                warningProvider.Icon = Squad_Manager.Properties.Resources.warning;
                warningProvider.SetError(numPort, portWarn);
            });

            // Each stage posts its own delegate after the port-warning delegate, so on the UI
            // thread the stage's icon and messages are applied last.
            switch (current)
            {
                case ipStatus.QueryingPublicIP:
                    this.BeginInvoke((Action)delegate
                    {
                        warningProvider.Icon = Squad_Manager.Properties.Resources.clock;
                        warningProvider.SetError(textIPs, Messages.Network_Status_QueryingPublicIP);
                    });
                    break;
                case ipStatus.CheckingPortVisibility:
                    this.BeginInvoke((Action)delegate
                    {
                        warningProvider.Icon = Squad_Manager.Properties.Resources.check;
                        // An empty message clears the indicator on textIPs.
                        warningProvider.SetError(textIPs, "");
                        warningProvider.Icon = Squad_Manager.Properties.Resources.clock;
                        warningProvider.SetError(numPort, Messages.Network_Status_CheckingPortVisibility);                        
                    });
                    break;
                case ipStatus.NoInternet:
                    this.BeginInvoke((Action)delegate
                    {
                        warningProvider.Icon = Squad_Manager.Properties.Resources.warning;
                        warningProvider.SetError(textIPs, Messages.Network_Status_NoInternet);
                    });
                    break;
                case ipStatus.PortReachable:
                    this.BeginInvoke((Action)delegate
                    {
                        warningProvider.Icon = Squad_Manager.Properties.Resources.check;
                        warningProvider.SetError(textIPs, "");
                        warningProvider.SetError(numPort, Messages.Network_Status_PortReachableFromOutside);                        
                    });
                    break;
                case ipStatus.PortUnreachable:
                    this.BeginInvoke((Action)delegate
                    {
                        warningProvider.Icon = Squad_Manager.Properties.Resources.check;
                        warningProvider.SetError(textIPs, "");
                        warningProvider.Icon = Squad_Manager.Properties.Resources.warning;
                        warningProvider.SetError(numPort, Messages.Network_Status_PortUnreachable);                        
                    });
                    break;
                default:
                    break;
            }
        }        
       

        #endregion

        #region public interface

        public event kickClientHandler kickRequest;

        /// <summary>
        /// Can be called from any thread; off the UI thread it posts the update to listClients and
        /// returns without waiting.
        /// </summary>
        public void setClientList(string[] clients)
        {
            if (listClients.InvokeRequired)
            {
                listClients.BeginInvoke(new invokeHelperClients(setClientListInvoker), clients);
                return;
            }

            setClientListInvoker(clients);
        }
        #endregion

        #region Control Handlers

        /// <summary>
        /// Ignores changes made before the form exists, such as the Port assignment in the
        /// constructor. Later changes repeat the last stage so the restart warning follows the
        /// value.
        /// </summary>
        private void numPort_ValueChanged(object sender, EventArgs e)
        {
            if (!this.Created) return;
            updateIpStatus();
        }

        /// <summary>
        /// The designer gives btnOK DialogResult.Cancel; this handler sets OK explicitly before
        /// closing, after the NumericUpDownHelper call on the form.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The selected entry is passed to kickRequest subscribers as the client name; any
        /// exception on this path is swallowed.
        /// </summary>
        private void btnKick_Click(object sender, EventArgs e)
        {
            try
            {
                string n = (string)listClients.SelectedItem;
                if (kickRequest != null)
                    kickRequest(n);
            }
            catch
            {
                // no selection, ignore
            }
        }

        /// <summary>
        /// Used by btnCloseServer. Abort replaces that button's designer value of Cancel, so
        /// callers can tell closing the server apart from OK.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        /// <summary>
        /// The check starts only here because updateIpStatus throws until the form and the textIPs
        /// handle exist.
        /// </summary>
        private void NetworkStatusWindow_Shown(object sender, EventArgs e)
        {
            determineIpAddresses();
        }

        #endregion

        #region subroutines

        private void setClientListInvoker(string[] clients)
        {
            listClients.Items.Clear();
            foreach (string s in clients)
                listClients.Items.Add(s);
        }
        #endregion

        #region construction

        /// <summary>
        /// ips is created after Port is set. This is harmless because numPort_ValueChanged returns
        /// before Created, so updateIpStatus never runs during construction.
        /// </summary>
        public NetworkStatusWindow(string password, int port)
        {
            InitializeComponent();
            warningProvider.SetIconAlignment(numPort, ErrorIconAlignment.BottomLeft);
            warningProvider.SetIconPadding(numPort, 4);
            warningProvider.SetIconAlignment(textIPs, ErrorIconAlignment.BottomLeft);
            warningProvider.SetIconPadding(textIPs, 4);
            
            this.oldPort = port;
            this.oldPass = password;
            this.Port = port;
            this.Password = password;
            this.ips = new List<string>();
            // The network-log link is only visible when debugging is enabled.
            if (Form1.isDebugEnabled) this.linkSaveNetworkLog.Visible = true;
        }
        #endregion
        #region externally visible properties

        /// <summary>
        /// Currently used server port either after change by dialog
        /// or default value that was passed to the initial constructor.
        /// </summary>
        public int Port
        {
            get
            {
                // The designer limits numPort to 1024–65535, so the conversion always fits an int.
                return Convert.ToInt32(numPort.Value);
            }
            set
            {
                numPort.Value = value;
            }
        }

        public bool portChanged()
        {
            return (Port != oldPort);
        }

        /// <summary>
        /// Server password either after change by dialog or
        /// default value that was passed to the initial constructor.
        /// </summary>
        public string Password
        {
            get 
            {
                return textPassword.Text;
            }
            set
            {
                textPassword.Text = value;
            }
        }

        #endregion        
        #region networkLog

        /// <summary>
        /// Does nothing without a running server instance. The file is opened for append, so an
        /// existing file keeps its contents. The header goes through the StreamWriter and is
        /// flushed before the server writes directly to the same FileStream, which keeps the header
        /// ahead of the dump.
        /// </summary>
        private void linkSaveNetworkLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (PresentationServer.Instance == null) return;
            SaveFileDialog sfd = new SaveFileDialog();

            sfd.DefaultExt = "txt";
            sfd.AddExtension = true;
            sfd.RestoreDirectory = true;
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            sfd.FileName = String.Format("Network Log {0}.txt", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                FileStream fs = new FileStream(sfd.FileName, FileMode.Append, FileAccess.Write);
                StreamWriter writer = new StreamWriter(fs);
                writer.WriteLine(String.Format("\n\t= = = Network protocol server, saved {0} = = =\n", DateTime.Now.ToString()));
                writer.Flush();
                PresentationServer.Instance.DumpNetworkLogToStream(fs);
                fs.Close();
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// components holds the context-free designer parts such as warningProvider, and they are
        /// released together here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows-Forms Designer

        private System.ComponentModel.IContainer components;
        private Button btnOK;
        private ListBox listClients;
        private Label label1;
        private Button btnKick;
        private Label label2;
        private TextBox textPassword;
        private NumericUpDown numPort;
        private Label label3;
        private ErrorProvider warningProvider;
        private Button btnCloseServer;
        private TextBox textIPs;
        private Label label4;
        private LinkLabel linkSaveNetworkLog;

        /// <summary>
        /// numPort starts at 23000 within 1024–65535; the constructor then overwrites it with the
        /// port passed in.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkStatusWindow));
            this.btnOK = new System.Windows.Forms.Button();
            this.listClients = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnKick = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textPassword = new System.Windows.Forms.TextBox();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.btnCloseServer = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textIPs = new System.Windows.Forms.TextBox();
            this.linkSaveNetworkLog = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.ForeColor = System.Drawing.Color.Black;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // listClients
            // 
            resources.ApplyResources(this.listClients, "listClients");
            this.listClients.BackColor = System.Drawing.Color.Black;
            this.listClients.ForeColor = System.Drawing.Color.Lime;
            this.listClients.Name = "listClients";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // btnKick
            // 
            resources.ApplyResources(this.btnKick, "btnKick");
            this.btnKick.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnKick.ForeColor = System.Drawing.Color.Black;
            this.btnKick.Name = "btnKick";
            this.btnKick.UseVisualStyleBackColor = false;
            this.btnKick.Click += new System.EventHandler(this.btnKick_Click);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textPassword
            // 
            resources.ApplyResources(this.textPassword, "textPassword");
            this.textPassword.BackColor = System.Drawing.Color.Black;
            this.textPassword.ForeColor = System.Drawing.Color.Lime;
            this.textPassword.Name = "textPassword";
            // 
            // numPort
            // 
            resources.ApplyResources(this.numPort, "numPort");
            this.numPort.BackColor = System.Drawing.Color.Black;
            this.numPort.ForeColor = System.Drawing.Color.Lime;
            this.numPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numPort.Minimum = new decimal(new int[] { 1024, 0, 0, 0 });
            this.numPort.Name = "numPort";
            this.numPort.Value = new decimal(new int[] { 23000, 0, 0, 0 });
            this.numPort.ValueChanged += new System.EventHandler(this.numPort_ValueChanged);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // warningProvider
            // 
            this.warningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.warningProvider.ContainerControl = this;
            resources.ApplyResources(this.warningProvider, "warningProvider");
            // 
            // btnCloseServer
            // 
            resources.ApplyResources(this.btnCloseServer, "btnCloseServer");
            this.btnCloseServer.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnCloseServer.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCloseServer.ForeColor = System.Drawing.Color.Black;
            this.btnCloseServer.Name = "btnCloseServer";
            this.btnCloseServer.UseVisualStyleBackColor = false;
            this.btnCloseServer.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textIPs
            // 
            resources.ApplyResources(this.textIPs, "textIPs");
            this.textIPs.BackColor = System.Drawing.Color.Black;
            this.textIPs.ForeColor = System.Drawing.Color.Lime;
            this.textIPs.Name = "textIPs";
            this.textIPs.ReadOnly = true;
            // 
            // linkSaveNetworkLog
            // 
            resources.ApplyResources(this.linkSaveNetworkLog, "linkSaveNetworkLog");
            this.linkSaveNetworkLog.BackColor = System.Drawing.Color.Transparent;
            this.linkSaveNetworkLog.LinkColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.linkSaveNetworkLog.Name = "linkSaveNetworkLog";
            this.linkSaveNetworkLog.TabStop = true;
            this.linkSaveNetworkLog.VisitedLinkColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.linkSaveNetworkLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSaveNetworkLog_LinkClicked);
            // 
            // NetworkStatusWindow
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = Squad_Manager.Properties.Resources.bg;
            this.Controls.Add(this.linkSaveNetworkLog);
            this.Controls.Add(this.textIPs);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnCloseServer);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.numPort);
            this.Controls.Add(this.textPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnKick);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listClients);
            this.Controls.Add(this.btnOK);
            this.ForeColor = System.Drawing.Color.Lime;
            this.Name = "NetworkStatusWindow";
            this.Shown += new System.EventHandler(this.NetworkStatusWindow_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
