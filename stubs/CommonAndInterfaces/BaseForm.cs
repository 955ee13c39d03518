// Stand-in for the host window manager's dialog base (WinForms): OK, Cancel, Apply and Help
// buttons, and the calls through which the host hands a dialog its services.
using System;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;

namespace Lornevia.CommonAndInterfaces.Utility
{
	public class BaseForm : Form
	{
		protected Button ButtonOk = new Button { Name = "ButtonOk", Text = "OK" };
		protected Button ButtonCancel = new Button { Name = "ButtonCancel", Text = "Cancel" };
		protected Button ButtonApply = new Button { Name = "ButtonApply", Text = "Apply" };
		protected Button ButtonHelp = new Button { Name = "ButtonHelp", Text = "Help" };
		protected string HelpId;
		private ServiceLocator serviceLocator;

		public BaseForm()
		{
			Controls.AddRange(new Control[] { ButtonOk, ButtonCancel, ButtonApply, ButtonHelp });
			ButtonOk.Click += (s, e) => { if (!ButtonApply.Enabled || AcceptChanges()) { DialogResult = DialogResult.OK; Close(); } };
			ButtonCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
			ButtonApply.Click += (s, e) => AcceptChanges();
			ButtonHelp.Click += (s, e) => ((IHelpMgr)serviceLocator.LocateService(typeof(IHelpMgr))).ShowHelp(this, HelpId);
		}

		/// <summary>
		/// Called by the host before the dialog is shown.
		/// </summary>
		public void AttachServices(ServiceLocator locator, object[] parameters)
		{
			serviceLocator = locator;
			AcquireServices(locator, parameters);
		}

		protected virtual void AcquireServices(ServiceLocator locator, object[] parameters) { }
		protected virtual bool NotifyActivating(int mode) { return true; }
		protected virtual void ReleaseServices() { }
		protected virtual bool AcceptChanges() { return true; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			NotifyActivating(0);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && serviceLocator != null)
			{
				serviceLocator = null;
				ReleaseServices();
			}
			base.Dispose(disposing);
		}
	}
}
