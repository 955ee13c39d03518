/*
 * Tests for the multi-type selection dialog, which lists BeamFormers of every type and adds a type
 * column, so the logged-in flag moves to index 5. Apply keeps one active source per type: Alpha
 * for SMS and Delta for SHH coexist. labelName follows the active source of the selected row's
 * type. Empty or stopped applies leave the sources as they were.
 */
using System.Linq;
using System.Windows.Forms;
using Lornevia.StandIns;
using Xunit;

namespace Lornevia.RemotingServices.RemoteClientMMI.Tests
{
	public class TransceiversSelectionFormTests
	{
		[Fact]
		public void ListsEveryBeamFormerAndKeepsAnActiveSourcePerType()
		{
			using (DialogHost host = new DialogHost(new TransceiversSelectionForm()))
			{
				Assert.Equal(new[] { "Alpha", "Bravo", "Charlie", "Delta" }, host.List.Items.Cast<ListViewItem>().Select(i => i.Text));
				// Delta is the only SHH row; the type sits between array and address.
				Assert.Equal(new[] { "Delta", "Hull array", "SHH BeamFormer", "127.0.0.21", "delta-host", "no" }, host.List.Items[3].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

				host.SelectAndClick(0, "ButtonApply");
				Assert.Same(host.List.Items[0].Tag, host.ActiveSource("SMS BeamFormer"));

				host.List.Items[3].Selected = true;
				// Selecting Delta before any SHH apply shows "Not set", since the label reads the
				// selected row's type.
				Assert.Equal("Not set", host.Label("labelName"));
				host.SelectAndClick(3, "ButtonApply");
				Assert.Same(host.List.Items[3].Tag, host.ActiveSource("SHH BeamFormer"));
				Assert.Equal("Delta@delta-host", host.Info("SHH BeamFormer"));
				Assert.Same(host.List.Items[0].Tag, host.ActiveSource("SMS BeamFormer"));
				Assert.Equal("Alpha@alpha-host", host.Info("SMS BeamFormer"));

				host.List.Items[0].Selected = true;
				// Reselecting Alpha switches the label back to the SMS source.
				Assert.Equal("Alpha@alpha-host", host.Label("labelName"));

				// Apply with no row chosen, or on a stopped one, keeps the active source.
				host.List.SelectedItems.Clear();
				host.Click("ButtonApply");
				// An empty apply, then stopped Charlie, both leave Alpha active and logged in.
				Assert.Equal("Transceiver selection rejected", host.SelectAndClickThroughMessageBox(2, "ButtonApply"));
				Assert.Same(host.List.Items[0].Tag, host.ActiveSource("SMS BeamFormer"));
				Assert.Equal(1, ((RemoteApplicationStandIn)host.List.Items[0].Tag).IsLoggedIn);
			}
		}

		[Fact]
		public void LogInAndLogOutActOnTheSelectedRow()
		{
			using (DialogHost host = new DialogHost(new TransceiversSelectionForm()))
			{
				host.SelectAndClick(0, "buttonLogin");
				// The flag is at index 5 here because of the extra type column.
				Assert.Equal("yes", host.List.Items[0].SubItems[5].Text);
				Assert.Equal("", host.Traced.ToString());

				host.SelectAndClick(2, "buttonLogout");
				// Logging out stopped Charlie keeps the OK button enabled.
				Assert.True(DialogHost.Find<Button>(host.Form, "ButtonOk").Enabled);
			}
		}
	}
}
