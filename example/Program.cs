// The example host: it does the host application's part with the stand-ins from stubs/. It creates
// the services, creates one of the dialogs, hands it the services and shows it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.StandIns;

namespace Lornevia.RemotingServices.RemoteClientMMI.Example
{
	public static class Program
	{
		/// <summary>
		/// Where the data source manager stand-in keeps the name info of the active sources.
		/// </summary>
		public static readonly string InfoFile = Path.Combine(Path.GetTempPath(), "RemoteClientMMI.active-sources.txt");

		[STAThread]
		public static int Main(string[] args)
		{
			switch (args.FirstOrDefault())
			{
				case "transceiver" when args.Length > 1:
					TransceiverSelectionForm single = new TransceiverSelectionForm();
					Select(single, args, manager => new[] { single.ApplicationType });
					return 0;
				case "transceivers" when args.Length > 1:
					Select(new TransceiversSelectionForm(), args, BeamFormerTypes);
					return 0;
				case "login" when args.Length > 1:
					RemoteUserForm login = new RemoteUserForm(args[1], args.ElementAtOrDefault(2), args.ElementAtOrDefault(3), new HelpManagerStandIn(), args.Length > 4 ? int.Parse(args[4]) : 0);
					Console.WriteLine(login.ShowDialog() + ": userName=" + login.userName + " password=" + login.password + " autoLogin=" + login.autoLogin);
					return 0;
				case "installation":
					Installation(args.ElementAtOrDefault(1) ?? "example/parameters.txt");
					return 0;
			}
			Console.WriteLine("usage: transceiver|transceivers <applications file> [application type]");
			Console.WriteLine("       login <application name> [user name] [password] [auto login 0|1]");
			Console.WriteLine("       installation [parameters file]");
			return 2;
		}

		/// <summary>
		/// The services that the host hands the selection dialogs.
		/// </summary>
		public static ServiceLocator CreateServices(string applicationsFile, string infoFile)
		{
			ServiceLocator locator = new ServiceLocator();
			locator.AddService(typeof(IRemoteApplicationManager), new RemoteApplicationManagerStandIn(applicationsFile));
			locator.AddService(typeof(IDataSourceManager2), new DataSourceManagerStandIn(infoFile));
			locator.AddService(typeof(IHelpMgr), new HelpManagerStandIn());
			return locator;
		}

		/// <summary>
		/// A string third parameter sets the application type of a selection dialog.
		/// </summary>
		public static object[] Parameters(string applicationType)
		{
			return applicationType == null ? new object[0] : new object[] { null, null, applicationType };
		}

		private static void Select(BaseForm form, string[] args, Func<IRemoteApplicationManager, IEnumerable<string>> types)
		{
			ServiceLocator locator = CreateServices(args[1], InfoFile);
			RemoteApplicationManagerStandIn manager = (RemoteApplicationManagerStandIn)locator.LocateService(typeof(IRemoteApplicationManager));
			DataSourceManagerStandIn sources = (DataSourceManagerStandIn)locator.LocateService(typeof(IDataSourceManager2));
			form.AttachServices(locator, Parameters(args.ElementAtOrDefault(2)));
			form.ShowDialog();
			// A login started by OK reports to the hidden dialog.
			for (int i = 0; i < 100 && manager.OperationPending; i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			form.Dispose();
			foreach (string type in types(manager))
			{
				object active;
				string info;
				sources.GetActiveDataSourceEx(type, out active);
				sources.GetActiveDataSourceInfo(type, out info);
				Console.WriteLine(type + ": active source " + (active == null ? "none" : ((IRemoteApplication)active).UniqueName) + ", name info " + (info ?? "none"));
			}
		}

		private static IEnumerable<string> BeamFormerTypes(IRemoteApplicationManager manager)
		{
			object applications;
			manager.EnumApplicatons(out applications);
			return ((IEnumerable)applications).OfType<IRemoteApplication2>().Select(a => a.ApplicationType).Where(t => t.Contains("BeamFormer")).Distinct();
		}

		/// <summary>
		/// WPF: in a method of its own, so that Mono never compiles it for the other commands.
		/// </summary>
		private static void Installation(string parametersFile)
		{
			ParameterServerStandIn server = new ParameterServerStandIn("RemoteInstallation");
			foreach (string line in File.ReadAllLines(parametersFile))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					server.Values[line.Substring(0, split)] = line.Substring(split + 1);
			}
			ServiceLocator locator = new ServiceLocator();
			locator.AddService(typeof(IOptionsManager), new OptionsManagerStandIn());
			locator.AddService(typeof(ParameterServerStandIn), server);
			RemoteInstallationForm form = new RemoteInstallationForm();
			form.ViewModel.AttachServices(locator, new object[0]);
			form.ShowDialog();
			foreach (KeyValuePair<string, string> value in server.Values)
				Console.WriteLine(value.Key + "=" + value.Value);
		}
	}
}
