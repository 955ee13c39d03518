// Stand-in for the host application's user-side parameter classes: a proxy holds the value of one
// named parameter of a parameter server, and a set of proxies is subscribed and applied together.
using System;
using System.Collections.Generic;
using Lornevia.StandIns;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
	public class ParameterProxy
	{
		public enum ChangeType { Update, Apply }

		public class ValueChangeEventArgs : EventArgs
		{
			public ChangeType changeType;
			public object parameterValue;
		}

		public delegate void ValueChangeEventHandler(object sender, ValueChangeEventArgs args);

		public event ValueChangeEventHandler ValueChangeEvent;

		internal string Path;
		internal object Value;
		internal bool Pending;

		public ParameterProxy Initialize(string path)
		{
			Path = path;
			return this;
		}

		protected void Set(object value)
		{
			if (Convert.ToString(value) == Convert.ToString(Value))
				return;
			Value = value;
			Pending = true;
			Raise(ChangeType.Apply);
		}

		internal void Raise(ChangeType changeType)
		{
			if (ValueChangeEvent != null)
				ValueChangeEvent(this, new ValueChangeEventArgs { changeType = changeType, parameterValue = Value });
		}
	}

	public class StringParameterProxy : ParameterProxy
	{
		public string GetValue() { return Convert.ToString(Value); }
		public void SetValue(string value) { Set(value); }
	}

	public class IntParameterProxy : ParameterProxy
	{
		public int GetValue() { return Convert.ToInt32(Value); }
		public void SetValue(int value) { Set(value); }
	}

	public class ParameterSet
	{
		private readonly List<ParameterProxy> proxies = new List<ParameterProxy>();
		private ParameterServerStandIn server;

		public void Add(ParameterProxy proxy)
		{
			proxies.Add(proxy);
		}

		/// <summary>
		/// Connects every proxy to the server of that name and delivers the values it holds.
		/// </summary>
		public void Subscribe(string prefix)
		{
			server = ParameterServerStandIn.Find(prefix);
			server.ValueChanged += Deliver;
			foreach (ParameterProxy proxy in proxies)
			{
				string value = server.GetValue(proxy.Path);
				if (value != null)
					Deliver(proxy.Path, value);
			}
		}

		/// <summary>
		/// Writes the pending values to the server.
		/// </summary>
		public void Apply()
		{
			foreach (ParameterProxy proxy in proxies)
			{
				if (!proxy.Pending)
					continue;
				proxy.Pending = false;
				server.SetValue(proxy.Path, Convert.ToString(proxy.Value));
			}
		}

		private void Deliver(string name, string value)
		{
			foreach (ParameterProxy proxy in proxies.FindAll(p => p.Path == name))
			{
				proxy.Value = value;
				proxy.Pending = false;
				proxy.Raise(ParameterProxy.ChangeType.Update);
			}
		}
	}
}
