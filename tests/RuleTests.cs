/*
 * Tests the rules the job tests lean on: how a stored filter maps to the filter tree and back, and
 * how checking a group spreads through the tree. It also covers how the configuration panel keeps
 * the overrun setting and fills in the installation folder, when LogViewData raises DataChanged,
 * and where PrintLog puts its footer. The print test calls PrintLog's private page handler by
 * reflection on a bitmap, so no printer is needed.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace BelneVel.LogView.Tests
{
	/// <summary>
	/// The rules the jobs rest on, where a fault would go unseen by the job tests.
	/// </summary>
	[TestFixture]
	public class RuleTests : HostFixture
	{
		#region Filter tree

		[Test]
		public void StoredFilterSurvivesTreeRoundTrip()
		{
			// Category bits 0x200 and 0x800 with type bits 2 and 4: Boot (0x100) stays unchecked
			// and the second category is checked, while the types group and the root are unchecked
			// because type 1 is missing.
			int filter = 0x200 | 0x800 | 2 | 4;
			TestHost.SetValue("CurrentFilter", filter);
			host.Open(1);
			TreeNode all = host.Find<TreeView>("treeViewFilter").Nodes[0];
			Assert.IsFalse(all.Checked);
			Assert.IsTrue(all.Nodes[0].Nodes[1].Checked);
			Assert.IsFalse(all.Nodes[0].Nodes[0].Checked);
			Assert.IsFalse(all.Nodes[1].Checked);
			// Applying the tree unchanged must store the very value it was built from.
			host.View.RunCommand((int)KeyCommands.ApplyFilter);
			Assert.AreEqual(filter, TestHost.GetValue("CurrentFilter"));
		}

		[Test]
		public void CheckingAGroupChecksItsChildrenAndAll()
		{
			// All categories but only type 1; checking the types group also checks its third
			// child, and with every node checked the root becomes checked.
			TestHost.SetValue("CurrentFilter", 0x1F00 | 1);
			host.Open(1);
			TreeNode all = host.Find<TreeView>("treeViewFilter").Nodes[0];
			host.Find<TreeView>("treeViewFilter").SelectedNode = all.Nodes[1];
			host.View.RunCommand((int)KeyCommands.CheckFilter);
			Assert.IsTrue(all.Nodes[1].Nodes[2].Checked);
			Assert.IsTrue(all.Checked);
		}

		#endregion

		#region Configuration

		[Test]
		public void BufferOverrunSettingSurvivesThePanel()
		{
			// The panel shows the negation of the stored value and must store it back unchanged.
			TestHost.SetValue("StopReadingBufferOverrun", 0);
			// A stored 0 shows as a checked box, and Apply with the box untouched must store 0
			// again.
			host.Open(-1, "20");
			Assert.IsTrue(host.Find<CheckBox>("checkBoxMessagesAfterBufferOverrun").Checked);
			host.View.Apply();
			Assert.AreEqual(0, TestHost.GetValue("StopReadingBufferOverrun"));
		}

		[Test]
		public void InstallationDirPlaceholderIsReplaced()
		{
			string version = "SOFTWARE\\LANDALIA Roboter GmbH\\Version";
			try
			{
				// The folder is put under this key in HKEY_LOCAL_MACHINE, and the
				// %InstallationDir% placeholder must come out replaced by it; the finally block
				// deletes the key, with false so that a missing key throws nothing.
				Registry.LocalMachine.CreateSubKey(version).SetValue("InstallationDir", "/opt/krc");
				TestHost.SetValue("ExportFile", "%InstallationDir%/Log/LogBook.txt");
				host.Open(-1, "20");
				Assert.AreEqual("/opt/krc/Log/LogBook.txt", host.Find<TextBox>("textBoxFileName").Text);
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(version, false);
			}
		}

		#endregion

		#region Loading

		[Test]
		public void LogViewDataFiresAtFirstAndEveryGeneralUpdate()
		{
			// With 3 and 5, DataChanged fires when the count reaches 3, then at 5 and 10; the
			// eleventh Add raises nothing, and Clear fires once more at 0.
			LogViewData data = new LogViewData(3, 5);
			System.Collections.Generic.List<int> fired = new System.Collections.Generic.List<int>();
			data.DataChanged += delegate { fired.Add(data.Count); };
			for (int i = 0; i < 11; i++)
			{
				data.Add(i);
			}
			data.Clear();
			CollectionAssert.AreEqual(new int[] { 3, 5, 10, 0 }, fired);
		}

		#endregion

		#region Printing

		[Test]
		public void FooterLiesBelowAFullPageOfLines()
		{
			string file = Path.Combine(host.Dir, "print.txt");
			// A hundred lines are more than one page holds.
			File.WriteAllLines(file, Array.ConvertAll(new int[100], i => "Entry"));
			PrintLog printLog = new PrintLog(file, "R1");
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			using (Bitmap page = new Bitmap(850, 1100))
			using (Graphics graphics = Graphics.FromImage(page))
			using (StreamReader reader = new StreamReader(file))
			{
				graphics.Clear(Color.White);
				// The font and the reader go into PrintLog's private fields by reflection, so
				// pd_PrintPage runs directly on a bitmap Graphics with the margin box at 50, 50,
				// 750 wide and 980 high.
				typeof(PrintLog).GetField("printFont", flags).SetValue(printLog, new Font(FontFamily.GenericSansSerif, 10));
				typeof(PrintLog).GetField("streamToPrint", flags).SetValue(printLog, reader);
				PrintPageEventArgs e = new PrintPageEventArgs(graphics, new Rectangle(50, 50, 750, 980), new Rectangle(0, 0, 850, 1100), null);
				typeof(PrintLog).GetMethod("pd_PrintPage", flags).Invoke(printLog, new object[] { null, e });
				// The page must not end the job; below, InkRows gives the body's last dark row in
				// columns 50 to 150 and the footer's first in columns 600 to 800, and the footer
				// must start lower.
				Assert.IsTrue(e.HasMorePages);
				// The body lines stand at the left margin, the footer at the right one.
				Assert.Greater(InkRows(page, 600, 800)[0], InkRows(page, 50, 150)[1]);
			}
		}

		/// <summary>The first and the last row with a dark pixel between the columns from and to.</summary>
		static int[] InkRows(Bitmap page, int from, int to)
		{
			// Each row counts once: its first dark pixel sets the last row, and sets the first row
			// only if none was set yet; both stay -1 where no pixel is dark.
			int[] rows = { -1, -1 };
			for (int y = 0; y < page.Height; y++)
			{
				for (int x = from; x < to; x++)
				{
					// A brightness under 0.5 counts as ink, since the page was cleared to white.
					if (page.GetPixel(x, y).GetBrightness() < 0.5f)
					{
						rows[0] = rows[0] < 0 ? y : rows[0];
						rows[1] = y;
						break;
					}
				}
			}
			return rows;
		}

		#endregion
	}
}
