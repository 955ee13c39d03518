using System.Windows.Forms;
using Lornevia.StandIns;
using Xunit;

namespace Lornevia.RemotingServices.RemoteClientMMI.Tests
{
	public class RemoteUserFormTests
	{
		/// <summary>
		/// Show is needed before clicking, because Button.PerformClick does nothing on a control
		/// that cannot be selected, and a hidden form's buttons cannot be.
		/// </summary>
		private static RemoteUserForm Open(int autoLogin)
		{
			RemoteUserForm form = new RemoteUserForm("Alpha", "operator", "secret", new HelpManagerStandIn(), autoLogin);
			form.Show();
			return form;
		}

		private static void Click(Form form, string button)
		{
			DialogHost.Find<Button>(form, button).PerformClick();
		}

		[Fact]
		public void OkReturnsWhatWasTypedAndAutoLoginAsOneOrZero()
		{
			// Passing 5 shows that OK reports the checkbox as 1, not the number passed in; the
			// password box is left alone, so "secret" comes back unchanged.
			using (RemoteUserForm form = Open(5))
			{
				Assert.Equal("Log in: Alpha", form.Text);
				DialogHost.Find<TextBox>(form, "textUserName").Text = "captain";
				Click(form, "buttonOk");
				Assert.Equal(new object[] { DialogResult.OK, "captain", "secret", 1 }, new object[] { form.DialogResult, form.userName, form.password, form.autoLogin });
			}
			using (RemoteUserForm form = Open(1))
			{
				DialogHost.Find<CheckBox>(form, "checkBoxAutoLogin").Checked = false;
				Click(form, "buttonOk");
				Assert.Equal(0, form.autoLogin);
			}
		}

		[Fact]
		public void CancelLeavesTheDefaults()
		{
			using (RemoteUserForm form = Open(1))
			{
				Click(form, "buttonCancel");
				// Cancel yields null names and autoLogin 0 even though 1 was passed, so callers
				// must check DialogResult before trusting the fields.
				Assert.Equal(new object[] { DialogResult.Cancel, null, null, 0 }, new object[] { form.DialogResult, form.userName, form.password, form.autoLogin });
			}
		}

		[Fact]
		public void HelpShowsTheLogInTopic()
		{
			using (RemoteUserForm form = Open(0))
			{
				Assert.Equal("Help: ek6_para_log_in.html", DialogHost.Printed(() => Click(form, "buttonHelp")));
			}
		}
	}
}
