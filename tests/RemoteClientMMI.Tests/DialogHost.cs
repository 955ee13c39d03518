using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.RemotingServices.RemoteClientMMI.Example;
using Lornevia.StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lornevia.RemotingServices.RemoteClientMMI.Tests
{
	/// <summary>
	/// Opens a selection dialog as the example host does, with the stand-ins from stubs/.
	/// </summary>
	public sealed class DialogHost : IDisposable
	{
		public readonly string ApplicationsFile = Path.GetTempFileName();
		private readonly string infoFile = Path.GetTempFileName();
		public readonly Form Form;
		public readonly RemoteApplicationManagerStandIn Manager;
		public readonly DataSourceManagerStandIn Sources;
		/// <summary>
		/// What was traced while the dialog was open, such as an exception thrown by a callback.
		/// </summary>
		public readonly StringWriter Traced = new StringWriter();
		private readonly TraceListener listener;

		public DialogHost(BaseForm form, string storedInfo = "")
		{
			File.WriteAllLines(ApplicationsFile, new[] {
				"Alpha;SMS BeamFormer;Bow array;127.0.0.11;alpha-host;1",
				"Bravo;SMS BeamFormer;Stern array;127.0.0.12;bravo-host;1",
				"Charlie;SMS BeamFormer;Spare array;127.0.0.13;charlie-host;0",
				"Delta;SHH BeamFormer;Hull array;127.0.0.21;delta-host;1",
				"Foxtrot;Sonar Display;Operator console;127.0.0.31;foxtrot-host;1" });
			File.WriteAllText(infoFile, storedInfo);
			// Added before the dialog gets its services, so the exceptions that ComCall traces
			// from dialog callbacks end up in Traced.
			listener = new TextWriterTraceListener(Traced);
			Trace.Listeners.Add(listener);
			ServiceLocator locator = Program.CreateServices(ApplicationsFile, infoFile);
			Manager = (RemoteApplicationManagerStandIn)locator.LocateService(typeof(IRemoteApplicationManager));
			Sources = (DataSourceManagerStandIn)locator.LocateService(typeof(IDataSourceManager2));
			// Parameters(null) gives an empty array, so the dialog is handed no application type.
			form.AttachServices(locator, Program.Parameters(null));
			Form = form;
			// Show returns at once, unlike ShowDialog, and DoEvents lets the queued messages run
			// before the test touches the dialog.
			form.Show();
			Application.DoEvents();
		}

		public ListView List { get { return Find<ListView>(Form, "listViewTransceivers"); } }

		public string Label(string name)
		{
			return Find<Label>(Form, name).Text;
		}

		public void Click(string button)
		{
			Find<Button>(Form, button).PerformClick();
		}

		/// <summary>
		/// Selects a row, clicks a button and pumps events until the stand-in's operations are done.
		/// </summary>
		public void SelectAndClick(int row, string button)
		{
			List.Items[row].Selected = true;
			Click(button);
			// Fails if an operation is still pending after Pump's 500 rounds of about 10 ms each,
			// roughly five seconds.
			Assert.True(Pump(() => !Manager.OperationPending));
		}

		/// <summary>
		/// Like SelectAndClick, closing the message box that the click shows; returns its caption.
		/// </summary>
		public string SelectAndClickThroughMessageBox(int row, string button)
		{
			string caption = null;
			// The timer ticks on the UI thread while the message box or Pump runs the message
			// loop. Every 100 ms it closes any open form other than the dialog and keeps that
			// form's caption. The using block stops it once the operations are done.
			using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 })
			{
				closer.Tick += (s, e) =>
				{
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form);
					if (box != null)
					{
						caption = box.Text;
						box.Close();
					}
				};
				closer.Start();
				SelectAndClick(row, button);
			}
			// Null when no other form opened while the timer ran.
			return caption;
		}

		public object ActiveSource(string type)
		{
			object active;
			Sources.GetActiveDataSourceEx(type, out active);
			return active;
		}

		public string Info(string type)
		{
			string info;
			Sources.GetActiveDataSourceInfo(type, out info);
			return info;
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			// Searches nested controls as well. It throws when no control has the name (index out
			// of range) or when the control found is not a T (invalid cast).
			return (T)form.Controls.Find(name, true)[0];
		}

		public static bool Pump(Func<bool> done)
		{
			// done is checked at most 501 times: up to 500 rounds of DoEvents and a 10 ms sleep,
			// then one last check whose result is returned. A condition that turns true during the
			// last round therefore still counts.
			for (int i = 0; i < 500 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return done();
		}

		public static string Printed(Action action)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				// Restored in finally, so an action that throws does not leave later output going
				// into this buffer. The captured text is returned trimmed, without its trailing
				// newline.
				Console.SetOut(console);
			}
			return output.ToString().Trim();
		}

		public void Dispose()
		{
			// The listener goes first, so that nothing traced later lands in this Traced.
			// Disposing the dialog lets BaseForm run ReleaseServices before the files are deleted.
			Trace.Listeners.Remove(listener);
			Form.Dispose();
			File.Delete(ApplicationsFile);
			File.Delete(infoFile);
		}
	}
}
