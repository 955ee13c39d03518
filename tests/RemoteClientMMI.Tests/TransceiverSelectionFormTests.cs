/*
 * Tests for the single-type transceiver selection dialog, run inside a DialogHost that supplies
 * the applications file, the data-source manager and the host's recorded state. Each test picks
 * rows by index, clicks a button, then checks row text and colour, the active source and info
 * string kept under the type key, and the status labels. The fixture rows are Alpha and Bravo
 * running and Charlie stopped. Applying logs in the chosen row, stars it and turns it green, and
 * logs out the previous one. Refused or empty applies leave the previous source. Edits to the
 * applications file reach the open list only after pumping.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lornevia.StandIns;
using Xunit;

namespace Lornevia.RemotingServices.RemoteClientMMI.Tests
{
	public class TransceiverSelectionFormTests
	{
		/// <summary>
		/// Key under which the manager keeps the active source and info, and the prefix of the
		/// stored "Type=Name@host" text seeded in one test.
		/// </summary>
		private const string Type = "SMS BeamFormer";

		[Fact]
		public void OpeningListsTheTypesApplicationsAndShowsNotSet()
		{
			using (DialogHost host = new DialogHost(new TransceiverSelectionForm()))
			{
				Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, host.List.Items.Cast<ListViewItem>().Select(i => i.Text));
				// Sub-items run name, array, address, host, logged-in flag, so index 4 is the flag
				// read later.
				Assert.Equal(new[] { "Alpha", "Bow array", "127.0.0.11", "alpha-host", "no" }, host.List.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
				// Light grey marks Charlie as stopped; later tests use row 2 as the transceiver
				// that must be refused.
				Assert.Equal(Color.LightGray, host.List.Items[2].ForeColor);
				Assert.Equal("Not set", host.Label("labelName"));
			}
		}

		[Fact]
		public void StoredNameWithoutLiveSourceShowsNotConnected()
		{
			// The seeded stored name points at a host with no live Alpha, so the name is shown
			// while status and address fall back.
			using (DialogHost host = new DialogHost(new TransceiverSelectionForm(), Type + "=Alpha@elsewhere"))
			{
				Assert.Equal(new[] { "Alpha@elsewhere", "Not connected", "Unknown" }, new[] { host.Label("labelName"), host.Label("labelStatus"), host.Label("labelIP") });
			}
		}

		[Fact]
		public void ApplyLogsInTheSelectionAndLogsOutTheOldOne()
		{
			using (DialogHost host = new DialogHost(new TransceiverSelectionForm()))
			{
				host.SelectAndClick(0, "ButtonApply");
				ListViewItem alphaRow = host.List.Items[0];
				RemoteApplicationStandIn alpha = (RemoteApplicationStandIn)alphaRow.Tag;
				Assert.Equal(new[] { "* Alpha", "yes" }, new[] { alphaRow.Text, alphaRow.SubItems[4].Text });
				Assert.Equal(Color.Green, alphaRow.ForeColor);
				Assert.Same(alpha, host.ActiveSource(Type));
				Assert.Equal("Alpha@alpha-host", host.Info(Type));
				// AutoConnect goes to 1 on the applied source and back to 0 once another row is
				// applied.
				Assert.Equal(1, alpha.AutoConnect);
				Assert.Equal("Logged in", host.Label("labelStatus"));

				host.SelectAndClick(1, "ButtonApply");
				Assert.Equal(new[] { 0, 0 }, new[] { alpha.IsLoggedIn, alpha.AutoConnect });
				Assert.Equal("Alpha", alphaRow.Text);
				Assert.Same(host.List.Items[1].Tag, host.ActiveSource(Type));
				Assert.Equal("Bravo@bravo-host", host.Info(Type));

				// Apply with no row chosen keeps the active source.
				host.List.SelectedItems.Clear();
				host.Click("ButtonApply");
				// Apply with nothing selected goes through the manager, so the test pumps until no
				// operation is pending before checking Bravo is still active and logged in.
				Assert.True(DialogHost.Pump(() => !host.Manager.OperationPending));
				Assert.Same(host.List.Items[1].Tag, host.ActiveSource(Type));
				Assert.Equal(1, ((RemoteApplicationStandIn)host.List.Items[1].Tag).IsLoggedIn);
			}
		}

		[Fact]
		public void ApplyOnAStoppedTransceiverIsRefused()
		{
			using (DialogHost host = new DialogHost(new TransceiverSelectionForm()))
			{
				// SelectAndClickThroughMessageBox dismisses the box and returns its text; applying
				// stopped row 2 is refused.
				Assert.Equal("Transceiver selection rejected", host.SelectAndClickThroughMessageBox(2, "ButtonApply"));
				Assert.Null(host.ActiveSource(Type));
				Assert.Null(host.Info(Type));
				Assert.Equal("Not set", host.Label("labelName"));

				// A working active source stays when a stopped one is refused.
				host.SelectAndClick(0, "ButtonApply");
				Assert.Equal("Transceiver selection rejected", host.SelectAndClickThroughMessageBox(2, "ButtonApply"));
				Assert.Same(host.List.Items[0].Tag, host.ActiveSource(Type));
				Assert.Equal(1, ((RemoteApplicationStandIn)host.List.Items[0].Tag).IsLoggedIn);
				Assert.Equal("Alpha@alpha-host", host.Label("labelName"));
			}
		}

		[Fact]
		public void LogInAndLogOutActOnTheSelectedRow()
		{
			using (DialogHost host = new DialogHost(new TransceiverSelectionForm()))
			{
				host.SelectAndClick(2, "buttonLogin");
				// Logging in to stopped Charlie reports a time-out in the status line instead of
				// raising a box.
				Assert.Equal("Logging in to Charlie@charlie-host - time out", host.Label("labelStatusInfo"));

				host.SelectAndClick(0, "buttonLogin");
				Assert.Equal("yes", host.List.Items[0].SubItems[4].Text);
				host.SelectAndClick(0, "buttonLogout");
				Assert.Equal("no", host.List.Items[0].SubItems[4].Text);
				// Logging out row 0, never applied here, leaves no active source.
				Assert.Null(host.ActiveSource(Type));
				Assert.Equal("", host.Traced.ToString());
			}
		}

		[Fact]
		public void HelpShowsTheSelectionTopic()
		{
			using (DialogHost host = new DialogHost(new TransceiverSelectionForm()))
			{
				Assert.Equal("Help: mbs_para_transceiver_selection.html", DialogHost.Printed(() => host.Click("ButtonHelp")));
			}
		}

		[Fact]
		public void OpenDialogFollowsTheNetworkAndTheDataSourceManager()
		{
			using (DialogHost host = new DialogHost(new TransceiverSelectionForm()))
			{
				// The line format is name;type;array;address;host;running flag, and the list only
				// picks up the new row after pumping.
				File.AppendAllText(host.ApplicationsFile, "Golf;SMS BeamFormer;New array;127.0.0.14;golf-host;1\n");
				Assert.True(DialogHost.Pump(() => host.List.Items.Count == 4));

				// Flipping Alpha's last field from 1 to 0 turns its row light grey once pumped.
				File.WriteAllText(host.ApplicationsFile, File.ReadAllText(host.ApplicationsFile).Replace("alpha-host;1", "alpha-host;0"));
				Assert.True(DialogHost.Pump(() => host.List.Items[0].ForeColor == Color.LightGray));

				// Setting the source on the manager directly, not through the form, updates the
				// star and name label with no pumping.
				host.Sources.SetActiveDataSourceEx(Type, host.List.Items[1].Tag);
				Assert.Equal("* Bravo", host.List.Items[1].Text);
				Assert.Equal("Bravo@bravo-host", host.Label("labelName"));
			}
		}
	}
}
