// Stand-in for the host application's interfaces: the COM interop ones (remote command management,
// object info, help management) and the managed ones. Only the members that are called are here.
using System;

namespace Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement
{
	[Flags]
	public enum RemoteApplicationEvents_tag
	{
		reApplicationNameChanged = 1,
		reApplicationConnected = 2,
		reApplicationAlive = 4,
		reApplicationInfoReceived = 8,
		reNewApplication = 16,
		REMOTE_APP_EVENT_NEW_APP = reNewApplication
	}

	public interface IRemoteApplicationManager
	{
		void AddObserver(object pIUnkObs, RemoteApplicationEvents_tag events);
		void RemoveObserver(object pIUnkObs);
		void StartApplicationBrowsing();
		void StopApplicationBrowsing();
		void EnumApplicatons(out object ppEnum);
	}

	public interface IRemoteApplication
	{
		string UniqueName { get; }
		string ApplicationName { get; }
		string RemoteIP { get; }
		string HostName { get; }
		int IsLoggedIn { get; }
	}

	public interface IRemoteApplication2 : IRemoteApplication
	{
		string ApplicationType { get; }
	}

	public interface IRemoteApplication3 : IRemoteApplication2
	{
		int IsRunning { get; }
	}

	public interface IRemoteApplicationAccessControl
	{
		string CurrentUserName { set; }
		string Password { set; }
		void Login(IAsyncOperationSink sink, ref int operationID);
		void Logout(IAsyncOperationSink sink, ref int operationID);
	}

	public interface IRemoteApplicationAccessControl2 : IRemoteApplicationAccessControl
	{
		int AutoConnect { set; }
	}

	public interface IRemoteApplicationObserver
	{
		void NotifyApplicationConnected(object pIUnkApp);
		void NotifyNewApplication(object pIUnkApp);
	}

	public interface IRemoteApplicationObserver2 : IRemoteApplicationObserver
	{
		void NotifyApplicationDisconnected(object pIUnkApp);
	}

	public interface IAsyncOperationSink
	{
		void NotifyOperationProgress(int opID, string info, object obj);
		void NotifyOperationTimeout(int opID, string info, object obj);
		void NotifyOperationFinished(int opID, string info, int lResult, object obj);
	}

	public interface IDataSourceObserver
	{
	}

	public interface IDataSourceObserver2 : IDataSourceObserver
	{
		void NotifyActiveSourceApplicationChanged(object serverApplication);
	}

	public interface IDataSourceManager
	{
		void RemoveDataSourceObserver(object pIUnkObs);
	}

	public interface IDataSourceManager2 : IDataSourceManager
	{
		void SetActiveDataSourceEx(string sourceType, object val);
		void GetActiveDataSourceEx(string sourceType, out object pVal);
		void AddDataSourceObserverEx(object pIUnkObs, string sourceType);
	}

	public interface IDataSourceManager3 : IDataSourceManager2
	{
		void GetActiveDataSourceInfo(string sourceType, out string info);
		void SetActiveDataSourceInfo(string sourceType, string info);
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.Object
{
	public interface IObjectInfo
	{
		string Description { get; }
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.HelpManagement
{
	public interface IHelpMgr
	{
		void ShowHelp(object owner, string topic);
	}
}

namespace Lornevia.CommonAndInterfaces.ManagedInterfaces
{
	public interface IDataSourceMgr
	{
	}

	public interface IOptionProvider
	{
		void VerifyOptionState();
	}

	public interface IOptionsManager
	{
		void RegisterOptionProvider(IOptionProvider provider);
		bool RequestOptionState(string option);
	}
}
