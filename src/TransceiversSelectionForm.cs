/*
 * Lists the remote applications whose type contains "BeamFormer", shows which one is the active
 * data source for applicationType, and lets the user log in, log out and choose a new active
 * source. AcquireServices fetches the two managers, NotifyActivating fills the list, registers
 * this form as observer and starts browsing, and ReleaseServices undoes all of that. Selecting a
 * row sets currentRemoteApplication and applicationType and rereads activeTransceiver.
 * AcceptChanges logs out the old source and starts a login on the new one. The new source is
 * stored in the data source manager only when NotifyOperationFinished sees the matching
 * loginOperationID succeed; the IDs go back to 0 when an operation ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Utility;

namespace Lornevia.RemotingServices.RemoteClientMMI
{
	/// <summary>
	/// Dialog for selecting a transceiver
	/// </summary>
    public class TransceiversSelectionForm : BaseForm, IRemoteApplicationObserver2, IRemoteApplicationObserver, IAsyncOperationSink, IDataSourceObserver2, IDataSourceObserver
    {
        /// <summary>
        /// Application remote service, used for connecting/diconnecting
        /// to other applications
        /// </summary>
        private IRemoteApplicationManager remoteApplicationManager;

        /// <summary>
        /// Active transceiver (remote application): the active data source of applicationType
        /// </summary>
        private IRemoteApplication activeTransceiver;

        /// <summary>
        /// Data source manager, used to get and set dta sources
        /// </summary>
        private DataSourceManager dataSourceManager;

        /// <summary>
        /// ID of operation in progress when logging in
        /// </summary>
        private int loginOperationID;

        /// <summary>
        /// ID of operation in progress when logging out
        /// </summary>
        private int logoutOperationID;

        /// <summary>
        /// Currently shown remote application
        /// </summary>
        private IRemoteApplication currentRemoteApplication;

        /// <summary>
        /// Type of remote application we are searching for
        /// </summary>
        private string applicationType = ShhBeamFormerApplicationType;


        /// <summary>
        /// C'tor
        /// </summary>
        public TransceiversSelectionForm()
        {
            // Builds the controls first; the service fields stay null until AcquireServices runs.
            InitializeComponent();

            HelpId = "mbs_para_transceiver_selection.html";
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here, and it holds timer1 because the timer
            // was created with it; the service references are dropped in ReleaseServices instead.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Propety to get or set application type. Should be called before the dialog is shown.
        /// </summary>
        public string ApplicationType
        {
            get { return applicationType; }
            // The value is read when NotifyActivating registers the observer, and selecting a row
            // overwrites this field with that row's type.
            set { applicationType = value; }
        }


        #region Windows generated

        /// <summary>
        /// The column order matters: UpdateListViewEntry writes SubItems[5], the sixth column,
        /// which PopulateListView fills with the logged-in yes/no text.
        /// </summary>
        private System.Windows.Forms.ListView listViewTransceivers;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonLogout;
        private System.Windows.Forms.Button buttonLogin;
        private System.Windows.Forms.Label labelStatusInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelIP;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Method required to support the Form Designer supported.
        /// </summary>
        /// <remarks>Do not use the code editor to modify the contents of this method.</remarks>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransceiversSelectionForm));
            this.listViewTransceivers = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonLogout = new System.Windows.Forms.Button();
            this.buttonLogin = new System.Windows.Forms.Button();
            this.labelStatusInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelIP = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonHelp
            // 
            resources.ApplyResources(this.ButtonHelp, "ButtonHelp");
            // 
            // ButtonCancel
            // 
            resources.ApplyResources(this.ButtonCancel, "ButtonCancel");
            // 
            // ButtonApply
            // 
            resources.ApplyResources(this.ButtonApply, "ButtonApply");
            // 
            // ButtonOk
            // 
            resources.ApplyResources(this.ButtonOk, "ButtonOk");
            // 
            // listViewTransceivers
            // 
            resources.ApplyResources(this.listViewTransceivers, "listViewTransceivers");
            this.listViewTransceivers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.listViewTransceivers.FullRowSelect = true;
            this.listViewTransceivers.HideSelection = false;
            this.listViewTransceivers.MultiSelect = false;
            this.listViewTransceivers.Name = "listViewTransceivers";
            this.listViewTransceivers.UseCompatibleStateImageBehavior = false;
            this.listViewTransceivers.View = System.Windows.Forms.View.Details;
            this.listViewTransceivers.SelectedIndexChanged += new System.EventHandler(this.listViewTransceivers_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonLogout
            // 
            resources.ApplyResources(this.buttonLogout, "buttonLogout");
            this.buttonLogout.Name = "buttonLogout";
            this.buttonLogout.Click += new System.EventHandler(this.buttonLogout_Click);
            // 
            // buttonLogin
            // 
            resources.ApplyResources(this.buttonLogin, "buttonLogin");
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Click += new System.EventHandler(this.buttonLogin_Click);
            // 
            // labelStatusInfo
            // 
            resources.ApplyResources(this.labelStatusInfo, "labelStatusInfo");
            this.labelStatusInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelStatusInfo.Name = "labelStatusInfo";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.labelStatus);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.labelIP);
            this.groupBox1.Controls.Add(this.labelName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelStatus.Name = "labelStatus";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // labelIP
            // 
            resources.ApplyResources(this.labelIP, "labelIP");
            this.labelIP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelIP.Name = "labelIP";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelName.Name = "labelName";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // TransceiversSelectionForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelStatusInfo);
            this.Controls.Add(this.buttonLogout);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listViewTransceivers);
            this.Name = "TransceiversSelectionForm";
            this.ShowInTaskbar = false;
            this.Controls.SetChildIndex(this.listViewTransceivers, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.ButtonHelp, 0);
            this.Controls.SetChildIndex(this.ButtonCancel, 0);
            this.Controls.SetChildIndex(this.ButtonApply, 0);
            this.Controls.SetChildIndex(this.ButtonOk, 0);
            this.Controls.SetChildIndex(this.buttonLogin, 0);
            this.Controls.SetChildIndex(this.buttonLogout, 0);
            this.Controls.SetChildIndex(this.labelStatusInfo, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


		/// <summary>
		/// Acquire services
		/// </summary>
        protected override void AcquireServices(ServiceLocator locator, object[] parameters)
        {
            // The "as" cast gives null when the service is missing, and every later use of
            // remoteApplicationManager checks for that; the DataSourceManager wrapper is created
            // whatever the lookup returns.
            remoteApplicationManager = locator.LocateService(typeof(IRemoteApplicationManager)) as IRemoteApplicationManager;
            dataSourceManager = new DataSourceManager(locator.LocateService(typeof(IDataSourceManager2)) as IDataSourceManager2);

            // Only a third parameter whose runtime type is exactly string replaces the default
            // type; with two or fewer parameters the default stays.
            if (parameters.Length > 2 && parameters[2].GetType() == typeof(string))
                applicationType = (string)parameters[2];
        }

		/// <summary>
		/// Activation of dialog
		/// </summary>
        protected override bool NotifyActivating(int mode)
        {
            // Populate list view
            PopulateListView();

            // Start observing
            dataSourceManager.AddDataSourceObserverEx(this, applicationType);
            // Without the remote manager no application events are subscribed, and
            // PopulateListView has already left the list empty.
            if (remoteApplicationManager != null)
            {
                // Subscribes with the new-application event tag; NotifyNewApplication answers that
                // event by rebuilding the whole list.
                remoteApplicationManager.AddObserver(this, RemoteApplicationEvents_tag.REMOTE_APP_EVENT_NEW_APP);
                remoteApplicationManager.StartApplicationBrowsing();
            }

            // The active source is whatever object the manager holds for applicationType; an
            // object that is not an IRemoteApplication leaves activeTransceiver null.
            Object activeDataSource;
            dataSourceManager.GetActiveDataSourceEx(applicationType, out activeDataSource);
            activeTransceiver = activeDataSource as IRemoteApplication;
 
            // Runs after activeTransceiver is set, so the group box shows either that source or
            // the stored info string.
            UpdateCurrentTransceiver();
            // Marks the active row green with a star and sets the Apply and OK state; it does
            // nothing when no source is active.
            UpdateListViewEntry(activeTransceiver);

            // When nothing is selected, Apply is enabled only if an active source exists.
            if (GetSelectedItem() == null)
                ButtonApply.Enabled = activeTransceiver != null;

            return true;
        }

		/// <summary>
		/// Release services
		/// </summary>
        protected override void ReleaseServices()
        {
            // Undoes the registrations made in NotifyActivating; it needs dataSourceManager, so it
            // must run before that field is cleared below.
            dataSourceManager.RemoveDataSourceObserver(this);
            if (remoteApplicationManager != null)
            {
                remoteApplicationManager.RemoveObserver(this);
                remoteApplicationManager.StopApplicationBrowsing();
            }

            // Drops the Tag references to the remote objects so the list rows no longer hold them
            // after release.
            foreach (ListViewItem item in listViewTransceivers.Items)
                item.Tag = null;

            // After this, the fields must be set again by AcquireServices before NotifyActivating
            // can use them.
            remoteApplicationManager = null; 
            activeTransceiver = null;
            dataSourceManager = null;
        }

        /// <summary>
        /// Populate list view
        /// </summary>
        private void PopulateListView()
        {
            // Clear
            listViewTransceivers.Items.Clear();
            // The list is cleared first, so without the manager it is left empty.
            if (remoteApplicationManager == null)
                return;

            // Get applications
            Object enumIUnknown;
            // The manager hands back an untyped enumerator, which ComEnumUnknown wraps for the
            // foreach below.
            remoteApplicationManager.EnumApplicatons(out enumIUnknown);
            ComEnumUnknown comEnumUnknown = new ComEnumUnknown(enumIUnknown);

            if (!comEnumUnknown.IsOK())
                return;

            // An exception during enumeration is traced and stops the filling, and the rows
            // already added stay.
            try
            {
                // index becomes each row's image index and counts only rows that pass both
                // filters, so the first added row gets 0 and the second gets 1.
                int index = 0;

                foreach (Object iUnknown in comEnumUnknown)
                {
                    // An entry must implement both IRemoteApplication2 and IObjectInfo; an entry
                    // that lacks either is skipped.
                    var remoteApplication = iUnknown as IRemoteApplication2;
                    var objectInfo = iUnknown as IObjectInfo;
                    if ((remoteApplication == null) || (objectInfo == null))
                        continue;

                    // The filter is the substring "BeamFormer" in the row's own type, not
                    // applicationType, so "SHH BeamFormer" and any other type containing that word
                    // are both listed.
                    if (!remoteApplication.ApplicationType.Contains("BeamFormer"))
                        continue;

                    // Columns are name, description, type, IP, host and logged-in;
                    // UpdateListViewEntry relies on index 5 being the logged-in text.
                    ListViewItem item = new ListViewItem(remoteApplication.ApplicationName, index++);
                    item.SubItems.Add(objectInfo.Description);
                    item.SubItems.Add(remoteApplication.ApplicationType);
                    item.SubItems.Add(remoteApplication.RemoteIP);
                    item.SubItems.Add(remoteApplication.HostName);
                    item.SubItems.Add(remoteApplication.IsLoggedIn == 1 ? "yes" : "no");
                    // Tag keeps the remote object itself; GetSelectedItem and UpdateListViewEntry
                    // find rows by this reference.
                    item.Tag = remoteApplication;

                    // If the combination of applicationtype and application are already set 
                    // as the current active source, 
                    // we mark the item as a current selected one
                    Object currentActive;
                    // The active source is looked up for this row's own type rather than
                    // applicationType, so rows of different types can each be marked.
                    dataSourceManager.GetActiveDataSourceEx(remoteApplication.ApplicationType, out currentActive);
                    // This compares identity, so a row is marked only when the manager returns the
                    // very object the enumerator gave.
                    if (object.ReferenceEquals(remoteApplication, currentActive))
                    {
                        item.ForeColor = Color.Green;
                        item.Text = "* " + item.Text;
                    }
                    // This check comes after the green mark, so a stopped application is grayed
                    // even when it is the active source, though its star stays.
                    if (!IsApplicationRunning(remoteApplication))
                        item.ForeColor = Color.LightGray;

                    listViewTransceivers.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        // Temp - until correct IF
        private bool IsApplicationRunning(IRemoteApplication ra)
        {
            // Defaults to running. Only an object that exposes IRemoteApplication3 can report
            // otherwise, and there an IsRunning of 0 means stopped.
            var isRunning = true;

            var ra3 = ra as IRemoteApplication3;
            if (ra3 != null)
                isRunning = ra3.IsRunning != 0;

            return isRunning;
        }

		/// <summary>
		/// Updates list entry 
		/// </summary>
        private void UpdateListViewEntry(IRemoteApplication ra)
        {
            // Null input, such as a callback object that is not an IRemoteApplication, returns
            // before the button state is touched.
            if (ra == null)
                return;

            for (int i = 0; i < listViewTransceivers.Items.Count; ++i)
            {
                // Rows are matched by reference on Tag, so only the row built from this same
                // object is updated.
                if (listViewTransceivers.Items[i].Tag == ra)
                {
                    // The sixth column shows "yes" only when IsLoggedIn is exactly 1.
                    listViewTransceivers.Items[i].SubItems[5].Text = 
                        ra.IsLoggedIn == 1 ? "yes" : "no";

                    // The star and the green color follow the dialog's activeTransceiver field,
                    // not a fresh query of the data source manager.
                    if (object.ReferenceEquals(ra, activeTransceiver))
                    {
                        listViewTransceivers.Items[i].ForeColor = Color.Green;
                        listViewTransceivers.Items[i].Text = "* " + ra.ApplicationName;
                    }
                    else
                    {
                        listViewTransceivers.Items[i].ForeColor = Color.Black;
                        listViewTransceivers.Items[i].Text = ra.ApplicationName;
                    }

                    // A running application keeps the color chosen above, while a stopped one is
                    // grayed, which overrides the green.
                    if (IsApplicationRunning(ra))
                        break;

                    // If it is not currently running, set text to gray
                    listViewTransceivers.Items[i].ForeColor = Color.LightGray;

                    break;
                }
            }

            var isTransceiverLoggedIn = false;
            // This is true only when ra is the selected row and it reports IsLoggedIn == 1.
            if (ra == currentRemoteApplication)
                isTransceiverLoggedIn = currentRemoteApplication.IsLoggedIn == 1;

            UpdateControlState(isTransceiverLoggedIn, false);
        }

		/// <summary>
		/// Update state of the apply and ok buttons
		/// </summary>
        private void UpdateControlState(bool loggedIn, bool operationInProgress)
        {
            // Apply is off while an operation runs, and also when the selected row already is the
            // active source, which includes both being null. For example, with row A selected, B
            // active and no operation, Apply and OK are both on.
            if (operationInProgress)
                ButtonApply.Enabled = false;
            else if (object.ReferenceEquals(currentRemoteApplication, activeTransceiver))
                ButtonApply.Enabled = false;
            else
                ButtonApply.Enabled = true;
                

            // OK depends only on whether an operation is in progress.
            ButtonOk.Enabled = !operationInProgress;
        }

		/// <summary>
		/// Returns selected item from list
		/// </summary>
        private IRemoteApplication GetSelectedItem()
        {
            try
            {
                // Reads the first selected item through the collection's enumerator; with
                // MultiSelect off there is at most one, and an empty selection returns null.
                System.Collections.IEnumerator items = listViewTransceivers.SelectedItems.GetEnumerator();
                items.Reset();
                if (!items.MoveNext())
                    return null;

                ListViewItem listItem = items.Current as ListViewItem;
                // A row whose Tag was cleared by ReleaseServices yields null here.
                return listItem.Tag as IRemoteApplication;
            }
            catch (Exception)
            {
                // Any exception becomes null, which callers treat as no selection.
                return null;
            }
        }

		/// <summary>
		/// Start login process
		/// </summary>
        private void Login()
        {
            try
            {
                // Login acts on currentRemoteApplication, the row last selected. If that row is
                // null or lacks IRemoteApplicationAccessControl, nothing happens and the buttons
                // stay as they are.
                var accessControl = currentRemoteApplication as IRemoteApplicationAccessControl;
                if (accessControl != null)
                {
                    accessControl.CurrentUserName = "Lornevia";
                    accessControl.Password = "";
                    labelStatusInfo.Text = "Logging in to " + currentRemoteApplication.UniqueName + " ";
                    // The buttons are disabled before the call, so Apply and OK stay off until a
                    // finished or timeout callback for this ID turns them back on.
                    UpdateControlState(false, true);
                    // The call writes the operation ID into loginOperationID, and the callbacks
                    // compare against it to tell a login from a logout.
                    accessControl.Login(this, ref loginOperationID);
                }
            }
            catch (Exception ex)
            {
                // When the login call throws, the message is appended to the status line and the
                // buttons are turned back on here.
                Trace.WriteLine(ex.Message);
                labelStatusInfo.Text += ex.Message;
                UpdateControlState(false, false);
            }
        }

		/// <summary>
		/// Start logout process
		/// </summary>
        private void Logout(IRemoteApplication application)
        {
            try
            {
                // Unlike Login, this takes its target as an argument: AcceptChanges passes the
                // previous active source, and the Logout button passes the selected row.
                var accessControl = application as IRemoteApplicationAccessControl;
                if (accessControl != null)
                {
                    UpdateControlState(false, true);
                    labelStatusInfo.Text = "Logging out of " + application.UniqueName + " ";
                    // logoutOperationID receives the ID that NotifyOperationFinished and
                    // NotifyOperationTimeout match.
                    accessControl.Logout(this, ref logoutOperationID);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                labelStatusInfo.Text += ex.Message;
                UpdateControlState(false, false);
            }
        }

		/// <summary>
		/// Update status for 'current transducer'
		/// </summary>
        private void UpdateCurrentTransceiver()
        {
            string name;
            string status;
            string ip;

            // The group box shows activeTransceiver when it is set; otherwise it falls back to the
            // info string stored with the data source manager.
            if (activeTransceiver != null)
            {
                name = activeTransceiver.UniqueName;
                // Any nonzero IsLoggedIn counts as logged in here, while the list uses == 1.
                status = activeTransceiver.IsLoggedIn != 0 ? "Logged in" : "Not logged in";
                // For example, IP a and host h are shown as "a (h)".
                ip = activeTransceiver.RemoteIP + " (" + activeTransceiver.HostName + ")";
            }
            else
            {
                // In case there is no current transceiver, try the data source manager info
                name = dataSourceManager.GetActiveDataSourceInfo(applicationType);
                // An empty or null info string means no source name is stored, giving "Not set"
                // with a blank status and IP. A stored name without a live object is shown as "Not
                // connected" with the IP "Unknown".
                if (string.IsNullOrEmpty(name))
                {
                    name = "Not set";
                    status = "";
                    ip = "";
                }
                else
                {
                    status = "Not connected";
                    ip = "Unknown";
                }
            }

            labelName.Text = name;
            labelStatus.Text = status;
            labelIP.Text = ip;
        }


        #region IRemoteApplicationObserver Members

		/// <summary>
		/// Callback when application name has changed
		/// </summary>
        public void NotifyApplicationNameChanged(Object pIUnkApp)
        {
        }

		/// <summary>
		/// Callback when application is connected
		/// </summary>
        public void NotifyApplicationConnected(Object pIUnkApp)
        {
            // Refreshes the row's logged-in text and colors; the group box is refreshed only when
            // the event concerns the active source.
            UpdateListViewEntry(pIUnkApp as IRemoteApplication);

            if (object.ReferenceEquals(activeTransceiver, pIUnkApp))
                UpdateCurrentTransceiver();
        }

		/// <summary>
		/// Callback when application is alive
		/// </summary>
        public void NotifyApplicationAlive(Object pIUnkApp)
        {
        }

		/// <summary>
		/// Callback when application info is received
		/// </summary>
        public void NotifyApplicationInfoReceived(Object pIUnkApp)
        {
        }

		/// <summary>
		/// Callback when new application 
		/// </summary>
        public void NotifyNewApplication(Object pIUnkApp)
        {
            // A new application rebuilds every row from a fresh enumeration rather than adding one
            // row.
            PopulateListView();
        }

		/// <summary>
		/// Callback when application are being removed
		/// </summary>
        public void NotifyApplicationRemoved(Object pIUnkApp)
        {
        }

		/// <summary>
		/// Callback when application is disconnected
		/// </summary>
        public void NotifyApplicationDisconnected(Object pIUnkApp)
        {
            // Handled the same way as a connect: the row is refreshed, and the group box too when
            // the event concerns the active source.
            UpdateListViewEntry(pIUnkApp as IRemoteApplication);

            if (object.ReferenceEquals(activeTransceiver, pIUnkApp))
                UpdateCurrentTransceiver();
        }

		/// <summary>
		/// Applications paramters have changed
		/// </summary>
        public void NotifyApplicationParameterChanged(Object pIUnkApp)
        {
        }

		/// <summary>
		/// Login operation in progress
		/// </summary>
        public void NotifyOperationProgress(int opID, string info, Object obj)
        {
            // Each progress callback for the login appends one dash to the status line, while
            // progress of other operations, including logout, is ignored.
            if (opID == loginOperationID)
                labelStatusInfo.Text += "-";
        }

		/// <summary>
		/// Login operation timed out
		/// </summary>
        public void NotifyOperationTimeout(int opID, string info, Object obj)
        {
            if (opID == loginOperationID)
            {
                labelStatusInfo.Text += " time out";
                // Resetting the ID to 0 makes later callbacks carrying the old ID fall through
                // both branches.
                loginOperationID = 0;
                // This should really be iRemoteApplication, but with the current implemantation of login
                // obj was a textsource so this check was extended.
                var application = obj as IRemoteApplication;
                var isTransceiverLoggedIn = false;
                if (application != null && application == activeTransceiver)
                    isTransceiverLoggedIn = activeTransceiver.IsLoggedIn == 1;


                UpdateControlState(isTransceiverLoggedIn, false);
                // UpdateListViewEntry returns at once when obj is not an IRemoteApplication.
                UpdateListViewEntry(application);
            }
            else if (opID == logoutOperationID)
            {
                // A logout timeout clears its ID and turns the buttons back on without changing
                // the status text.
                logoutOperationID = 0;
                UpdateControlState(false, false);
            }
        }

        /// <summary>
        /// Login/logout operation finished
        /// </summary>
        public void NotifyOperationFinished(int opID, string info, int lResult, Object obj)
        {
            if (opID == loginOperationID)
            {
                // Controls are re-enabled here, as UpdateListViewEntry returns early when obj is
                // not an IRemoteApplication.
                UpdateControlState(false, false);
                UpdateListViewEntry(obj as IRemoteApplication);

                // The server's info text, if any, is appended after the "Logging in to" prefix.
                if (info != null)
                    labelStatusInfo.Text += info;

                // Cleared before the data source is set, so a repeated callback for this ID is
                // ignored.
                loginOperationID = 0;

                // The data source becomes active only after the remote application reports that
                // login has succeeded, not when OK or Apply is pressed. The Log in button alone
                // chooses none.
                if (lResult == 0 && activeTransceiver != null)
                {
                    // An lResult of 0 counts as success. Both the object and its UniqueName are
                    // stored, so UpdateCurrentTransceiver can still show the name from
                    // GetActiveDataSourceInfo when no object is active.
                    dataSourceManager.SetActiveDataSourceEx(applicationType, activeTransceiver);
                    dataSourceManager.SetActiveDataSourceInfo(applicationType, activeTransceiver.UniqueName);

                    var accessControl = activeTransceiver as IRemoteApplicationAccessControl2;
                    // AutoConnect is set to 1 on the new source; AcceptChanges sets it to 0 on the
                    // source being replaced.
                    if (accessControl != null)
                        accessControl.AutoConnect = 1;
                }

                UpdateCurrentTransceiver();
            }
            else if (opID == logoutOperationID)
            {
                // Buttons are turned back on before the row is refreshed, as in the login branch.
                UpdateControlState(false, false);
                UpdateListViewEntry(obj as IRemoteApplication); 

                logoutOperationID = 0;
            }
        }

        #endregion


        #region IDataSourceObserver Members

		/// <summary>
		/// Callback when datasource has changed
		/// </summary>
        public void NotifyActiveSourceChanged(string bstrServerApplication)
        {
        }

		/// <summary>
		/// Callback when active data source is changed
		/// </summary>
        public void NotifyActiveSourceApplicationChanged(Object serverApplication)
        {
			// The first time this notification is received after processing start, we update the 
			// current transceiver
            if (activeTransceiver == null)
            {
                // Reached only while no source is known; after that, later notifications are
                // ignored because activeTransceiver is non-null.
                Object activeSource;
                dataSourceManager.GetActiveDataSourceEx(applicationType, out activeSource);
                activeTransceiver = activeSource as IRemoteApplication;

                // Set the user selected transceiver, if it is around
                if (activeTransceiver != null)
                {
                    // Rebuilds the list so the star marks follow the new source before the group
                    // box is refreshed.
                    PopulateListView();
                    UpdateCurrentTransceiver();
                }
            }
        }

		/// <summary>
		/// Callback when access level of the active source has changed
		/// </summary>
        public void NotifyActiveSourceAccessLevelChanged(Object serverApplication)
        {
        }

        #endregion


        #region Base Form implementation

        protected override bool AcceptChanges()
        {
            // No row chosen, or the active source chosen again, changes nothing. A stopped choice
            // is refused below and keeps the active source.
            var previous = activeTransceiver;
            // GetSelectedItem is read again on each call. With no selection, or with the active
            // source selected, nothing is changed and true is returned.
            if (GetSelectedItem() == null || object.ReferenceEquals(GetSelectedItem(), previous))
                return true;
            // The old source is released only when one exists and the new choice is running: its
            // stored object and info are cleared, AutoConnect is set to 0 and a logout starts.
            if (activeTransceiver != null && IsApplicationRunning(GetSelectedItem()))
            {
                dataSourceManager.SetActiveDataSourceEx(applicationType, null);
                dataSourceManager.SetActiveDataSourceInfo(applicationType, "");

                var accessControl = activeTransceiver as IRemoteApplicationAccessControl2;
                if (accessControl != null)
                    accessControl.AutoConnect = 0;

                Logout(activeTransceiver);
            }

            // From here the dialog treats the selection as active, although the manager learns of
            // it only when the login succeeds.
            activeTransceiver = GetSelectedItem();
            if (IsApplicationRunning(activeTransceiver))
            {
                UpdateCurrentTransceiver();
                // Login acts on currentRemoteApplication (the row last selected) and not on
                // activeTransceiver. The two normally refer to the same row here.
                Login();
            }
            else
            {
                // Restores the previous source. The data source manager was not touched, since the
                // release above also requires the choice to be running.
                activeTransceiver = previous;
                UpdateCurrentTransceiver();
                MessageBox.Show("The selected transceiver is not running",
                                "Transceiver selection rejected");
            }


            // Returns true on every path, including the rejected one.
            return true;
        }

        #endregion


        #region UI Events

		/// <summary>
		/// Login clicked
		/// </summary>
        private void buttonLogin_Click(object sender, EventArgs e)
        {
            Login();
        }

		/// <summary>
		/// Logout clicked
		/// </summary>
        private void buttonLogout_Click(object sender, EventArgs e)
        {
            // The Logout button acts on the selected row, which need not be the active source.
            Logout(currentRemoteApplication);
        }

		/// <summary>
		/// Selection has changed
		/// </summary>
        private void listViewTransceivers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // currentRemoteApplication is what Login and the Apply test in UpdateControlState work
            // on.
            currentRemoteApplication = GetSelectedItem();
            if (currentRemoteApplication != null)
            {
                bool loggedIn = currentRemoteApplication.IsLoggedIn == 1;
                // Selecting a row switches applicationType to that row's type, so later lookups
                // and AcceptChanges use it. The cast holds for rows built by PopulateListView,
                // which keeps only IRemoteApplication2 objects.
                applicationType = ((IRemoteApplication2)currentRemoteApplication).ApplicationType;
                // Passing loginOperationID != 0 keeps Apply and OK off while a login is still
                // pending.
                UpdateControlState(loggedIn, loginOperationID != 0);
            }
            else
            {
                // With no selection, Apply ends up on only if activeTransceiver, still its value
                // before the reread below, is non-null.
                UpdateControlState(false, false);
            }

            // activeTransceiver is reread as the active source of the now-current type.
            Object activeSource;
            dataSourceManager.GetActiveDataSourceEx(applicationType, out activeSource);
            activeTransceiver = activeSource as IRemoteApplication;
            UpdateCurrentTransceiver();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// The default for applicationType; being static, it is set before the instance field
        /// initializer reads it.
        /// </summary>
        private static string ShhBeamFormerApplicationType = "SHH BeamFormer";
    }
}
