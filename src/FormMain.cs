/*
 * A form that lists the unlock keys returned by LicenseManager, shows diagnostic text for the
 * selected key, and lets the user copy, add or remove keys. Adding or removing a key first changes
 * it through LicenseManager. It then runs the InstallInfoGenerator executable with the configured
 * "Platform" setting, switching the process current directory to the generator's folder.
 * Afterwards RefreshKeys rebuilds the list and the `values` array that copying relies on. Failures
 * show a message box through DisplayException and are written both to Logger and to
 * LicenseManager.log, which is resolved against the current directory.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Configuration;
namespace Syncfusion.Licensing
{	
	public class FormMain : System.Windows.Forms.Form
	{
        /// <summary>
        /// Placeholder shown as the only list item when no keys exist; the selection handler
        /// compares against it so it is never looked up as a key.
        /// </summary>
        private static string NoKeysFound = "No product unlock keys were located";
        /// <summary>
        /// Captured from the form title in the constructor and kept static so the static message
        /// helpers can use it as a caption; it is empty until then.
        /// </summary>
        private static string AppTitle = string.Empty;
        /// <summary>
        /// Read by btnAdd_Click to add a "Source" suffix to the platform name; nothing in this file
        /// assigns it.
        /// </summary>
        public static bool isSourceKey = false;
		private System.Windows.Forms.Button btnCopyKeys;
		private System.ComponentModel.Container components = null;
        private Button btnRemove;
        private Button btnAdd;
        private TextBox txtDetails;
        /// <summary>
        /// Array from the last RefreshKeys call; btnCopyKeys_Click copies from it and returns if it
        /// is null.
        /// </summary>
        private string[] values;
        private ListBox listVwKeys;
        private StatusStrip statusStrip1;
        private ToolStripProgressBar toolStripProgressBar1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Set when the constructor fails, so that FormMain_Load closes the form as soon as it
        /// loads.
        /// </summary>
        private bool toClose;
        private LicenseManager licenseManager = new LicenseManager();
		public FormMain()
		{
            // Must run before RefreshKeys, which fills the list box and enables buttons.
            InitializeComponent();
            try
            {
                AppTitle = this.Text;
                RefreshKeys();
                // Runs only if RefreshKeys succeeded; a failure jumps straight to the catch.
                Logger.FileDelete();

            }
            catch (Exception ex)
            {
                DisplayException(ex);
                toClose = true;
                // Each log entry holds the time, the exception message and a line of 65 asterisks.
                // It is appended with leading blank lines if the file exists, otherwise the file
                // is created; every handler below repeats this pattern.
                if (File.Exists("LicenseManager.log"))
                    File.AppendAllText("LicenseManager.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                else
                    File.WriteAllText("LicenseManager.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
            }



        }
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.btnCopyKeys = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.txtDetails = new System.Windows.Forms.TextBox();
            this.listVwKeys = new System.Windows.Forms.ListBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new ToolStripProgressBar();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCopyKeys
            // 
            this.btnCopyKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyKeys.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCopyKeys.Location = new System.Drawing.Point(270, 16);
            this.btnCopyKeys.Name = "btnCopyKeys";
            this.btnCopyKeys.Size = new System.Drawing.Size(128, 32);
            this.btnCopyKeys.TabIndex = 1;
            this.btnCopyKeys.Text = "&Copy Keys";
            this.btnCopyKeys.Click += new System.EventHandler(this.btnCopyKeys_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdd.Location = new System.Drawing.Point(270, 64);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(128, 32);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "&Add Key";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRemove.Location = new System.Drawing.Point(270, 112);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(128, 32);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "&Remove Key";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // txtDetails
            // 
            this.txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDetails.BackColor = System.Drawing.SystemColors.Info;
            this.txtDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDetails.Location = new System.Drawing.Point(16, 168);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ReadOnly = true;
            this.txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDetails.Size = new System.Drawing.Size(384, 168);
            this.txtDetails.TabIndex = 4;
            // 
            // listVwKeys
            // 
            this.listVwKeys.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listVwKeys.Location = new System.Drawing.Point(16, 16);
            this.listVwKeys.Name = "listVwKeys";
            this.listVwKeys.Size = new System.Drawing.Size(240, 121);
            this.listVwKeys.TabIndex = 5;
            this.listVwKeys.SelectedIndexChanged += new System.EventHandler(this.listVwKeys_SelectedIndexChanged);
            this.listVwKeys.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listVwKeys_KeyDelete);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 336);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(416, 22);
            this.statusStrip1.TabIndex = 6;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(83, 13);
            this.toolStripProgressBar1.Visible=false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
             // timer1
            // 
            this.timer1.Interval = 10000;
            this.timer1.Tick += new System.EventHandler(timer1_Tick);
            // 
            // FormMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(416, 358);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.listVwKeys);
            this.Controls.Add(this.txtDetails);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnCopyKeys);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("App")));
            this.Name = "FormMain";
            this.Text = "Syncfusion Essential Studio License Manager";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
		static void Main() 
		{
            // Attached before Application.Run so that unhandled UI-thread exceptions get the
            // generic message box instead of the default dialog.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
			Application.Run(new FormMain());
		}
		private void btnCopyKeys_Click(object sender, EventArgs e)
		{			
            try
            {
                if (values == null)
                    return;
                string listOfKey = string.Empty;
                if (values[0].Trim().StartsWith("@") && values[0].Trim().EndsWith("="))
                {
                    foreach (string value in values)
                    {
                        listOfKey += value;
                        listOfKey += "\r\n";
                    }
                    Clipboard.SetDataObject(listOfKey);
                    toolStripStatusLabel1.Text = "Keys Copied.";
                }
                else
                {
                    toolStripStatusLabel1.Text = "No Keys Found";
                }
            }
            catch (Exception ex)
            {
                DisplayException(ex);
                Logger.LogWriter(Logger.LogMessageFormat("Copying Product key", "Copy Key"));
                if (File.Exists("LicenseManager.log"))
                    File.AppendAllText("LicenseManager.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                else
                    File.WriteAllText("LicenseManager.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));

            }
		}
		/// <summary>
		/// The Delete key runs the same removal path as btnRemove_Click, but without the
		/// confirmation prompt and without the "unable" check on the details text.
		/// </summary>
		private void listVwKeys_KeyDelete(object sender, KeyEventArgs e)
		{
            if (e.KeyCode == System.Windows.Forms.Keys.Delete)
            {
                string directoryPath = Environment.CurrentDirectory;
                try
                {
                    // Read before the selection check; if the "Platform" setting is absent,
                    // ToString throws and the catch shows the generic error.
                    string platform = ConfigurationSettings.AppSettings["Platform"].ToString();
                    if (listVwKeys.SelectedItems.Count != 1)
                        return;

                    string key = listVwKeys.SelectedItems[0].ToString();
                    licenseManager.RemoveKey(key);
                    Logger.LogWriter(Logger.LogMessageFormat("Remove Syncfusion Essentialstudio product Key from Registry", "Remove existing Product Key"));
                    // Resolved against the current directory, two folders above it.
                    string path = @"../../Utilities/InstallInfoGenerator/InstallInfo.xml";
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);
                    string version = doc.SelectSingleNode("InstallInfo/CurrentTargetFrameworkVersion").InnerText;

                    Process cmd = new Process();
                    cmd.StartInfo.FileName = @"../../Utilities/InstallInfoGenerator/InstallInfoGenerator.exe";
                    // Quoting keeps a platform value that contains spaces as a single argument.
                    cmd.StartInfo.Arguments = "\"" + platform + "\"";
                    cmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // CreateNoWindow only takes effect when UseShellExecute is false.
                    cmd.StartInfo.UseShellExecute = false;
                    cmd.StartInfo.CreateNoWindow = true;
                    // From here on, relative paths resolve against the generator's folder; the
                    // catch below restores the starting folder before it logs.
                    Environment.CurrentDirectory = Path.GetDirectoryName(cmd.StartInfo.FileName);
                    cmd.Start();
                    // Blocks the UI thread until the generator exits, so the refresh and the
                    // status text happen after it has finished.
                    cmd.WaitForExit();

                    RefreshKeys();
                    toolStripStatusLabel1.Text = "Key Removed.";
                }
                catch (Exception ex)
                {
                    DisplayException(ex);
                    Environment.CurrentDirectory = directoryPath;
                    Logger.LogWriter(Logger.LogMessageFormat("Remove Syncfusion Essentialstudio product Key from Registry", ex.StackTrace, "Remove existing Product Key"));
                    if (File.Exists("LicenseManager.log"))
                        File.AppendAllText("LicenseManager.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                    else
                        File.WriteAllText("LicenseManager.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));


                }
            }
        }

        private void listVwKeys_SelectedIndexChanged(object sender, EventArgs e)
        {
            string directoryPath = Environment.CurrentDirectory;
            try
            {
                if (listVwKeys.SelectedItems.Count < 1)
                    return;
                string key = listVwKeys.SelectedItems[0].ToString();

                // Skips the placeholder item so no lookup runs when there are no keys.
                if (key == null || key == NoKeysFound || key == "")
                    return;
                string header = "Unlock Key - " + key;
                txtDetails.Text = header + licenseManager.GetKeyDiagnosticInformation(key);
            }
            catch (Exception ex)
            {
                DisplayException(ex);
                Environment.CurrentDirectory = directoryPath;
                Logger.LogWriter(Logger.LogMessageFormat("View key Information", ex.StackTrace, "View Product Key information"));
                if (File.Exists("LicenseManager.log"))
                    File.AppendAllText("LicenseManager.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                else
                    File.WriteAllText("LicenseManager.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));

            }
        }

        /// <summary>
        /// Reads a key from InputForm, rejects it if it is malformed or already registered, and
        /// derives a platform tag. It then registers the key as "version,PLATFORM", runs the
        /// generator, writes back the saved framework version and refreshes the list.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            string directoryPath = Environment.CurrentDirectory;
            // Outside the try, so a missing "Platform" setting escapes this handler and reaches
            // Application_ThreadException.
            string platform = ConfigurationSettings.AppSettings["Platform"].ToString();
            bool IsRegisteredKey = false;
            try
            {
                InputForm dlg = new InputForm();
                dlg.Icon = this.Icon;
                dlg.Text = this.Text;
                // Cancelling or closing the dialog adds nothing.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                string unlockKey = dlg.Key.Trim();
                if (unlockKey.Length == 0)
                    return;

                // The duplicate test is an exact, case-sensitive match against each trimmed
                // registered key.
                foreach (string registeredKey in licenseManager.GetAllKeys())
                {
                    if (unlockKey.Equals(registeredKey.Trim()))
                    {
                        IsRegisteredKey = true;
                        break;
                    }
                }

                if (unlockKey.StartsWith("@") && unlockKey.EndsWith("=") && !IsRegisteredKey)
                {
                    string details = licenseManager.GetKeyDiagnosticInformation(unlockKey);
                    string platforms = licenseManager.GetPlatforms(unlockKey);
                    if (isSourceKey)
                    {
                        // "Source" is appended with no comma, so it joins the last name: "A,B"
                        // becomes "A,BSource", which still splits into two parts.
                        platforms = platforms.TrimStart(',').TrimEnd(',') + "Source";
                    }
                    else
                    {
                        platforms = platforms.TrimStart(',').TrimEnd(',');
                    }
                    // More than one platform collapses to "ES" or "ESSource"; e.g. ",A,B," trims
                    // to "A,B", which gives two parts and so "ES".
                    if (platforms.Split(',').Length > 1)
                    {
                        if (isSourceKey)
                            platforms = "ESSource";
                        else
                            platforms = "ES";
                    }
                    else
                    {
                        platforms = platforms.Split(',')[0];
                        // Single-platform case: e.g. ",WindowsAppsPlatform," trims to
                        // "WindowsAppsPlatform", which matches case-insensitively and becomes
                        // "UWP".
                        if (platforms.ToLower().Equals("windowsappsplatform"))
                        {
                            if (isSourceKey)
                                platforms = "UWPSource";
                            else
                                platforms = "UWP";
                        }

                    }
                    // A null diagnostic result is treated as an invalid key.
                    if (details != null)
                    {
                        // The bar advances four steps of 25: at start, after AddKey, before the
                        // generator runs and at the end, reaching 100.
                        toolStripProgressBar1.Visible = true;
                        toolStripProgressBar1.Maximum = 100;
                        toolStripProgressBar1.Style = ProgressBarStyle.Continuous;
                        toolStripStatusLabel1.Text = "Registering keys...";
                        toolStripProgressBar1.Step = 25;
                        toolStripProgressBar1.PerformStep();
                        this.Cursor = Cursors.AppStarting;
                        // The dots are unescaped and the trailing ".*" runs to the end of the
                        // line. Text such as "18.1.0.*" matches, and the last match containing "*"
                        // wins; with no such match appVersion stays empty and AddKey gets "," plus
                        // the platform.
                        Regex regexVersion = new Regex(@"\d{1,3}.\d{1,2}.\d{1}.*");
                        MatchCollection matchVersion = regexVersion.Matches(details);
                        string appVersion = string.Empty;
                        foreach (Match match in matchVersion)
                        {
                            if (match.ToString().Contains("*"))
                                appVersion = match.ToString();
                        }
                        // For example, appVersion "18.1.0.*" with platform "uwp" gives
                        // "18.1.0.*,UWP".
                        licenseManager.AddKey(unlockKey, appVersion + "," + platforms.ToUpper());
                        string path = @"../../Utilities/InstallInfoGenerator/InstallInfo.xml";
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(path);
                        // Saved before the generator runs so it can be written back into the file
                        // the generator rewrites.
                        string version = doc.SelectSingleNode("InstallInfo/CurrentTargetFrameworkVersion").InnerText;
                        toolStripProgressBar1.PerformStep();
                        Process cmd = new Process();
                        cmd.StartInfo.FileName = @"../../Utilities/InstallInfoGenerator/InstallInfoGenerator.exe";
                        cmd.StartInfo.Arguments = "\"" + platform + "\"";
                        cmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        cmd.StartInfo.UseShellExecute = false;
                        cmd.StartInfo.CreateNoWindow = true;
                        Environment.CurrentDirectory = Path.GetDirectoryName(cmd.StartInfo.FileName);
                        toolStripProgressBar1.PerformStep();
                        cmd.Start();
                        cmd.WaitForExit();
                        // A failure while writing back the version is logged without a message
                        // box, so the add still completes and refreshes.
                        try
                        {
                            XmlDocument doc2 = new XmlDocument();
                            doc2.XmlResolver = null;
                            doc2.Load(path);
                            XmlNodeList list = doc2.GetElementsByTagName("CurrentTargetFrameworkVersion");

                            list[0].InnerText = version;
                            System.Threading.Thread.Sleep(2000);
                            doc2.Save(path);
                        }
                        catch(Exception ex)
                        {
                            Environment.CurrentDirectory = directoryPath;
                            Logger.LogWriter(Logger.LogMessageFormat("Add new Syncfusion Essentialstudio product Key", ex.StackTrace, "Add new Product Key"));
                            if (File.Exists("LicenseManager.log"))
                                File.AppendAllText("LicenseManager.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                            else
                                File.WriteAllText("LicenseManager.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                        }

                        // Restores the starting folder that the generator step changed.
                        Environment.CurrentDirectory = directoryPath;
                        Logger.LogWriter(Logger.LogMessageFormat("Add new Syncfusion Essentialstudio product Key", "New Product key Added"));
                        toolStripProgressBar1.PerformStep();
                        this.Cursor = Cursors.Default;
                        toolStripStatusLabel1.Text = "Done.";
                        toolStripProgressBar1.Visible = false;
                        RefreshKeys();
                    }
                    else
                        MessageBox.Show("Please enter the valid Syncfusion unlock key", "Syncfusion License Manager");
                }
                else if (unlockKey.StartsWith("@") && unlockKey.EndsWith("=") && IsRegisteredKey)
                    MessageBox.Show("Given key is already registered", "Syncfusion License Manager");
                else
                    MessageBox.Show("Please enter the valid Syncfusion unlock key", "Syncfusion License Manager");

            }
            catch (Exception ex)
            {
                DisplayException(ex);
                // Restores the directory, cursor, status text and progress bar that a partial run
                // may have left changed.
                Environment.CurrentDirectory = directoryPath;
                Logger.LogWriter(Logger.LogMessageFormat("Add new Syncfusion Essentialstudio product Key", ex.StackTrace, "Add new Product Key"));
                this.Cursor = Cursors.Default;
                toolStripStatusLabel1.Text = "";
                toolStripProgressBar1.Visible = false;
                if (File.Exists("LicenseManager.log"))
                    File.AppendAllText("LicenseManager.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                else
                    File.WriteAllText("LicenseManager.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
            }
        }

        /// <summary>
        /// Skips removal with a "No Keys Found" message when the details text contains "unable" in
        /// any case. An empty details box passes this check.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (!txtDetails.Text.ToLower().Contains("unable"))
            { 
            // Only an explicit Yes proceeds; No cancels before any state changes.
            if (DialogResult.Yes != MessageBox.Show("Are you sure you want to remove this License key?", "Syncfusion License Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                return;
            // Same sequence as listVwKeys_KeyDelete: remove the key, log, run the generator, then
            // refresh.
            string directoryPath = Environment.CurrentDirectory;
            string platform = ConfigurationSettings.AppSettings["Platform"].ToString();
            try
            {
                if (listVwKeys.SelectedItems.Count != 1)
                    return;

                string key = listVwKeys.SelectedItems[0].ToString();
                licenseManager.RemoveKey(key);
                Logger.LogWriter(Logger.LogMessageFormat("Remove Syncfusion Essentialstudio product Key from Registry", "Remove existing Product Key"));
                string path = @"../../Utilities/InstallInfoGenerator/InstallInfo.xml";
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                string version = doc.SelectSingleNode("InstallInfo/CurrentTargetFrameworkVersion").InnerText;

                Process cmd = new Process();
                cmd.StartInfo.FileName = @"../../Utilities/InstallInfoGenerator/InstallInfoGenerator.exe";
                cmd.StartInfo.Arguments = "\"" + platform + "\"";
                cmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                cmd.StartInfo.UseShellExecute = false;
                cmd.StartInfo.CreateNoWindow = true;
                Environment.CurrentDirectory = Path.GetDirectoryName(cmd.StartInfo.FileName);
                cmd.Start();
                cmd.WaitForExit();

                RefreshKeys();
                toolStripStatusLabel1.Text = "Key Removed.";
            }
            catch (Exception ex)
            {
                DisplayException(ex);
                Environment.CurrentDirectory = directoryPath;
                Logger.LogWriter(Logger.LogMessageFormat("Remove Syncfusion Essentialstudio product Key from Registry", ex.StackTrace, "Remove existing Product Key"));
                if (File.Exists("LicenseManager.log"))
                    File.AppendAllText("LicenseManager.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                else
                    File.WriteAllText("LicenseManager.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));


            }
            }
            else
                MessageBox.Show("No Keys Found", "Syncfusion License Manager");
        }

        /// <summary>
        /// Rebuilds the list from GetAllKeys. An empty or null result shows the placeholder and
        /// disables Copy and Remove. Otherwise it selects the first key, which raises
        /// SelectedIndexChanged and so fills the details box.
        /// </summary>
        private void RefreshKeys()
        {
            listVwKeys.Items.Clear();
            values = licenseManager.GetAllKeys();

            if (values != null)
                foreach (string key in values)
                    listVwKeys.Items.Add(key);

            if (listVwKeys.Items.Count == 0)
            { 
                listVwKeys.Items.Add(NoKeysFound);
                btnCopyKeys.Enabled = false;
                btnRemove.Enabled = false;
            }
            else
            {
                btnCopyKeys.Enabled = true;
                btnRemove.Enabled = true;
                listVwKeys.SelectedIndex = 0;
            }
        }

        internal static void DisplayMessage(string message)
        {
            DisplayMessage(message, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Passes a null owner, so the box is not tied to a particular window; the caption is
        /// AppTitle.
        /// </summary>
        internal static void DisplayMessage(string message, MessageBoxIcon icon)
        {
            MessageBox.Show(null, message, AppTitle, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Only ApplicationException and its subclasses show their own message; any other exception
        /// type gets fixed generic text.
        /// </summary>
        internal static void DisplayException(Exception ex)
        {
            string errorMessage = string.Empty;

            if (ex is ApplicationException)
                errorMessage = string.Format("Error: {0}", ex.Message);
            else
                errorMessage = "An unknown error occured when performing the requested operation";
            MessageBox.Show(null, errorMessage, AppTitle, MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
        /// <summary>
        /// Shows generic text only; the exception itself is neither displayed nor logged.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            DisplayMessage("An error occured when performing the requested operation", MessageBoxIcon.Hand);
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // Closes a form whose constructor failed; the lines below still run in this call.
            if (toClose)
                Close();
            toolStripStatusLabel1.Text = "Ready";
            timer1.Start();
        }

        /// <summary>
        /// Fires every 10 seconds from load onward and resets the status to "Ready", so a message
        /// such as "Key Removed." may show for less than 10 seconds.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "Ready";
        }
    }
}
