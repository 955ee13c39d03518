/*
 * Wraps an IDataSourceManager2 given at construction and forwards data-source calls to it. Each
 * forwarding method returns quietly when the wrapped manager is null and swallows any exception it
 * throws, so callers never see a failure. The info get and set calls reach the manager only when
 * it also implements IDataSourceManager3.
 */
using System;
using System.Windows.Forms;

using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.Interop.Object;

namespace Lornevia.RemotingServices.RemoteClientMMI
{
	public class DataSourceManager : IDataSourceManager2, IDataSourceManager, CommonAndInterfaces.ManagedInterfaces.IDataSourceMgr
	{
		/// <summary>
		/// The wrapped manager may be null, in which case each forwarding call does nothing and the
		/// getters yield null.
		/// </summary>
		IDataSourceManager2 dsm;

		public DataSourceManager(IDataSourceManager2 dataSourceManager)
		{
			dsm = dataSourceManager;
		}

		public void SetActiveDataSourceEx(string sourceType, object val)
		{
			if (dsm == null)
				return;
			try
			{
				dsm.SetActiveDataSourceEx(sourceType, val);
			}
			catch (Exception)
			{
			}
		}

		public void GetActiveDataSourceEx(string sourceType, out object pVal)
		{
			// Cleared first so the caller gets null when there is no manager, and the out value is
			// defined even if the wrapped call throws.
			pVal = null;
			if (dsm == null)
				return;
			try
			{
				dsm.GetActiveDataSourceEx(sourceType, out pVal);
			}
			catch (Exception)
			{
			}
		}

		public object ActiveDataSource
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public void AddDataSourceObserverEx(object pIUnkObs, string sourceType)
		{
			if (dsm == null)
				return;
			try
			{
				dsm.AddDataSourceObserverEx(pIUnkObs, sourceType);
			}
			catch (Exception)
			{
			}
		}

		public void RemoveDataSourceObserver(object pIUnkObs)
		{
			if (dsm == null)
				return;
			try
			{
				dsm.RemoveDataSourceObserver(pIUnkObs);
			}
			catch (Exception)
			{
			}
		}

		public void AddDataSourceObserver(object pIUnkObs)
		{
		}
		public string GetActiveDataSourceInfo(string type)
		{
			if (dsm == null)
				return null;
			try
			{
				// The info calls exist only on IDataSourceManager3. A manager without it yields
				// null here, the same result as an exception.
				IDataSourceManager3 mgr = dsm as IDataSourceManager3;
				if(mgr != null)
				{
					string info;
					mgr.GetActiveDataSourceInfo(type, out info);
					return info;
				}
				else
				{
					return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
		public void SetActiveDataSourceInfo(string type, string info)
		{
			if (dsm == null)
				return;
			try
			{
				// Without IDataSourceManager3 the info is not stored and no error is raised.
				IDataSourceManager3 mgr = dsm as IDataSourceManager3;
				if(mgr != null)
				{
					mgr.SetActiveDataSourceInfo(type, info);
				}
			}
			catch (Exception)
			{
			}
		}

	}
}
