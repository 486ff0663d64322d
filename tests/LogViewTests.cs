/*
 * Drives the log view through a shared host fixture, one test per job. Each test opens the view
 * and steers it with keys, soft-key commands, Apply, Cancel and Show. It then reads back grid
 * cells, the details text, values kept through TestHost.SetValue and GetValue, and the messages
 * the view sends. Entries start at row 1 and row 0 holds the column labels; column 2 shows the
 * entry number and column 3 the text. Settings a test needs are set through TestHost before
 * host.Open, and the first argument of Open matches the rows the test then expects, or is -1 where
 * it waits on a message instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BelneVel.KrcEventLog;
using NUnit.Framework;
using Syncfusion.Windows.Forms.Grid;

namespace BelneVel.LogView.Tests
{
	/// <summary>
	/// One test a job of the log view, each driving LogView as the host joins it.
	/// </summary>
	[TestFixture]
	public class LogViewTests : HostFixture
	{
		#region Jobs

		[Test]
		public void OpenListsNewestFirstNumberedDownWithFirstRowDetails()
		{
			// Three entries load; the newest comes first in row 1 and carries the highest number,
			// 3, so the numbers fall to 1 in row 3.
			host.Open(3);
			Assert.AreEqual("3", host.Cell(1, 2));
			// The newest entry's short key is untranslated, so its long text stands in.
			Assert.AreEqual("Robot moved", host.Cell(1, 3));
			Assert.AreEqual("Motor hot", host.Cell(2, 3));
			Assert.AreEqual("Started X1", host.Cell(3, 3));
			Assert.AreEqual("1", host.Cell(3, 2));
			// The details pane shows the first row's entry without any key press: it starts with
			// that entry's long text and includes its message number, 40.
			StringAssert.StartsWith("Robot moved", host.Details);
			StringAssert.Contains("Message no.: 40", host.Details);
		}

		[Test]
		public void EmptyResultSendsErrNoLogEntries()
		{
			// Only the 0x1000 category bit is kept, with the type bits 1, 2 and 4; none of the
			// sample entries matches, so the load ends empty.
			TestHost.SetValue("CurrentFilter", 0x1000 | 7);
			host.Open(-1);
			TestHost.WaitFor(() => host.HasMessage("ErrNoLogEntries"), "ErrNoLogEntries");
		}

		[Test]
		public void UnreadableLogSendsErrGettingItems()
		{
			// Mono picks its event log store from MONO_EVENTLOG_TYPE; here the local store points
			// at a folder named none under the test directory, and reading the log is expected to
			// fail.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(host.Dir, "none"));
			host.Open(-1);
			TestHost.WaitFor(() => host.HasMessage("ErrGettingItems"), "ErrGettingItems");
		}

		[Test]
		public void DetailsFollowSelectionByKeys()
		{
			host.Open(3);
			// End selects the last of the three rows.
			host.Key(Keys.End);
			Assert.AreEqual(3, host.Grid.Selections.Ranges.ActiveRange.Top);
			// A typed '$' has the code of Home but is a character, not a key.
			host.Key((Keys)'$', null, 0x102);
			Assert.AreEqual(3, host.Grid.Selections.Ranges.ActiveRange.Top);
			StringAssert.StartsWith("Robot started on X1", host.Details);
			host.Key(Keys.Up);
			// Up moves to row 2, whose details also carry the optional text line.
			StringAssert.StartsWith("Motor is hot", host.Details);
			StringAssert.Contains("Optional: opt text", host.Details);
			host.Key(Keys.Home);
			StringAssert.StartsWith("Robot moved", host.Details);
			// Enter accepts the view.
			host.Key(Keys.Enter);
			Assert.IsTrue(host.Accepted);
		}

		[Test]
		public void RefreshReloadsAndRestartsARunningLoad()
		{
			host.Open(3);
			// A fourth entry is added to the log after the first load.
			host.Write("Robot", LogCategory.Installation, EventLogEntryType.Error, 50, "Hot", "Hot_S", "");
			host.View.RunCommand((int)KeyCommands.Refresh);
			// The second Refresh may come while the first load still runs; exactly four rows must
			// follow, the newest numbered 4, so a restarted load leaves no doubled rows.
			host.View.RunCommand((int)KeyCommands.Refresh);
			host.WaitLoaded(4);
			Assert.AreEqual("4", host.Cell(1, 2));
			Assert.AreEqual(4, host.Grid.RowCount);
		}

		[Test]
		public void NextTabSwitchesTabsAndSoftKeyBar()
		{
			host.Open(3);
			TabControl tabs = host.Find<TabControl>("tabControl");
			// The log tab shows the LogViewPageLog soft-key bar; NextTab moves to the filter tab
			// and its bar, and a second NextTab wraps back to the first tab.
			Assert.AreEqual("LogViewPageLog", host.View.SoftKeyBar);
			host.View.RunCommand((int)KeyCommands.NextTab);
			Assert.AreEqual(1, tabs.SelectedIndex);
			Assert.AreEqual("LogViewPageFilter", host.View.SoftKeyBar);
			host.View.RunCommand((int)KeyCommands.NextTab);
			Assert.AreEqual(0, tabs.SelectedIndex);
		}

		[Test]
		public void ApplyFilterStoresItAndReloads()
		{
			host.Open(3);
			TreeView tree = host.Find<TreeView>("treeViewFilter");
			// Uncheck the Boot category with the CheckFilter soft key.
			tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
			host.View.RunCommand((int)KeyCommands.CheckFilter);
			// Unchecking Boot clears bit 0x100 from 0x1F00 | 7, giving the 0x1E00 | 7 stored
			// below, and the reload keeps the two entries outside Boot.
			host.View.RunCommand((int)KeyCommands.ApplyFilter);
			host.WaitLoaded(2);
			Assert.AreEqual(0x1E00 | 7, TestHost.GetValue("CurrentFilter"));
			Assert.AreEqual("Robot moved", host.Cell(1, 3));
			Assert.AreEqual("Motor hot", host.Cell(2, 3));
		}

		[Test]
		public void FilterWithoutTypeIsRefused()
		{
			host.Open(3);
			TreeView tree = host.Find<TreeView>("treeViewFilter");
			// Nodes[0].Nodes[1] groups the entry types, so unchecking it leaves no type selected.
			tree.SelectedNode = tree.Nodes[0].Nodes[1];
			host.View.RunCommand((int)KeyCommands.CheckFilter);
			host.View.RunCommand((int)KeyCommands.ApplyFilter);
			// A filter without any type is refused: nothing is stored and the three rows stay.
			Assert.IsTrue(host.HasMessage("ErrNoValidFilter"));
			Assert.IsNull(TestHost.GetValue("CurrentFilter"));
			Assert.AreEqual(3, host.Grid.RowCount);
		}

		[Test]
		public void FixedFilterHidesFilterTabAndIsNeverStored()
		{
			// A filter passed as an argument, category 0x200 with type bit 2, leaves one row and
			// hides the filter tab.
			host.Open(1, "10", (0x200 | 2).ToString());
			Assert.AreEqual(1, host.Find<TabControl>("tabControl").TabPages.Count);
			Assert.AreEqual("Motor hot", host.Cell(1, 3));
			// ApplyFilter still reloads, to three rows here, but the fixed filter never reaches
			// CurrentFilter.
			host.View.RunCommand((int)KeyCommands.ApplyFilter);
			host.WaitLoaded(3);
			Assert.IsNull(TestHost.GetValue("CurrentFilter"));
		}

		[Test]
		public void ConfigureOkStoresAndCancelLeaves()
		{
			host.Open(3);
			// Configure opens the configuration panel with its own soft-key bar, and the file box
			// first shows the default export path.
			host.View.RunCommand((int)KeyCommands.Configure);
			Assert.AreEqual("LogViewConfig", host.View.SoftKeyBar);
			TextBox file = host.Find<TextBox>("textBoxFileName");
			Assert.AreEqual(@"C:\Krc\Roboter\Log\LogBook.txt", file.Text);
			file.Text = "/tmp/cancelled.txt";
			// Cancel must leave ExportFile unset even though the box was edited.
			host.View.Cancel();
			Assert.IsNull(TestHost.GetValue("ExportFile"));
			// Showing with "20" opens the configuration panel directly.
			host.View.Show(new object[] { "20" });
			// Up and Down cycle the focus through the panel's three inputs.
			CheckBox overrun = host.Find<CheckBox>("checkBoxMessagesAfterBufferOverrun");
			// Up from the apply-filter box reaches the overrun box, and Down from the apply-filter
			// box wraps to the file box, so the order runs file, overrun, apply-filter.
			host.Key(Keys.Up, host.Find<CheckBox>("checkBoxApplyFilterWhenExport"));
			Assert.IsTrue(overrun.Focused);
			host.Key(Keys.Down, overrun);
			Assert.IsTrue(host.Find<CheckBox>("checkBoxApplyFilterWhenExport").Focused);
			host.Key(Keys.Down, host.Find<CheckBox>("checkBoxApplyFilterWhenExport"));
			Assert.IsTrue(file.Focused);
			file.Text = "/tmp/stored.txt";
			host.Find<CheckBox>("checkBoxApplyFilterWhenExport").CheckState = CheckState.Unchecked;
			// Apply stores the file name and the unchecked box as 0 in IsFilterActive, then takes
			// the panel, the file box's grandparent, off the view.
			host.View.Apply();
			Assert.AreEqual("/tmp/stored.txt", TestHost.GetValue("ExportFile"));
			Assert.AreEqual(0, TestHost.GetValue("IsFilterActive"));
			Assert.IsFalse(host.View.Controls.Contains(file.Parent.Parent));
		}

		[Test]
		public void ExportWritesTheFileWithBannerAndMessages()
		{
			string file = Path.Combine(host.Dir, "export.txt");
			// The export goes to a file in the test directory, and with reading past a buffer
			// overrun on, the fourth and older entry is loaded as well.
			TestHost.SetValue("ExportFile", file);
			TestHost.SetValue("StopReadingBufferOverrun", 0);
			host.Open(4);
			host.View.RunCommand((int)KeyCommands.Export);
			TestHost.WaitFor(() => host.HasMessage("OkLogExport"), "OkLogExport");
			// StartLogExport was shown during the export but is gone once OkLogExport arrives, and
			// the OkLogExport text names the file.
			Assert.Contains("StartLogExport", host.Seen);
			Assert.IsFalse(host.HasMessage("StartLogExport"));
			StringAssert.Contains(file, host.Message("OkLogExport"));
			// The file is written as UTF-16, which Encoding.Unicode reads.
			string text = File.ReadAllText(file, Encoding.Unicode);
			StringAssert.StartsWith("Landalia Log Export File", text);
			StringAssert.Contains("4 entries", text);
			// The overrun banner stands between Entry 2 and Entry 1 of the export.
			int banner = text.IndexOf("Buffer overrun: the entries below");
			Assert.Less(text.IndexOf("Entry 2 (Boot, Error)"), banner);
			Assert.Less(banner, text.IndexOf("Entry 1 (System, Information)"));
			StringAssert.Contains("Robot started on X1", text);
			StringAssert.Contains("Optional: opt text", text);
		}

		[Test]
		public void ExportToUnwritablePathSendsErrNoExportFileName()
		{
			// A path under a folder that does not exist cannot be written, and the view answers
			// with ErrNoExportFileName.
			TestHost.SetValue("ExportFile", "/nonexistent/dir/export.txt");
			host.Open(3);
			host.View.RunCommand((int)KeyCommands.Export);
			TestHost.WaitFor(() => host.HasMessage("ErrNoExportFileName"), "ErrNoExportFileName");
		}

		[Test]
		public void PrintLandsAsPdfAndDeletesTempFile()
		{
			// Printing is expected to go through cups-pdf into the PDF folder under HOME; the
			// files already there are listed so that only new ones are read.
			string pdfDir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
			Directory.CreateDirectory(pdfDir);
			string[] before = Directory.GetFiles(pdfDir);
			int temps = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Length;
			host.Open(-1, "1010");
			string text = string.Empty;
			TestHost.WaitFor(delegate
			{
				foreach (string pdf in Directory.GetFiles(pdfDir))
				{
					if (Array.IndexOf(before, pdf) < 0)
					{
						// pdftotext with - as the output writes the PDF's text to standard output.
						Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
						text = pdftotext.StandardOutput.ReadToEnd();
						pdftotext.WaitForExit();
					}
				}
				// The wait polls until a new PDF holds the first entry's text; text keeps the
				// output of the last new PDF read.
				return text.Contains("Robot moved");
			}, "a PDF from cups-pdf");
			StringAssert.StartsWith("Landalia Log Export File", text);
			// The count of tmp*.tmp files in the temp folder must be back where it started, so the
			// temporary print file was deleted.
			Assert.AreEqual(temps, Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Length);
		}

		[Test]
		public void HelpNamesTheSelectedEntrysModuleAndKey()
		{
			host.Open(3);
			string help = null;
			host.View.HelpRequested += (sender, e) => help = e.Module + "/" + e.Key;
			// Down selects row 2, whose entry gives module TestMod and key Hot.
			host.Key(Keys.Down);
			host.View.Help();
			Assert.AreEqual("TestMod/Hot", help);
		}

		[Test]
		public void NewLanguageRelabelsTheView()
		{
			// A German text file goes into the host's Texts folder before Open, and each key=value
			// line gives one label.
			File.WriteAllText(Path.Combine(host.Dir, "Texts/LogView.de.txt"), "LogViewTabLog=Protokoll\nLogViewColumnEntry=Eintrag\nFilterBoot=Hochlauf\nDetails=Einzelheiten\n");
			host.Open(3);
			host.Model.Language.CurrentLanguage = "de";
			// After NewLanguage, the tab, the column label in row 0, the Boot node and the fifth
			// parameter key all show the German text.
			host.View.NewLanguage();
			Assert.AreEqual("Protokoll", host.Find<TabControl>("tabControl").TabPages[0].Text);
			Assert.AreEqual("Eintrag", host.Cell(0, 3));
			Assert.AreEqual("Hochlauf", host.Find<TreeView>("treeViewFilter").Nodes[0].Nodes[0].Nodes[0].Text);
			Assert.AreEqual("Einzelheiten", host.View.Display.ParamKeyBar[4].Text);
		}

		[Test]
		public void EntriesPastAnOverrunAreGreyWhenReadOn()
		{
			TestHost.SetValue("StopReadingBufferOverrun", 0);
			host.Open(4);
			// With reading past the overrun on, a fourth row appears, and only that row past the
			// overrun gets a LightGray background.
			Assert.AreEqual("Old short", host.Cell(4, 3));
			Assert.AreEqual(System.Drawing.Color.LightGray, host.Grid[4, 3].BackColor);
			Assert.AreNotEqual(System.Drawing.Color.LightGray, host.Grid[3, 3].BackColor);
		}

		[Test]
		public void OkLeavesTheViewAndCancelsALoad()
		{
			host.Open(3);
			// Apply comes while the Refresh load may still run; the view must still leave and take
			// its tab control off.
			host.View.RunCommand((int)KeyCommands.Refresh);
			TabControl tabs = host.Find<TabControl>("tabControl");
			host.View.Apply();
			Assert.IsFalse(host.View.Controls.Contains(tabs));
			host.View.BackColor = System.Drawing.Color.Bisque;
			// Showing again loads the three rows afresh; a BackColor set after Show must still
			// reach the details box, so the box follows the view's colour rather than keeping the
			// one it had when shown.
			host.View.Show(new object[0]);
			host.WaitLoaded(3);
			host.View.BackColor = System.Drawing.Color.Azure;
			Assert.AreEqual(System.Drawing.Color.Azure, host.Find<TextBox>("textBoxDetailledDescription").BackColor);
		}

		#endregion
	}
}
