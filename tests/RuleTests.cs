using System;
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
			int filter = 0x200 | 0x800 | 2 | 4;
			TestHost.SetValue("CurrentFilter", filter);
			host.Open(1);
			TreeNode all = host.Find<TreeView>("treeViewFilter").Nodes[0];
			Assert.IsFalse(all.Checked);
			Assert.IsTrue(all.Nodes[0].Nodes[1].Checked);
			Assert.IsFalse(all.Nodes[0].Nodes[0].Checked);
			Assert.IsFalse(all.Nodes[1].Checked);
			host.View.RunCommand((int)KeyCommands.ApplyFilter);
			Assert.AreEqual(filter, TestHost.GetValue("CurrentFilter"));
		}

		[Test]
		public void CheckingAGroupChecksItsChildrenAndAll()
		{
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
	}
}
