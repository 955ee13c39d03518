// Stand-in for the host application's utility classes: the service locator that hands services
// to the dialogs, and the wrapper around the enumerator that EnumApplicatons hands out.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lornevia.CommonAndInterfaces.Utility
{
	public class ServiceLocator : IServiceProvider
	{
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public void AddService(Type type, object service)
		{
			services[type] = service;
		}

		public object LocateService(Type type)
		{
			object service;
			services.TryGetValue(type, out service);
			return service;
		}

		public object GetService(Type serviceType)
		{
			return LocateService(serviceType);
		}
	}

	public class ComEnumUnknown : IEnumerable
	{
		private readonly IEnumerable applications;

		public ComEnumUnknown(object enumUnknown)
		{
			applications = enumUnknown as IEnumerable;
		}

		public bool IsOK()
		{
			return applications != null;
		}

		public IEnumerator GetEnumerator()
		{
			return applications.GetEnumerator();
		}
	}
}
