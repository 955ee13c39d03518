using System;
using System.IO;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.StandIns;
using Xunit;

namespace Lornevia.RemotingServices.RemoteClientMMI.Tests
{
	public class DataSourceManagerTests
	{
		/// <summary>
		/// One source type for every call, so the info that Exercise sets is the info the asserts
		/// read back.
		/// </summary>
		private const string Type = "SMS BeamFormer";

		/// <summary>
		/// A manager without IDataSourceManager3 whose every call fails, as a broken COM server would.
		/// </summary>
		private class FailingManager : IDataSourceManager2
		{
			public void SetActiveDataSourceEx(string sourceType, object val) { throw new InvalidOperationException(); }
			public void GetActiveDataSourceEx(string sourceType, out object pVal) { throw new InvalidOperationException(); }
			public void AddDataSourceObserverEx(object pIUnkObs, string sourceType) { throw new InvalidOperationException(); }
			public void RemoveDataSourceObserver(object pIUnkObs) { throw new InvalidOperationException(); }
		}

		/// <summary>
		/// Makes one call to each wrapper method except the info getter, in this order: observe,
		/// set the source, set its info, stop observing, read the source back. The observer is the
		/// source object itself, and the tests read the info themselves afterwards.
		/// </summary>
		private static object Exercise(DataSourceManager manager, object source, string info)
		{
			manager.AddDataSourceObserverEx(source, Type);
			manager.SetActiveDataSourceEx(Type, source);
			manager.SetActiveDataSourceInfo(Type, info);
			manager.RemoveDataSourceObserver(source);
			object active;
			manager.GetActiveDataSourceEx(Type, out active);
			return active;
		}

		[Fact]
		public void WithoutAManagerOrInfoSupportCallsAreSafeAndInfoIsNull()
		{
			// The null manager and the failing one must act alike: no exception reaches the test,
			// and both the active source and its info read back as null.
			foreach (DataSourceManager manager in new[] { new DataSourceManager(null), new DataSourceManager(new FailingManager()) })
			{
				Assert.Null(Exercise(manager, this, "Alpha@alpha-host"));
				Assert.Null(manager.GetActiveDataSourceInfo(Type));
			}
		}

		[Fact]
		public void WithTheManagerSourceAndInfoRoundTrip()
		{
			string infoFile = Path.GetTempFileName();
			DataSourceManager manager = new DataSourceManager(new DataSourceManagerStandIn(infoFile));
			// Assert.Same checks identity: the wrapper must hand back the very object it stored,
			// here the test instance itself.
			Assert.Same(this, Exercise(manager, this, "Alpha@alpha-host"));
			Assert.Equal("Alpha@alpha-host", manager.GetActiveDataSourceInfo(Type));
			File.Delete(infoFile);
		}
	}
}
