// Stand-ins for three host services: the help manager (prints the topic), the options manager
// (a licence check: it never enables an option) and the parameter server (values by name).
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.StandIns
{
	public class HelpManagerStandIn : IHelpMgr
	{
		public void ShowHelp(object owner, string topic)
		{
			Console.WriteLine("Help: " + topic);
		}
	}

	public class OptionsManagerStandIn : IOptionsManager
	{
		private readonly List<IOptionProvider> providers = new List<IOptionProvider>();

		public void RegisterOptionProvider(IOptionProvider provider)
		{
			providers.Add(provider);
			provider.VerifyOptionState();
		}

		public bool RequestOptionState(string option)
		{
			return false;
		}
	}

	public class ParameterServerStandIn
	{
		private static readonly Dictionary<string, ParameterServerStandIn> servers = new Dictionary<string, ParameterServerStandIn>();
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public readonly string Name;
		public event Action<string, string> ValueChanged;

		public ParameterServerStandIn(string name)
		{
			Name = name;
			servers[name] = this;
		}

		public static ParameterServerStandIn Find(string name)
		{
			return servers[name];
		}

		public IDictionary<string, string> Values { get { return values; } }

		public string GetValue(string name)
		{
			string value;
			values.TryGetValue(name, out value);
			return value;
		}

		public void SetValue(string name, string value)
		{
			if (GetValue(name) == value)
				return;
			values[name] = value;
			if (ValueChanged != null)
				ValueChanged(name, value);
		}
	}
}
