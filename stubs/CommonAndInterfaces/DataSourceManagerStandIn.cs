// Stand-in for the host's data source manager: the active source and its name info per application
// type. The name info is kept in a small text file (type=name lines), so it survives a restart.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;

namespace Lornevia.StandIns
{
	public class DataSourceManagerStandIn : IDataSourceManager3
	{
		private readonly string infoFile;
		private readonly Dictionary<string, object> activeSources = new Dictionary<string, object>();
		private readonly Dictionary<string, string> infos = new Dictionary<string, string>();
		private readonly List<KeyValuePair<object, string>> observers = new List<KeyValuePair<object, string>>();

		public DataSourceManagerStandIn(string infoFile)
		{
			this.infoFile = infoFile;
			if (File.Exists(infoFile))
			{
				foreach (string line in File.ReadAllLines(infoFile))
				{
					int split = line.IndexOf('=');
					if (split > 0)
						infos[line.Substring(0, split)] = line.Substring(split + 1);
				}
			}
		}

		public void SetActiveDataSourceEx(string sourceType, object val)
		{
			activeSources[sourceType] = val;
			foreach (KeyValuePair<object, string> observer in observers.ToList())
			{
				if (observer.Value == sourceType)
					RemoteApplicationManagerStandIn.ComCall(() => ((IDataSourceObserver2)observer.Key).NotifyActiveSourceApplicationChanged(val));
			}
		}

		public void GetActiveDataSourceEx(string sourceType, out object pVal)
		{
			activeSources.TryGetValue(sourceType, out pVal);
		}

		public void AddDataSourceObserverEx(object pIUnkObs, string sourceType)
		{
			observers.Add(new KeyValuePair<object, string>(pIUnkObs, sourceType));
		}

		public void RemoveDataSourceObserver(object pIUnkObs)
		{
			observers.RemoveAll(o => o.Key == pIUnkObs);
		}

		public void GetActiveDataSourceInfo(string sourceType, out string info)
		{
			infos.TryGetValue(sourceType, out info);
		}

		public void SetActiveDataSourceInfo(string sourceType, string info)
		{
			infos[sourceType] = info;
			File.WriteAllLines(infoFile, infos.Select(i => i.Key + "=" + i.Value));
		}
	}
}
