// Stand-in for the host's remote application manager and the remote applications it finds on the
// network. The applications come from a file, one line each: name;type;description;ip;host;running
// (running 1 or 0, '#' starts a comment). While browsing, the file is read again once a second.
// Sign-in is not rebuilt: user name and password are stored, not checked.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;

namespace Lornevia.StandIns
{
	public class RemoteApplicationStandIn : IRemoteApplication3, IObjectInfo, IRemoteApplicationAccessControl2
	{
		private readonly RemoteApplicationManagerStandIn manager;

		public RemoteApplicationStandIn(RemoteApplicationManagerStandIn manager, string[] fields)
		{
			this.manager = manager;
			ApplicationName = fields[0];
			ApplicationType = fields[1];
			Description = fields[2];
			RemoteIP = fields[3];
			HostName = fields[4];
		}

		public string UniqueName { get { return ApplicationName + "@" + HostName; } }
		public string ApplicationName { get; private set; }
		public string ApplicationType { get; private set; }
		public string Description { get; private set; }
		public string RemoteIP { get; private set; }
		public string HostName { get; private set; }
		public int IsLoggedIn { get; set; }
		public int IsRunning { get; set; }
		public string CurrentUserName { get; set; }
		public string Password { get; set; }
		public int AutoConnect { get; set; }

		public void Login(IAsyncOperationSink sink, ref int operationID)
		{
			manager.StartOperation(sink, ref operationID, this, 1);
		}

		public void Logout(IAsyncOperationSink sink, ref int operationID)
		{
			manager.StartOperation(sink, ref operationID, this, 0);
		}
	}

	public class RemoteApplicationManagerStandIn : IRemoteApplicationManager
	{
		private readonly string applicationsFile;
		private readonly List<RemoteApplicationStandIn> applications = new List<RemoteApplicationStandIn>();
		private readonly Dictionary<object, RemoteApplicationEvents_tag> observers = new Dictionary<object, RemoteApplicationEvents_tag>();
		private readonly Timer browseTimer = new Timer { Interval = 1000 };
		private int lastOperationID;
		private int pendingOperations;

		public RemoteApplicationManagerStandIn(string applicationsFile)
		{
			this.applicationsFile = applicationsFile;
			browseTimer.Tick += (s, e) => ReadApplications();
			ReadApplications();
		}

		public bool OperationPending { get { return pendingOperations > 0; } }

		public void AddObserver(object pIUnkObs, RemoteApplicationEvents_tag events) { observers[pIUnkObs] = events; }
		public void RemoveObserver(object pIUnkObs) { observers.Remove(pIUnkObs); }
		public void StartApplicationBrowsing() { browseTimer.Start(); }
		public void StopApplicationBrowsing() { browseTimer.Stop(); }
		public void EnumApplicatons(out object ppEnum) { ppEnum = applications.ToArray(); }

		private void ReadApplications()
		{
			foreach (string line in File.ReadAllLines(applicationsFile))
			{
				string[] fields = line.Split(';').Select(f => f.Trim()).ToArray();
				if (fields.Length < 6 || fields[0].StartsWith("#"))
					continue;
				int running = fields[5] == "1" ? 1 : 0;
				RemoteApplicationStandIn application = applications.Find(a => a.ApplicationName == fields[0] && a.HostName == fields[4]);
				if (application == null)
				{
					application = new RemoteApplicationStandIn(this, fields) { IsRunning = running };
					applications.Add(application);
					Notify(RemoteApplicationEvents_tag.reNewApplication, o => o.NotifyNewApplication(application));
				}
				else if (application.IsRunning != running)
				{
					application.IsRunning = running;
					if (running == 0)
						application.IsLoggedIn = 0;
					Notify(RemoteApplicationEvents_tag.reApplicationConnected, o =>
					{
						if (running == 1)
							o.NotifyApplicationConnected(application);
						else
							((IRemoteApplicationObserver2)o).NotifyApplicationDisconnected(application);
					});
				}
			}
		}

		private void Notify(RemoteApplicationEvents_tag events, Action<IRemoteApplicationObserver> call)
		{
			foreach (KeyValuePair<object, RemoteApplicationEvents_tag> observer in observers.ToList())
			{
				if ((observer.Value & events) != 0)
					ComCall(() => call((IRemoteApplicationObserver)observer.Key));
			}
		}

		/// <summary>
		/// Calls into a dialog as a COM call would: an exception is traced, not passed on.
		/// </summary>
		public static void ComCall(Action call)
		{
			try
			{
				call();
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
		}

		/// <summary>
		/// Login (loggedIn 1) or logout (0) that completes later on the UI thread: one progress
		/// report, then finished, or a time-out when the application is not running.
		/// </summary>
		internal void StartOperation(IAsyncOperationSink sink, ref int operationID, RemoteApplicationStandIn application, int loggedIn)
		{
			int id = operationID = ++lastOperationID;
			pendingOperations++;
			Timer timer = new Timer { Interval = 300 };
			bool progressReported = false;
			timer.Tick += (s, e) =>
			{
				if (!progressReported)
				{
					progressReported = true;
					ComCall(() => sink.NotifyOperationProgress(id, "", application));
					return;
				}
				timer.Dispose();
				pendingOperations--;
				if (application.IsRunning == 0)
				{
					ComCall(() => sink.NotifyOperationTimeout(id, "", application));
					return;
				}
				application.IsLoggedIn = loggedIn;
				ComCall(() => sink.NotifyOperationFinished(id, loggedIn == 1 ? " logged in" : " logged out", 0, application));
			};
			timer.Start();
		}
	}
}
