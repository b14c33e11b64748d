/*
 * Hosts a web browser control that shows local HTML pages from the registry working directory and
 * handles clicks on those pages through the control's older event interface. The constructor loads
 * the get, set and actions XML files into one shared Database. FrameBeforeNavigate passes each
 * frame URL that has a query to PreProcessPageInfo. That method reads the target and source page
 * names into m_PageM and then saves page state, opens an XML file, builds a package or browses for
 * a file. When a frame whose URL contains "_content.htm" finishes loading, PostProcessPageInfo
 * fills that page from the Database, using the PageTo value stored by the last PreProcessPageInfo.
 * m_XmlM.XmlFile is shared state, so every path sets it before the XmlM or MshtmlM call that reads
 * it.
 */
namespace Torritix.Joplin.Main
{
    using AxSHDocVw;
    using Torritix.Joplin.DB;
    using Torritix.Joplin.MshtmlManager;
    using Torritix.Joplin.PageManager;
    using Torritix.Joplin.RegistryManager;
    using Torritix.Joplin.XmlManager;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Implements SHDocVw.DWebBrowserEvents so the form can be registered as a sink on the
    /// control's connection point. Only FrameBeforeNavigate, NewWindow and FrameNavigateComplete
    /// have bodies; the other interface members are there to complete the interface.
    /// </summary>
    public class main : Form, SHDocVw.DWebBrowserEvents
    {
        /// <summary>
        /// The replacement pair applied to an opened XML file.
        /// </summary>
        private const string oldVal = "ischecked=\"1\"";
        /// <summary>
        /// ChangeValue swaps every literal occurrence of oldVal for this text, so every property in
        /// an opened file is unchecked before it is merged. Text that differs in spacing or quote
        /// style is not matched.
        /// </summary>
        private const string newVal = "ischecked=\"0\"";
        private AxWebBrowser axWebBrowser1;
        /// <summary>
        /// -1 means no sink is registered. InitializeIECOMObj replaces it with the cookie from
        /// Advise. Dispose unadvises only when the value differs from -1 and then resets it, so a
        /// second Dispose does not unadvise again.
        /// </summary>
        private int cookie = -1;
        private IContainer components = null;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MainMenu mainMenu1;
        /// <summary>
        /// The paths are relative to WorkingDir.
        /// </summary>
        private const string m_SetPropertyNodes = "root/command[@name='set']/property";
        /// <summary>
        /// OpenSaveFileDialog appends the registry file counter to this name, so with a counter of
        /// 3 the suggested file name is "DefaultPackage3".
        /// </summary>
        private const string m_DefPack = "DefaultPackage";
        /// <summary>
        /// CreatePackage runs this tool from WorkingDir + "client/bin", passing the -x, -f, -h and
        /// -a switches in one of several orders.
        /// </summary>
        private const string m_UpdateEXE = "update.exe";
        private const string m_StartUpPage = @"ui/index.htm";
        /// <summary>
        /// Loaded into the Database under the "get" table at startup and in RebuildDB. It also
        /// receives the get page state when no XML file has been opened.
        /// </summary>
        private const string m_XmlGetFile = @"ui/xmls/get.xml";
        /// <summary>
        /// Loaded under the "set" table. PostProcessPageInfo also points XmlM at this file before
        /// it fills either the get or the set page.
        /// </summary>
        private const string m_XmlSetFile = @"ui/xmls/set.xml";
        private const string m_XmlActionsFile = @"ui/xmls/actions.xml";
        /// <summary>
        /// CreateActionTxt writes a single "1" or "0" line here, and update.exe reads it through
        /// the -a switch. CreatePackage deletes it after every run, whether the run succeeded or
        /// failed.
        /// </summary>
        private const string m_ActionsTxtFile = @"ui/xmls/actions.txt";
        /// <summary>
        /// Connection point for DWebBrowserEvents. It is kept so Dispose can call Unadvise with the
        /// saved cookie.
        /// </summary>
        private UCOMIConnectionPoint icp;
        private Database m_DB;
        private OpenFileDialog openFileDialog1;
        private RegistryM m_RegistryM;
        private SaveFileDialog saveFileDialog1;
        private PageM m_PageM;
        private XmlM m_XmlM;
        private MshtmlM m_MshtmlM;

        /// <summary>
        /// The order matters here. InitializeComponent must create axWebBrowser1 before
        /// InitializeIECOMObj reads its COM object and before MshtmlM receives the control. InitReg
        /// must run before WorkingDir is used to build the three XML paths.
        /// </summary>
        public main()
        {
            this.InitializeComponent();
            this.InitializeIECOMObj();
            this.m_RegistryM = new RegistryM();
            this.m_RegistryM.Root = "HKLM";
            this.m_RegistryM.InitReg();
            this.m_DB = new Database();
            this.m_XmlM = new XmlM();
            this.m_MshtmlM = new MshtmlM(ref this.axWebBrowser1);
            this.m_PageM = new PageM();
            // XmlM is given the shared Database before the FillDB calls, so all three tables end
            // up in the same m_DB that the page handlers later read and count.
            this.m_XmlM.DB = this.m_DB;
            this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlGetFile;
            this.m_XmlM.FillDB("get");
            this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlSetFile;
            this.m_XmlM.FillDB("set");
            this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlActionsFile;
            this.m_XmlM.FillDB("actions");
            // After the three loads XmlFile is left empty. Every later path assigns it before it
            // is used.
            this.m_XmlM.XmlFile = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unadvise is called only while a sink is registered.
                if (-1 != this.cookie)
                {
                    this.icp.Unadvise(this.cookie);
                }
                this.cookie = -1;
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// PageInfo is the last URL path segment and always contains '?', for example
        /// "set.htm?from=get". Splitting it gives "set.htm" and "from=get", so PageTo becomes "set"
        /// and PageFrom becomes "get". Several branches set Cancel to true to stop the frame
        /// navigation. Any exception, including one from the MshtmlM or XmlM calls, is swallowed,
        /// and the navigation continues with whatever Cancel holds at that point.
        /// </summary>
        private void PreProcessPageInfo(string PageInfo, ref bool Cancel)
        {
            try
            {
                string[] info = PageInfo.Split(new char[] { '?' });
                // String.Split returns at least one element for any input, so this check holds for
                // every PageInfo.
                if (0 < info.Length)
                {
                    string toInfo = info[info.GetLowerBound(0)];
                    // The first and last pieces are used. For "a.htm?x?from=get" the middle "x" is
                    // ignored.
                    string fromInfo = info[info.GetUpperBound(0)];
                    int indexOfDot = toInfo.IndexOf('.');
                    // With no '=' this is -1, so Substring(0) keeps the whole text: "a.htm?get"
                    // gives PageFrom "get".
                    int indexOfEqualSign = fromInfo.IndexOf('=');
                    // "set.htm" gives "set". A name without '.' makes indexOfDot -1, the call
                    // throws, and the catch below ends the handler.
                    this.m_PageM.PageTo = toInfo.Substring(0, indexOfDot);
                    this.m_PageM.PageFrom = fromInfo.Substring(indexOfEqualSign + 1);
                    // PageFrom chooses the work. "get", "set" and "actions" save the state of the
                    // page being left. "of", "cp", "bf", "bd" and "bhdd" are commands. Any other
                    // value does nothing, and the navigation goes ahead.
                    switch (this.m_PageM.PageFrom.ToLower())
                    {
                        case "get":
                            // MaxElems counts the rows the get page shows: for example, 5 get rows
                            // + 2 boothdd + 3 bootdevice gives 10.
                            this.m_MshtmlM.MaxElems = (this.m_DB.Count("get") + this.m_DB.Count("boothdd")) + this.m_DB.Count("bootdevice");
                            // After an XML file has been opened through "of", the state is saved
                            // to that file with false. Otherwise it is saved to the default
                            // get.xml with true.
                            if (this.m_PageM.OpenXmlResult != "")
                            {
                                this.m_XmlM.XmlFile = this.m_PageM.OpenXmlResult;
                                this.m_MshtmlM.SaveGetPageState(this.m_DB, this.m_XmlM, false);
                            }
                            else
                            {
                                this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlGetFile;
                                this.m_MshtmlM.SaveGetPageState(this.m_DB, this.m_XmlM, true);
                            }
                            break;

                        case "set":
                            this.m_MshtmlM.MaxElems = (this.m_DB.Count("set") + this.m_DB.Count("boothdd")) + this.m_DB.Count("bootdevice");
                            if (this.m_PageM.OpenXmlResult != "")
                            {
                                this.m_XmlM.XmlFile = this.m_PageM.OpenXmlResult;
                                this.m_MshtmlM.SaveSetPageState(this.m_DB, this.m_XmlM, false);
                            }
                            else
                            {
                                this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlSetFile;
                                this.m_MshtmlM.SaveSetPageState(this.m_DB, this.m_XmlM, true);
                            }
                            break;

                        case "actions":
                            this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlActionsFile;
                            // The actions page counts only its own table. The boot tables are not
                            // added here.
                            this.m_MshtmlM.MaxElems = this.m_DB.Count("actions");
                            this.m_MshtmlM.SaveActionsPageState(this.m_DB);
                            break;

                        // Opens an XML file. On a chosen path the file's checked flags are cleared
                        // on disk, get and set are reloaded from the default files, and UpdateDB
                        // then applies the opened file on top. The path stays in OpenXmlResult, so
                        // later get/set saves go to that file.
                        case "of":
                            this.m_PageM.OpenXmlResult = this.OpenOpenFileDialog();
                            if (this.m_PageM.OpenXmlResult != "")
                            {
                                this.ChangeValue(this.m_PageM.OpenXmlResult, oldVal, newVal);
                                this.RebuildDB();
                                this.m_XmlM.XmlFile = this.m_PageM.OpenXmlResult;
                                this.m_XmlM.UpdateDB();
                            }
                            else
                            {
                                // When the dialog is dismissed, OpenXmlResult has been set to ""
                                // and the navigation is allowed to go on.
                                Cancel = false;
                            }
                            return;

                        // Builds a package for the page named in PageTo. That page's state is
                        // saved first, so the checks and CreateXml below see the latest
                        // checkboxes.
                        case "cp":
                            switch (this.m_PageM.PageTo.ToLower())
                            {
                                case "get":
                                    // Mirrors the "get" case above, with the test written the
                                    // other way round.
                                    this.m_MshtmlM.MaxElems = (this.m_DB.Count("get") + this.m_DB.Count("boothdd")) + this.m_DB.Count("bootdevice");
                                    if (this.m_PageM.OpenXmlResult == "")
                                    {
                                        this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlGetFile;
                                        this.m_MshtmlM.SaveGetPageState(this.m_DB, this.m_XmlM, true);
                                    }
                                    else
                                    {
                                        this.m_XmlM.XmlFile = this.m_PageM.OpenXmlResult;
                                        this.m_MshtmlM.SaveGetPageState(this.m_DB, this.m_XmlM, false);
                                    }
                                    break;

                                case "set":
                                    this.m_MshtmlM.MaxElems = (this.m_DB.Count("set") + this.m_DB.Count("boothdd")) + this.m_DB.Count("bootdevice");
                                    if (this.m_PageM.OpenXmlResult == "")
                                    {
                                        this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlSetFile;
                                        this.m_MshtmlM.SaveSetPageState(this.m_DB, this.m_XmlM, true);
                                    }
                                    else
                                    {
                                        this.m_XmlM.XmlFile = this.m_PageM.OpenXmlResult;
                                        this.m_MshtmlM.SaveSetPageState(this.m_DB, this.m_XmlM, false);
                                    }
                                    break;

                                case "actions":
                                    this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlActionsFile;
                                    this.m_MshtmlM.MaxElems = this.m_DB.Count("actions");
                                    this.m_MshtmlM.SaveActionsPageState(this.m_DB);
                                    break;
                            }
                            // For a get or set package, one checked property in either the get
                            // table or the set table is enough. For example, nothing checked in
                            // get but one checked in set passes. An actions package needs a
                            // checked property in actions itself.
                            if (((this.m_PageM.PageTo.ToLower() == "get") || (this.m_PageM.PageTo.ToLower() == "set")) && (!this.m_MshtmlM.IsAnyPropChecked("get", this.m_DB) && !this.m_MshtmlM.IsAnyPropChecked("set", this.m_DB)))
                            {
                                MessageBox.Show("Please check at least one property.", "No property checked", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                // Stopping the navigation keeps the user on the current page to
                                // fix the selection.
                                Cancel = true;
                            }
                            else if ((this.m_PageM.PageTo.ToLower() == "actions") && !this.m_MshtmlM.IsAnyPropChecked("actions", this.m_DB))
                            {
                                MessageBox.Show("Please check at least one property.", "No property checked", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                Cancel = true;
                            }
                            else
                            {
                                // Returns "" when the dialog is dismissed. In that case the
                                // navigation is cancelled and no package is built.
                                this.m_PageM.PackageFile = this.OpenSaveFileDialog();
                                if (this.m_PageM.PackageFile != "")
                                {
                                    string packageFileName = "";
                                    this.m_MshtmlM.PackagePath = this.m_PageM.PackageFile;
                                    // CreateXml returns the path of the command XML and, through
                                    // packageFileName, a file name that CreatePackage uses for
                                    // actions packages. The success message appears only if that
                                    // XML exists and every update.exe step succeeds. CreatePackage
                                    // shows its own failure messages.
                                    this.m_PageM.CommandXml = this.m_MshtmlM.CreateXml(this.m_PageM.PageTo, this.m_DB, this.m_RegistryM, out packageFileName);
                                    if (File.Exists(this.m_PageM.CommandXml) && this.CreatePackage(packageFileName))
                                    {
                                        MessageBox.Show("Package was successfully created.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                }
                                else
                                {
                                    // When a path was chosen, Cancel stays as passed in, whether
                                    // or not the package was built.
                                    Cancel = true;
                                }
                            }
                            return;

                        // Always stops the navigation. The chosen .hdr or .exe path is handed to
                        // InsertFEH, and a dismissed dialog leaves the page unchanged.
                        case "bf":
                            Cancel = true;
                            this.m_PageM.BrowseActionsFile = this.OpenActionFileDialog();
                            if (this.m_PageM.BrowseActionsFile != "")
                            {
                                this.m_MshtmlM.InsertFEH(this.m_PageM.BrowseActionsFile);
                            }
                            break;

                        // Both commands stop the navigation and pass the two page names from the
                        // query to Correspond together with the Database.
                        case "bd":
                        case "bhdd":
                            Cancel = true;
                            this.m_MshtmlM.Correspond(this.m_PageM.PageTo, this.m_PageM.PageFrom, this.m_DB);
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops and refills only the get and set tables from the default files. The actions,
        /// boothdd and bootdevice tables are left as they are. On return XmlFile still points at
        /// set.xml, and the "of" caller replaces it with the opened file.
        /// </summary>
        private void RebuildDB()
        {
            this.m_DB.Drop("get");
            this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlGetFile;
            this.m_XmlM.FillDB("get");
            this.m_DB.Drop("set");
            this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlSetFile;
            this.m_XmlM.FillDB("set");
        }

        /// <summary>
        /// Runs after a content frame finishes loading and fills it from the Database, using PageTo
        /// from the preceding PreProcessPageInfo. Exceptions are swallowed, so a failed fill leaves
        /// the page as loaded.
        /// </summary>
        private void PostProcessPageInfo()
        {
            try
            {
                // Set before the switch, so the get and set pages are both populated with XmlM
                // pointing at set.xml. The actions case does not pass XmlM.
                this.m_XmlM.XmlFile = this.m_RegistryM.WorkingDir + m_XmlSetFile;
                switch (this.m_PageM.PageTo.ToLower())
                {
                    case "get":
                        this.m_MshtmlM.MaxElems = (this.m_DB.Count("get") + this.m_DB.Count("boothdd")) + this.m_DB.Count("bootdevice");
                        this.m_MshtmlM.PopulateGetPage(this.m_DB, this.m_XmlM);
                        break;

                    case "set":
                        this.m_MshtmlM.MaxElems = (this.m_DB.Count("set") + this.m_DB.Count("boothdd")) + this.m_DB.Count("bootdevice");
                        this.m_MshtmlM.PopulateSetPage(this.m_DB, this.m_XmlM);
                        break;

                    case "actions":
                        this.m_MshtmlM.MaxElems = this.m_DB.Count("actions");
                        this.m_MshtmlM.PopulateActionsPage(this.m_DB);
                        break;
                }
            }
            catch
            {
            }
        }

        private string GetPageInfo(string url)
        {
            try
            {
                if (url.IndexOf('?') > -1)
                {
                    string[] info = url.Split(new char[] { '/' });
                    if (0 < info.Length)
                    {
                        return info[info.GetUpperBound(0)];
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Builds the browser control from its saved OcxState resource, docks it over the whole
        /// client area, and adds a Help menu whose Content and About items open the help index and
        /// the about dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(main));
            this.axWebBrowser1 = new AxWebBrowser();
            this.saveFileDialog1 = new SaveFileDialog();
            this.openFileDialog1 = new OpenFileDialog();
            this.mainMenu1 = new MainMenu();
            this.menuItem1 = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.menuItem3 = new MenuItem();
            this.axWebBrowser1.BeginInit();
            this.SuspendLayout();
            this.axWebBrowser1.Dock = DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new Point(0, 0);
            this.axWebBrowser1.OcxState = (AxHost.State)resources.GetObject("axWebBrowser1.OcxState");
            this.axWebBrowser1.Size = new Size(1016, 713);
            this.axWebBrowser1.TabIndex = 1;
            this.axWebBrowser1.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(this.axWebBrowser1_NavigateComplete2);
            this.axWebBrowser1.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(this.DocumentComplete);
            this.saveFileDialog1.FileName = "doc1";
            this.mainMenu1.MenuItems.AddRange(new MenuItem[] { this.menuItem1 });
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new MenuItem[] { this.menuItem2, this.menuItem3 });
            this.menuItem1.Text = "&Help";
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "&Content";
            this.menuItem2.Click += new EventHandler(this.menuItem2_Click);
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "&About";
            this.menuItem3.Click += new EventHandler(this.menuItem3_Click);
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(1016, 713);
            this.Controls.Add(this.axWebBrowser1);
            this.Icon = (Icon) resources.GetObject("$this.Icon");
            this.Menu = this.mainMenu1;
            this.Name = "main";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Torritix Client Configuration Utility";
            this.Load += new EventHandler(this.main_Load);
            this.axWebBrowser1.EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Hosting an ActiveX control such as the web browser requires a single-threaded apartment
        /// on the UI thread.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.Run(new main());
        }

        /// <summary>
        /// Casts the control's COM object to a connection point container and finds the point for
        /// the DWebBrowserEvents interface by its GUID. It then registers this form as the sink and
        /// stores the returned cookie for Dispose.
        /// </summary>
        private void InitializeIECOMObj()
        {
            UCOMIConnectionPointContainer icpc = (UCOMIConnectionPointContainer) this.axWebBrowser1.GetOcx();
            Guid guid = typeof(SHDocVw.DWebBrowserEvents).GUID;
            icpc.FindConnectionPoint(ref guid, out this.icp);
            this.icp.Advise(this, out this.cookie);
        }

        /// <summary>
        /// Navigates to WorkingDir + "ui/index.htm", passing null for every optional argument. If
        /// Navigate throws, for example because WorkingDir is wrong, a reinstall message is shown
        /// instead.
        /// </summary>
        private void main_Load(object sender, EventArgs e)
        {
            try
            {
                object Flags = null;
                string URL = this.m_RegistryM.WorkingDir + m_StartUpPage;
                this.axWebBrowser1.Navigate(URL, ref Flags, ref Flags, ref Flags, ref Flags);
            }
            catch
            {
                MessageBox.Show("Unable to load Torritix Client Configuration Utility.\nPlease reinstall the application.", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// GetFileCtr is called before FileCounter is read for the suggested name. UpdateFileCtr
        /// runs only when the dialog returns OK, so a dismissed dialog does not use up a counter
        /// value. It returns the chosen path or "".
        /// </summary>
        private string OpenSaveFileDialog()
        {
            this.m_RegistryM.GetFileCtr();
            this.saveFileDialog1.Title = "Save package output file...";
            this.saveFileDialog1.InitialDirectory = this.m_RegistryM.WorkingDir + @"client/packages/";
            this.saveFileDialog1.Filter = "EXE Files (*.exe)|*.exe";
            this.saveFileDialog1.FileName = m_DefPack + this.m_RegistryM.FileCounter;
            if ((DialogResult.OK == this.saveFileDialog1.ShowDialog()) && (this.saveFileDialog1.ValidateNames && this.saveFileDialog1.CheckPathExists))
            {
                this.m_RegistryM.UpdateFileCtr();
                return this.saveFileDialog1.FileName;
            }
            return "";
        }

        /// <summary>
        /// Starts in the packages folder and shows only .xml files. It returns the chosen path or
        /// "".
        /// </summary>
        private string OpenOpenFileDialog()
        {
            this.openFileDialog1.Title = "Open XML output file...";
            this.openFileDialog1.InitialDirectory = this.m_RegistryM.WorkingDir + @"client/packages/";
            this.openFileDialog1.Filter = "XML Files (*.xml)|*.xml";
            if ((DialogResult.OK == this.openFileDialog1.ShowDialog()) && (this.openFileDialog1.ValidateNames && this.openFileDialog1.CheckPathExists))
            {
                return this.openFileDialog1.FileName;
            }
            return "";
        }

        /// <summary>
        /// Shares openFileDialog1 with OpenOpenFileDialog. Title, start folder and filter are set
        /// again on each call, so the other dialog's settings do not carry over. It returns the
        /// chosen .hdr or .exe path or "".
        /// </summary>
        private string OpenActionFileDialog()
        {
            this.openFileDialog1.Title = "Open Flash BIOS file...";
            this.openFileDialog1.InitialDirectory = @"C:\";
            this.openFileDialog1.Filter = ".hdr (*.hdr) or .exe (*.exe)|*.hdr;*.exe";
            if ((DialogResult.OK == this.openFileDialog1.ShowDialog()) && (this.openFileDialog1.ValidateNames && this.openFileDialog1.CheckPathExists))
            {
                return this.openFileDialog1.FileName;
            }
            return "";
        }

        /// <summary>
        /// Runs update.exe in WorkingDir + "client/bin" as a chain of steps, waiting for each one
        /// to exit. A nonzero exit code stops the chain, shows a failure message and deletes the
        /// command XML and actions.txt. When every step succeeds, setup.exe is copied over
        /// PackageFile, the temporary files are deleted and true is returned. For get/set the order
        /// is -x, -f fe.exe, -h fh.hdr, -a. For actions, fn decides the order.
        /// </summary>
        private bool CreatePackage(string fn)
        {
            // Written first so the -a step finds it. It is written even when PageTo matches
            // neither branch below, and then the method returns false.
            this.CreateActionTxt();
            bool status = false;
            string currentDir = "";
            string processPath = "";
            string processArgs = "";
            Process myProcess = null;
            // Saved so that each branch can restore the process working directory after changing
            // it to client/bin.
            currentDir = Directory.GetCurrentDirectory();
            if (this.m_PageM.PageTo.ToLower() == "actions")
            {
                processPath = this.m_RegistryM.WorkingDir + @"client/bin/" + m_UpdateEXE;
                processArgs = "-x \"" + this.m_PageM.CommandXml + "\"";
                Directory.SetCurrentDirectory(this.m_RegistryM.WorkingDir + @"client/bin");
                try
                {
                    myProcess = Process.Start(processPath, processArgs);
                    // The wait spins on the UI thread, so the window does not respond until
                    // update.exe exits.
                    while (!myProcess.HasExited)
                    {
                        Thread.SpinWait(100);
                    }
                }
                catch
                {
                }
                // myProcess stays null when Process.Start throws before assigning it, and that
                // case is reported as a failure like a nonzero exit code.
                if ((myProcess == null) || (myProcess.ExitCode != 0))
                {
                    MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    try
                    {
                        File.Delete(this.m_PageM.CommandXml);
                        File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                    }
                    catch
                    {
                    }
                }
                else if (fn != "")
                {
                    // "exe" is tested before "hdr", so a name that contains both, such as
                    // "a.exe.hdr", takes this branch. A non-empty fn that contains neither ends
                    // the chain after -x, with no message and status false.
                    if (-1 < fn.ToLower().IndexOf("exe"))
                    {
                        // The packages file named by fn replaces the default fe.exe in the -f
                        // step. The default fh.hdr is used for -h.
                        processArgs = "-f \"" + this.m_RegistryM.WorkingDir + @"client/packages/" + fn + "\"";
                        try
                        {
                            myProcess = Process.Start(processPath, processArgs);
                            while (!myProcess.HasExited)
                            {
                                Thread.SpinWait(100);
                            }
                        }
                        catch
                        {
                        }
                        if (myProcess.ExitCode != 0)
                        {
                            MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            try
                            {
                                File.Delete(this.m_PageM.CommandXml);
                                File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            processArgs = "-h \"" + this.m_RegistryM.WorkingDir + @"client/bin/fh.hdr" + "\"";
                            try
                            {
                                myProcess = Process.Start(processPath, processArgs);
                                while (!myProcess.HasExited)
                                {
                                    Thread.SpinWait(100);
                                }
                            }
                            catch
                            {
                            }
                            if (myProcess.ExitCode != 0)
                            {
                                MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                try
                                {
                                    File.Delete(this.m_PageM.CommandXml);
                                    File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                processArgs = "-a \"" + this.m_RegistryM.WorkingDir + m_ActionsTxtFile + "\"";
                                try
                                {
                                    myProcess = Process.Start(processPath, processArgs);
                                    while (!myProcess.HasExited)
                                    {
                                        Thread.SpinWait(100);
                                    }
                                }
                                catch
                                {
                                }
                                if (myProcess.ExitCode != 0)
                                {
                                    MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    try
                                    {
                                        File.Delete(this.m_PageM.CommandXml);
                                        File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Overwrites any file already at PackageFile. The input
                                        // file fn in the packages folder is deleted afterwards,
                                        // because its content has been passed to update.exe.
                                        File.Copy(this.m_RegistryM.WorkingDir + @"client/bin/setup.exe", this.m_PageM.PackageFile, true);
                                        File.Delete(this.m_PageM.CommandXml);
                                        File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                        if (fn != "")
                                        {
                                            File.Delete(this.m_RegistryM.WorkingDir + @"client/packages/" + fn);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    status = true;
                                }
                            }
                        }
                    }
                    else if (-1 < fn.ToLower().IndexOf("hdr"))
                    {
                        // An "hdr" name swaps the order: the packages file goes to -h first, then
                        // the default fe.exe goes to -f, then -a.
                        processArgs = "-h \"" + this.m_RegistryM.WorkingDir + @"client/packages/" + fn + "\"";
                        try
                        {
                            myProcess = Process.Start(processPath, processArgs);
                            while (!myProcess.HasExited)
                            {
                                Thread.SpinWait(100);
                            }

                        }
                        catch
                        {
                        }
                        if (myProcess.ExitCode != 0)
                        {
                            MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            try
                            {
                                File.Delete(this.m_PageM.CommandXml);
                                File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            processArgs = "-f \"" + this.m_RegistryM.WorkingDir + @"client/bin/fe.exe" + "\"";
                            try
                            {
                                myProcess = Process.Start(processPath, processArgs);
                                while (!myProcess.HasExited)
                                {
                                    Thread.SpinWait(100);
                                }
                            }
                            catch
                            {
                            }
                            if (myProcess.ExitCode != 0)
                            {
                                MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                try
                                {
                                    File.Delete(this.m_PageM.CommandXml);
                                    File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                processArgs = "-a \"" + this.m_RegistryM.WorkingDir + m_ActionsTxtFile + "\"";
                                try
                                {
                                    myProcess = Process.Start(processPath, processArgs);
                                    while (!myProcess.HasExited)
                                    {
                                        Thread.SpinWait(100);
                                    }
                                }
                                catch
                                {
                                }
                                if (myProcess.ExitCode != 0)
                                {
                                    MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    try
                                    {
                                        File.Delete(this.m_PageM.CommandXml);
                                        File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                    }
                                    catch
                                    {
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        File.Copy(this.m_RegistryM.WorkingDir + @"client/bin/setup.exe", this.m_PageM.PackageFile, true);
                                        File.Delete(this.m_PageM.CommandXml);
                                        File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                        if (fn != "")
                                        {
                                            File.Delete(this.m_RegistryM.WorkingDir + @"client/packages/" + fn);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    status = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With an empty fn, an actions package uses the same defaults and order as
                    // get/set: -f fe.exe, -h fh.hdr, -a.
                    processArgs = "-f \"" + this.m_RegistryM.WorkingDir + @"client/bin/fe.exe" + "\"";
                    try
                    {
                        myProcess = Process.Start(processPath, processArgs);
                        while (!myProcess.HasExited)
                        {
                            Thread.SpinWait(100);
                        }
                    }
                    catch
                    {
                    }
                    if (myProcess.ExitCode != 0)
                    {
                        MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        try
                        {
                            File.Delete(this.m_PageM.CommandXml);
                            File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        processArgs = "-h \"" + this.m_RegistryM.WorkingDir + @"client/bin/fh.hdr" + "\"";
                        try
                        {
                            myProcess = Process.Start(processPath, processArgs);
                            while (!myProcess.HasExited)
                            {
                                Thread.SpinWait(100);
                            }
                        }
                        catch
                        {
                        }
                        if (myProcess.ExitCode != 0)
                        {
                            MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            try
                            {
                                File.Delete(this.m_PageM.CommandXml);
                                File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            processArgs = "-a \"" + this.m_RegistryM.WorkingDir + m_ActionsTxtFile + "\"";
                            try
                            {
                                myProcess = Process.Start(processPath, processArgs);
                                while (!myProcess.HasExited)
                                {
                                    Thread.SpinWait(100);
                                }
                            }
                            catch
                            {
                            }
                            if (myProcess.ExitCode != 0)
                            {
                                MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                try
                                {
                                    File.Delete(this.m_PageM.CommandXml);
                                    File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                try
                                {
                                    File.Copy(this.m_RegistryM.WorkingDir + @"client/bin/setup.exe", this.m_PageM.PackageFile, true);
                                    File.Delete(this.m_PageM.CommandXml);
                                    File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                }
                                catch
                                {
                                }
                                status = true;
                            }
                        }
                    }
                }
                // Restores the working directory that was saved before the actions branch changed
                // it.
                Directory.SetCurrentDirectory(currentDir);
            }
            else if ((this.m_PageM.PageTo.ToLower() == "get") || (this.m_PageM.PageTo.ToLower() == "set"))
            {
                // The get/set branch changes directory before building the path and arguments.
                // Both paths are absolute, so the order makes no difference to the result.
                Directory.SetCurrentDirectory(this.m_RegistryM.WorkingDir + @"client/bin");
                processPath = this.m_RegistryM.WorkingDir + @"client/bin/" + m_UpdateEXE;
                processArgs = "-x \"" + this.m_PageM.CommandXml + "\"";
                try
                {
                    myProcess = Process.Start(processPath, processArgs);
                    while (!myProcess.HasExited)
                    {
                        Thread.SpinWait(100);
                    }
                }
                catch
                {
                }
                if ((myProcess == null) || (myProcess.ExitCode != 0))
                {
                    MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    try
                    {
                        File.Delete(this.m_PageM.CommandXml);
                        File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    processArgs = "-f \"" + this.m_RegistryM.WorkingDir + @"client/bin/fe.exe" + "\"";
                    try
                    {
                        myProcess = Process.Start(processPath, processArgs);
                        while (!myProcess.HasExited)
                        {
                            Thread.SpinWait(100);
                        }
                    }
                    catch
                    {
                    }
                    if (myProcess.ExitCode != 0)
                    {
                        MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        try
                        {
                            File.Delete(this.m_PageM.CommandXml);
                            File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        processArgs = "-h \"" + this.m_RegistryM.WorkingDir + @"client/bin/fh.hdr" + "\"";
                        try
                        {
                            myProcess = Process.Start(processPath, processArgs);
                            while (!myProcess.HasExited)
                            {
                                Thread.SpinWait(100);
                            }
                        }
                        catch
                        {
                        }
                        if (myProcess.ExitCode != 0)
                        {
                            MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            try
                            {
                                File.Delete(this.m_PageM.CommandXml);
                                File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            processArgs = "-a \"" + this.m_RegistryM.WorkingDir + m_ActionsTxtFile + "\"";
                            try
                            {
                                myProcess = Process.Start(processPath, processArgs);
                                while (!myProcess.HasExited)
                                {
                                    Thread.SpinWait(100);
                                }
                            }
                            catch
                            {
                            }
                            if (myProcess.ExitCode != 0)
                            {
                                MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                try
                                {
                                    File.Delete(this.m_PageM.CommandXml);
                                    File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                try
                                {
                                    File.Copy(this.m_RegistryM.WorkingDir + @"client/bin/setup.exe", this.m_PageM.PackageFile, true);
                                    File.Delete(this.m_PageM.CommandXml);
                                    File.Delete(this.m_RegistryM.WorkingDir + m_ActionsTxtFile);
                                }
                                catch
                                {
                                }
                                status = true;
                            }
                        }
                    }
                }
                // Restores the directory saved at the top. If PageTo is neither actions nor
                // get/set, the directory is never changed.
                Directory.SetCurrentDirectory(currentDir);
            }
            return status;
        }

        /// <summary>
        /// Overwrites actions.txt with one line: "1" when PageTo contains "actions" in any letter
        /// case, such as "Actions", and "0" for get or set.
        /// </summary>
        private void CreateActionTxt()
        {
            using (StreamWriter f = new StreamWriter(this.m_RegistryM.WorkingDir + m_ActionsTxtFile))
            {
                if (-1 < this.m_PageM.PageTo.ToLower().IndexOf("actions"))
                {
                    f.WriteLine("1");
                }
                else
                {
                    f.WriteLine("0");
                }
            }
        }

        /// <summary>
        /// Reads the whole file, replaces every literal occurrence of oldVal, and writes the result
        /// back over the same file. The oldVal and newVal parameters hide the class constants of
        /// the same names, and the caller passes those constants.
        /// </summary>
        private void ChangeValue(string file, string oldVal, string newVal)
        {
            // The encoding is taken from the byte order mark (UTF-8 without one) and written back
            // the same, so no character is lost.
            StreamReader reader = new StreamReader(File.OpenRead(file), new UTF8Encoding(false), true);
            reader.BaseStream.Seek(0L, SeekOrigin.Begin);
            string content = reader.ReadToEnd().Replace(oldVal, newVal);
            // CurrentEncoding is read only after ReadToEnd, because StreamReader settles the
            // encoding from the byte order mark on the first read.
            Encoding encoding = reader.CurrentEncoding;
            reader.Close();
            StreamWriter sr = new StreamWriter(file, false, encoding);
            sr.Write(content);
            sr.Close();
        }

        /// <summary>
        /// Opens the about dialog modally and passes it the RegistryM instance.
        /// </summary>
        private void menuItem3_Click(object sender, EventArgs e)
        {
            about abt = new about(this.m_RegistryM);
            abt.ShowDialog();
        }

        /// <summary>
        /// Calls the NewWindow handler directly to open the help index page in a "_blank" target.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            string URL = this.m_RegistryM.WorkingDir + @"ui/htms/index.htm";
            object Flags = null;
            bool Processed = true;
            this.NewWindow(URL, 0, "", ref Flags, "", ref Processed);
        }

        #region DWebBrowserEvents Members

        public void CommandStateChange(int Command, bool Enable)
        {
        }

        public void Quit(ref bool Cancel)
        {
        }

        public void ProgressChange(int Progress, int ProgressMax)
        {
        }

        public void StatusTextChange(string Text)
        {
        }

        #endregion

        private void axWebBrowser1_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
        {
        }

        #region DWebBrowserEvents Members

        public void WindowActivate()
        {
        }

        public void DownloadBegin()
        {
        }

        public void DownloadComplete()
        {
        }

        public void WindowMove()
        {
        }

        public void WindowResize()
        {
        }

        public void BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
        {
        }

        public void PropertyChange(string Property)
        {
        }

        public void NavigateComplete(string URL)
        {
        }

        /// <summary>
        /// Called for navigations inside frames. DoEvents handles pending window messages before
        /// the work starts. Only URLs with a query are passed to PreProcessPageInfo, and any Cancel
        /// it sets stops this navigation.
        /// </summary>
        public void FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
        {
            Application.DoEvents();
            string PageInfo = this.GetPageInfo(URL);
            if (PageInfo != "")
            {
                this.PreProcessPageInfo(PageInfo, ref Cancel);
            }
        }

        /// <summary>
        /// Ignores every argument except URL and navigates the control to it with "_blank" as the
        /// target frame. Processed is left unchanged.
        /// </summary>
        public void NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
        {
            object Flags1 = null;
            object TargetFrameName1 = "_blank";
            this.axWebBrowser1.Navigate(URL, ref Flags1, ref TargetFrameName1, ref Flags1, ref Flags1);
        }

        public void FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
        {
        }

        public void TitleChange(string Text)
        {
        }

        private void DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
        }

        /// <summary>
        /// Matches any frame URL containing "_content.htm" in any letter case, such as
        /// "ui/get_content.htm". The page is filled after pending messages are processed, using
        /// PageTo from the last query that was handled.
        /// </summary>
        public void FrameNavigateComplete(string URL)
        {
            if (URL.ToLower().IndexOf("_content.htm") > -1)
            {
                Application.DoEvents();
                this.PostProcessPageInfo();
            }
        }

        #endregion
    }
}
