/*
 * Dialog that lists remote applications of one application type and lets the user pick, log in to
 * and log out of the active one, held in activeTransceiver. AcquireServices locates the
 * application manager and wraps the data source manager, optionally taking the type from the third
 * parameter. NotifyActivating then fills the list, registers the form as observer and starts
 * browsing, and ReleaseServices reverses this. Login and logout are asynchronous: the operation
 * IDs they return are matched in the NotifyOperation callbacks, and only a successful login stores
 * the chosen transceiver and its name as the active data source. currentRemoteApplication follows
 * the list selection, while activeTransceiver is the stored choice.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Utility;


using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.Interop.Object;

using System.Diagnostics;

namespace Lornevia.RemotingServices.RemoteClientMMI
{
	public class TransceiverSelectionForm : BaseForm, IRemoteApplicationObserver2, IRemoteApplicationObserver, IAsyncOperationSink, IDataSourceObserver2, IDataSourceObserver
	{
		private IRemoteApplicationManager remoteApplicationManager;
		private IRemoteApplication activeTransceiver;
		private DataSourceManager dataSourceManager;

		/// <summary>
		/// Filled through ref by the asynchronous Login and Logout calls. Zero means no operation
		/// of that kind is pending, and the NotifyOperation callbacks compare incoming IDs against
		/// these.
		/// </summary>
		private int loginOperationID = 0;
		private int logoutOperationID = 0;

		/// <summary>
		/// Row last selected in the list. Login and the Log out button act on it, while
		/// activeTransceiver holds the application stored as active data source.
		/// </summary>
		private IRemoteApplication currentRemoteApplication;
			
		// names of application types
		private static string SmsBeamFormerApplicationType = "SMS BeamFormer";
		/// <summary>
		/// Only applications whose ApplicationType equals this string are listed, and it keys every
		/// data source manager call. AcquireServices may replace it from its parameters.
		/// </summary>
		private string applicationType = SmsBeamFormerApplicationType;
		
    	#region Control_Variables

		private System.Windows.Forms.ListView listViewTransceivers;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonLogout;
		private System.Windows.Forms.Button buttonLogin;
		private System.Windows.Forms.Label labelStatusInfo;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelIP;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		#endregion Control_Variables


		public TransceiverSelectionForm()
		{
			InitializeComponent();
			HelpId = "mbs_para_transceiver_selection.html";
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Changing it after NotifyActivating neither refills the list nor moves the observer
		/// registration, which used the earlier value.
		/// </summary>
		public string ApplicationType 
		{
			set 
			{
				applicationType = value;
			}
			get { return applicationType; }
		}
	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransceiverSelectionForm));
			this.listViewTransceivers = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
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
            this.columnHeader5});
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
			// TransceiverSelectionForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.labelStatusInfo);
			this.Controls.Add(this.buttonLogout);
			this.Controls.Add(this.buttonLogin);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listViewTransceivers);
			this.Name = "TransceiverSelectionForm";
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
		/// Either service may be missing: a null data source manager is absorbed by the
		/// DataSourceManager wrapper, and a null application manager leaves the list empty.
		/// </summary>
		protected override void AcquireServices(ServiceLocator locator, object[] parameters) 
		{ 
			//remote command management services (server)
			remoteApplicationManager = locator.LocateService(typeof(IRemoteApplicationManager)) as IRemoteApplicationManager;
			dataSourceManager = new DataSourceManager(locator.LocateService(typeof(IDataSourceManager2)) as IDataSourceManager2);

			// The third parameter overrides the type only when its runtime type is exactly string.
			// For example, parameters {a, b, "X"} select type X, while two parameters keep the
			// default.
			if(parameters.Length > 2 && parameters[2].GetType() == typeof(string))
				applicationType = (string)(parameters[2]);
			object obj;
			dataSourceManager.GetActiveDataSourceEx(applicationType, out obj);
			if (obj != null) 
				activeTransceiver = obj as IRemoteApplication;
			
		}

		protected override bool NotifyActivating(int mode)
		{
			PopulateListView();
			dataSourceManager.AddDataSourceObserverEx(this, applicationType);
			if (remoteApplicationManager != null) 
			{
				remoteApplicationManager.AddObserver(this, RemoteApplicationEvents_tag.reApplicationNameChanged | RemoteApplicationEvents_tag.reApplicationConnected | RemoteApplicationEvents_tag.reApplicationAlive |RemoteApplicationEvents_tag.reApplicationInfoReceived | RemoteApplicationEvents_tag.reNewApplication);
				remoteApplicationManager.StartApplicationBrowsing();
			}
			// Read again because the active source may have changed since AcquireServices.
			// UpdateListViewEntry then re-marks its row, which needs the list filled first.
			object obj;
			dataSourceManager.GetActiveDataSourceEx(applicationType, out obj);
			activeTransceiver = obj as IRemoteApplication;
			UpdateCurrentTransceiver();
			UpdateListViewEntry(activeTransceiver);
			// UpdateListViewEntry may already have set Apply. With no row selected this overrides
			// it, so Apply is enabled exactly when an active transceiver exists.
			if(GetSelectedItem() == null)
				ButtonApply.Enabled = activeTransceiver != null;
			return true;
		}

		/// <summary>
		/// Observers are removed and browsing stopped before references are dropped. Row tags are
		/// cleared so the list keeps no remote objects after release.
		/// </summary>
		protected override void ReleaseServices()  //release services
		{ 
			dataSourceManager.RemoveDataSourceObserver(this);
			if (remoteApplicationManager != null) 
			{
				remoteApplicationManager.RemoveObserver(this);
				remoteApplicationManager.StopApplicationBrowsing();
			}
			foreach (ListViewItem item in listViewTransceivers.Items)
			{
				item.Tag = null; // remove reference to com-objects
			}
			remoteApplicationManager = null;
			activeTransceiver = null;
			dataSourceManager = null;
		}

		private void PopulateListView()
		{
			// Rebuilt from scratch on each call, so any selection is lost.
			listViewTransceivers.Items.Clear();
			if (remoteApplicationManager == null)
				return;

			object pval;
			remoteApplicationManager.EnumApplicatons(out pval);
			ComEnumUnknown enumUnknown = new ComEnumUnknown(pval);
			
			// A failed enumeration leaves the list empty, since it was just cleared.
			if (!enumUnknown.IsOK())
				return;

			try 
			{
				// build new view and fill in only applications of the current type
				int counterIcons = 0;
				// Any exception ends the fill early. Rows already added stay, and the error is
				// traced.
				foreach (object app in enumUnknown) 
				{
					IRemoteApplication2 ra = app as IRemoteApplication2;
					IObjectInfo info = app as IObjectInfo;	
					
					// Objects lacking either interface, or of another type, are skipped. For
					// example, with three applications of which one matches, one row is added with
					// icon index 0.
					if (ra != null && info != null && ra.ApplicationType == applicationType) 
					{
						ListViewItem item = new ListViewItem(ra.ApplicationName, counterIcons++);
						item.SubItems.Add(info.Description);
						item.SubItems.Add(ra.RemoteIP);
						item.SubItems.Add(ra.HostName);
						// Sub-items follow the name as description, IP, host and logged-in flag.
						// UpdateListViewEntry rewrites SubItems[4], the flag, so this order must
						// hold.
						item.SubItems.Add(ra.IsLoggedIn == 1 ? "yes" : "no");
						item.Tag = ra;
						// Reference identity, not name, marks the active row.
						if (object.ReferenceEquals(ra,activeTransceiver)) 
						{
							item.ForeColor = Color.Green; // highlight selected active transceivers
							item.Text = "* " + item.Text;
						}
						// Checked after the active highlight, so a stopped application is drawn
						// gray even when active.
						if (IsApplicationRunning(ra) == false) 
						{
							item.ForeColor = Color.LightGray;
						}
						listViewTransceivers.Items.Add(item);
					}
				}
			} 
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}
		}

		private bool IsApplicationRunning(IRemoteApplication ra) 
		{
			// Applications without IRemoteApplication3 count as running, so only an explicit
			// IsRunning of zero counts as stopped.
			bool isRunning = true;

				IRemoteApplication3 ra3 = ra as IRemoteApplication3;
				if (ra3 != null) 
				{
					isRunning = ra3.IsRunning != 0;
				}
			return isRunning;
		}

		// update data in list view and current selector if needed
		private void UpdateListViewEntry(IRemoteApplication ra) 
		{
			// Refreshes only the first row whose Tag is the same object as ra. The text is rebuilt
			// from ApplicationName, so the leading star is never doubled.
			if (ra == null)
				return;
			// pick up new login status
			for (int i=0;i<listViewTransceivers.Items.Count;i++) 
			{
				if (listViewTransceivers.Items[i].Tag == ra) 
				{
					listViewTransceivers.Items[i].SubItems[4].Text = (ra.IsLoggedIn == 1 ? "yes" : "no");
					if (object.ReferenceEquals(ra,activeTransceiver)) 
					{
						listViewTransceivers.Items[i].ForeColor = Color.Green;
						listViewTransceivers.Items[i].Text = "* " + ra.ApplicationName;
					}
					else // not current selected
					{
						listViewTransceivers.Items[i].ForeColor = Color.Black;
						listViewTransceivers.Items[i].Text = ra.ApplicationName;
					}
					if (IsApplicationRunning(ra) == false) 
					{
						listViewTransceivers.Items[i].ForeColor = Color.LightGray;
					}

					break;
				}
			}


			bool loggedIn = false;

			if (ra == currentRemoteApplication)
			{
				loggedIn = (currentRemoteApplication.IsLoggedIn == 1);
			}
			// Buttons are updated whether or not a row matched.
			UpdateControlState(loggedIn,false);
		}

		// enable and disable controls for new status
		// disable operation controls when operations are in progress
		private void UpdateControlState(bool loggedIn, bool operationInProgress) 
		{
			// Apply is off while an operation runs or when the selected row already is the active
			// transceiver, including both being null; otherwise it is on. OK follows only the
			// operation flag.
			if (operationInProgress)
				ButtonApply.Enabled = false;
			else if (object.ReferenceEquals(currentRemoteApplication, activeTransceiver))
				ButtonApply.Enabled = false;
			else
				ButtonApply.Enabled = true;

			ButtonOk.Enabled = !operationInProgress;
		}

		/// <summary>
		/// Return the currently selected remote application
		/// </summary>
		/// <returns>The selected IRemoteApplication or null</returns>
		private IRemoteApplication GetSelectedItem() 
		{
			try 
			{
				// MultiSelect is off, so the first selected item is the only one. A tag that is no
				// IRemoteApplication gives null, and any exception also yields null.
				System.Collections.IEnumerator enumerator = this.listViewTransceivers.SelectedItems.GetEnumerator();
				enumerator.Reset();
				if (!enumerator.MoveNext()) 
				{
					return null;
				}
				ListViewItem item = enumerator.Current as ListViewItem;
				return item.Tag as IRemoteApplication;
			} 
			catch (Exception) 
			{
				return null;
			}
		}
		// log in to currently selected remote application
		private void Login() 
		{
			try 
			{
				// Acts on currentRemoteApplication, the selected row. Buttons are disabled just
				// before the call so no second operation starts while this one is pending; on an
				// exception they are re-enabled and the message is appended to the status text.
				IRemoteApplicationAccessControl accessControlLogin = currentRemoteApplication as IRemoteApplicationAccessControl;
				if (accessControlLogin != null) 
				{
					accessControlLogin.CurrentUserName = "Lornevia";  // dummy
					accessControlLogin.Password = "";

					labelStatusInfo.Text = "Logging in to " + currentRemoteApplication.UniqueName + " ";
					UpdateControlState(false,true);
					accessControlLogin.Login(this,ref loginOperationID);
				}
			} 
			catch (Exception ex) 
			{
				Trace.WriteLine(ex.Message);
				labelStatusInfo.Text += ex.Message;
				UpdateControlState(false,false);
			}

		}

		// log out of application (no ref. to activeTransceiver)
		private void Logout(IRemoteApplication application) 
		{
			try 
			{
				// Takes the application explicitly, so AcceptChanges can log out the previous
				// active transceiver while a different row is selected.
				IRemoteApplicationAccessControl accessControlLogout = application as IRemoteApplicationAccessControl;
				if (accessControlLogout != null) 
				{
					UpdateControlState(false,true);
					labelStatusInfo.Text = "Logging out of " + application.UniqueName + " ";
					accessControlLogout.Logout(this,ref logoutOperationID);
				}
			} 
			catch (Exception ex) 
			{
				Trace.WriteLine(ex.Message);
				labelStatusInfo.Text += ex.Message;
				UpdateControlState(false,false);
			}
		}

		private void UpdateCurrentTransceiver() 
		{
			string name;
			string status;
			string ipAndHost;

			// Without a live object the stored name is shown instead. For example, stored info
			// "TX1" shows TX1, Not connected, Unknown, while no stored name shows Not set with
			// empty fields.
			if (activeTransceiver != null) 
			{
				name = activeTransceiver.UniqueName;
				status = activeTransceiver.IsLoggedIn != 0 ? "Logged in": "Not logged in";
				ipAndHost = activeTransceiver.RemoteIP + " (" +  activeTransceiver.HostName + ")";
			} 
			else 
			{
				name = dataSourceManager.GetActiveDataSourceInfo(applicationType);
				if(string.IsNullOrEmpty(name))
				{
					name = "Not set";
					status = "";
					ipAndHost = "";
				}
				else
				{
					status = "Not connected";
					ipAndHost = "Unknown";
				}
			}
			labelName.Text = name;
			labelStatus.Text = status;
			labelIP.Text = ipAndHost;
		}

		public void NotifyApplicationNameChanged(object pIUnkApp)
		{
		}

		public void NotifyApplicationConnected(object pIUnkApp)
		{
			// Connection changes refresh the row, and for the active transceiver also the summary
			// panel.
			UpdateListViewEntry(pIUnkApp as IRemoteApplication);
			if (object.ReferenceEquals(activeTransceiver, pIUnkApp))
				UpdateCurrentTransceiver();
		}

		public void NotifyApplicationAlive(object pIUnkApp)
		{
		}

		public void NotifyApplicationInfoReceived(object pIUnkApp)
		{
		}

		public void NotifyNewApplication(object pIUnkApp)
		{
			// A new application rebuilds the whole list, which clears the current selection.
			PopulateListView();
		}

		public void NotifyApplicationRemoved(object pIUnkApp)
		{
		}

		public void NotifyApplicationDisconnected(object pIUnkApp)
		{
			UpdateListViewEntry(pIUnkApp as IRemoteApplication);
			if (object.ReferenceEquals(activeTransceiver, pIUnkApp))
				UpdateCurrentTransceiver();
		}

		public void NotifyApplicationParameterChanged(object pIUnkApp)
		{
		}

		public void NotifyOperationProgress(int opID, string info, object obj)
		{
			// Each progress report of the pending login appends a dash to the status text.
			if (opID == loginOperationID) 
			{
				labelStatusInfo.Text += "-";
			} 
		}

		public void NotifyOperationTimeout(int opID, string info, object obj)
		{
			if (opID == loginOperationID) 
			{
				labelStatusInfo.Text += " time out";
				// Clearing the pending ID stops later callbacks with this ID from being matched.
				loginOperationID = 0;

				IRemoteApplication ra = obj as IRemoteApplication;
				bool loggedIn = false;
				if (ra != null && ra == activeTransceiver)
				{
					loggedIn = (activeTransceiver.IsLoggedIn == 1);
				}

				UpdateControlState(loggedIn,false);

				UpdateListViewEntry(ra);
			} 
			else if(opID == logoutOperationID) 
			{
				// The logout ID is cleared and the buttons re-enabled, with no change to the rows.
				logoutOperationID = 0;
				UpdateControlState(false,false);
			}
		}

		public void NotifyOperationFinished(int opID, string info, int lResult, object obj)
		{
			if (opID == loginOperationID) 
			{
				// UpdateListViewEntry returns early when obj is no remote application.
				UpdateControlState(false,false);
				UpdateListViewEntry(obj as IRemoteApplication);
				// Text supplied by the operation is appended after the logging-in message.
				if (info != null) 
				{
					labelStatusInfo.Text += info;
				}
				loginOperationID = 0;// finalize login operation
				
				// The object and its unique name are both stored. The name lets
				// UpdateCurrentTransceiver show something when the object cannot be obtained.
				// Only a successful login of a chosen transceiver is stored; the Log in button
				// alone chooses none.
				if (lResult == 0 && activeTransceiver != null)
				{
					dataSourceManager.SetActiveDataSourceEx(applicationType, activeTransceiver);
					dataSourceManager.SetActiveDataSourceInfo(applicationType, activeTransceiver.UniqueName);
					IRemoteApplicationAccessControl2 ac2 = activeTransceiver as IRemoteApplicationAccessControl2;
					if(ac2 != null)
					{
						ac2.AutoConnect = 1;
					}
				}
				// Runs even when the login failed, so the panel shows the current state of
				// activeTransceiver.
				UpdateCurrentTransceiver();
			} 
			else if(opID == logoutOperationID) 
			{
				UpdateControlState(false,false);
				UpdateListViewEntry(obj as IRemoteApplication);
				logoutOperationID = 0;
			}
		}

		public void NotifyActiveSourceChanged(string bstrServerApplication)
		{
		}

		public void NotifyActiveSourceApplicationChanged(object serverApplication)
		{
			// This only fills in a missing active transceiver. Once one is set here, changes
			// reported by the data source manager are ignored.
			if (activeTransceiver == null)
			{
				object obj;
				dataSourceManager.GetActiveDataSourceEx(applicationType, out obj);
				activeTransceiver = obj as IRemoteApplication;
				if (activeTransceiver != null) 
				{
					PopulateListView();
					UpdateCurrentTransceiver();
				}
			}
		}

		public void NotifyActiveSourceAccessLevelChanged(object serverApplication)
		{
		}


		protected override bool AcceptChanges()
		{
			// No row chosen, or the active source chosen again, changes nothing. A stopped choice is
			// refused below and keeps the active source.
			IRemoteApplication previous = this.activeTransceiver;
			if (this.GetSelectedItem() == null || object.ReferenceEquals(this.GetSelectedItem(), previous))
				return true;
			// The old source is cleared, its auto-connect turned off and it is logged out only
			// when the new choice is running. A source is stored again only after the new login
			// succeeds in NotifyOperationFinished.
			if (this.activeTransceiver != null && IsApplicationRunning(this.GetSelectedItem())) 
			{
				dataSourceManager.SetActiveDataSourceEx(applicationType, null);
				dataSourceManager.SetActiveDataSourceInfo(applicationType, "");
				IRemoteApplicationAccessControl2 ac2 = activeTransceiver as IRemoteApplicationAccessControl2;
				if(ac2 != null)
				{
					ac2.AutoConnect = 0;
				}
				Logout(activeTransceiver);
			}
			activeTransceiver = this.GetSelectedItem();
			if(IsApplicationRunning(activeTransceiver))
			{
				UpdateCurrentTransceiver();
				Login();
			}
			else
			{
				// Restoring previous keeps the panel on the old transceiver, which stays stored
				// because nothing was cleared.
				activeTransceiver = previous;
				UpdateCurrentTransceiver();
				MessageBox.Show("The selected transceiver is not running", "Transceiver selection rejected");
			}
			
			// Returns true on every path, including a rejected choice.
			return true;

		}
		#region Control_Event_Handling_Members

		private void buttonLogin_Click(object sender, System.EventArgs e)
		{
			Login();
		}

		private void buttonLogout_Click(object sender, System.EventArgs e)
		{
			Logout(currentRemoteApplication);
		}

		private void listViewTransceivers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// An empty selection sets this to null, and Login and the Log out button then do
			// nothing.
			this.currentRemoteApplication = GetSelectedItem();
			if (this.currentRemoteApplication != null) 
			{
				bool loggedIn = (this.currentRemoteApplication.IsLoggedIn == 1);

				// Only a pending login counts as in progress here.
				bool operationInProgress = loginOperationID != 0;
				UpdateControlState(loggedIn,operationInProgress);
			} 
			else 
			{
				UpdateControlState(false,false);
			}

		}
		#endregion Control_Event_Handling_Members

		private void timer1_Tick(object sender, System.EventArgs e)
		{

		}
	}
}
