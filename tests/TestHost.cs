using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KrcEventLog;
using BelneVel.PlugIn;
using Microsoft.Win32;
using NUnit.Framework;
using Syncfusion.Windows.Forms.Grid;

namespace BelneVel.LogView.Tests
{
	/// <summary>
	/// Joins LogView as the example host does: a model, a form, Connect, the language, Show. The
	/// event log is a Mono local-file log in a temporary folder; the plug-in's registry key is
	/// cleared first and again at the end.
	/// </summary>
	internal class TestHost : IDisposable
	{
		internal const string RegKey = "SOFTWARE\\LANDALIA Roboter GmbH\\LANDALIA BOF\\OCX Control's\\LogView";
		internal readonly string Dir = Path.Combine(Path.GetTempPath(), "logview-test-" + Guid.NewGuid().ToString("N"));
		internal KRCModel.KRCModel Model;
		internal LogView View;
		internal Form Form;
		internal bool Accepted;
		internal readonly System.Collections.Generic.List<string> Seen = new System.Collections.Generic.List<string>();

		internal TestHost()
		{
			Directory.CreateDirectory(Path.Combine(Dir, "Texts"));
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Dir, "log"));
			Registry.LocalMachine.DeleteSubKeyTree(RegKey, false);
			string texts = Path.Combine(Path.GetDirectoryName(typeof(LogView).Assembly.Location), "Texts");
			File.Copy(Path.Combine(texts, "LogView.en.txt"), Path.Combine(Dir, "Texts/LogView.en.txt"));
			File.WriteAllText(Path.Combine(Dir, "Texts/TestMod.en.txt"), "Old=Old entry\nOld_S=Old short\nStarted=Robot started on %1\nStarted_S=Started %1\nHot=Motor is hot\nHot_S=Motor hot\nMoved=Robot moved\n");
		}

		/// <summary>Oldest first: one entry, an overrun, then three newer ones (the newest has an untranslated short key).</summary>
		internal TestHost WithSampleLog()
		{
			Write("Robot", LogCategory.System, EventLogEntryType.Information, 10, "Old", "Old_S", "");
			Write(Log.BufferOverrunSource, LogCategory.System, EventLogEntryType.Warning, 1, "Overrun", "Overrun", "");
			Write("Robot", LogCategory.Boot, EventLogEntryType.Error, 20, "Started", "Started_S", "", "X1");
			Write("Drives", LogCategory.User, EventLogEntryType.Warning, 30, "Hot", "Hot_S", "opt text");
			Write("Robot", LogCategory.Process, EventLogEntryType.Information, 40, "Moved", "Untranslated_S", "");
			return this;
		}

		internal void Write(string source, LogCategory category, EventLogEntryType type, int messageNo, string key, string shortKey, string optional, params string[] parameters)
		{
			if (!EventLog.SourceExists(source))
			{
				EventLog.CreateEventSource(source, Log.LogName);
			}
			string[] strings = new string[5 + parameters.Length];
			new string[] { "TestMod", key, shortKey, optional, parameters.Length.ToString() }.CopyTo(strings, 0);
			parameters.CopyTo(strings, 5);
			new EventLog(Log.LogName, ".", source).WriteEvent(new EventInstance(messageNo, (int)category, type), strings);
		}

		internal static void SetValue(string name, object value)
		{
			Registry.LocalMachine.CreateSubKey(RegKey).SetValue(name, value);
		}

		internal static object GetValue(string name)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(RegKey);
			return key == null ? null : key.GetValue(name);
		}

		/// <summary>Opens the view with the host's arguments and waits until the status bar shows the expected count.</summary>
		internal void Open(int expectedCount, params object[] args)
		{
			Model = new KRCModel.KRCModel(Path.Combine(Dir, "Texts"));
			PlugInPlacementAttribute placement = (PlugInPlacementAttribute)Attribute.GetCustomAttribute(typeof(LogView), typeof(PlugInPlacementAttribute));
			View = new LogView(placement.DisplayMode, placement.CommandBarMode);
			Form = new Form();
			Button ok = new Button();
			ok.Click += delegate { Accepted = true; };
			Form.AcceptButton = ok;
			Form.Controls.Add(ok);
			View.Dock = DockStyle.Fill;
			Form.Controls.Add(View);
			Model.Messages.Changed += delegate
			{
				lock (Seen)
				{
					foreach (BelneVel.KRCModel.Messages.MessageData m in Model.Messages.Items)
					{
						Seen.Add(m.Key);
					}
				}
			};
			Form.Show();
			View.Connect(Model);
			View.NewLanguage();
			View.Show(args);
			if (expectedCount >= 0)
			{
				WaitLoaded(expectedCount);
			}
		}

		internal void WaitLoaded(int count)
		{
			WaitFor(() => Status == count + " entries" && Grid.Selections.Ranges.ActiveRange.Top == (count > 0 ? 1 : 0), "list of " + count);
		}

		/// <summary>Pumps the message loop until the condition holds, at most 30 seconds.</summary>
		internal static void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				if (DateTime.Now > end)
				{
					throw new TimeoutException("Waited in vain for " + what);
				}
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Application.DoEvents();
		}

		internal T Find<T>(string name) where T : Control
		{
			return (T)View.Controls.Find(name, true)[0];
		}

		internal LANDALIAVirtualGrid Grid
		{
			get { return Find<LANDALIAVirtualGrid>("gridControlLogView"); }
		}

		internal string Status
		{
			get { return Find<StatusBar>("statusBarTabPageLogItems").Panels[0].Text; }
		}

		internal string Details
		{
			get { return Find<TextBox>("textBoxDetailledDescription").Text; }
		}

		internal string Cell(int row, int col)
		{
			return Grid[row, col].Text;
		}

		/// <summary>The translated text of the message with this key in the host's message window, or null.</summary>
		internal string Message(string key)
		{
			foreach (BelneVel.KRCModel.Messages.MessageData m in Model.Messages.Items)
			{
				if (m.Key == key)
				{
					return m.Text;
				}
			}
			return null;
		}

		internal bool HasMessage(string key)
		{
			return Message(key) != null;
		}

		/// <summary>A key press (or, with message 0x102, a typed character) as the message loop delivers it: PreProcessMessage first, then the window itself.</summary>
		internal void Key(Keys key, Control target = null, int message = 0x100)
		{
			target = target ?? Grid;
			Message msg = System.Windows.Forms.Message.Create(target.Handle, message, (IntPtr)(int)key, IntPtr.Zero);
			if (!target.PreProcessMessage(ref msg))
			{
				typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(target, new object[] { msg });
			}
			Application.DoEvents();
		}

		public void Dispose()
		{
			if (Form != null)
			{
				View.Cancel();
				// A load, export or print still running on the thread pool may wait on Invoke; the
				// form stays until it is done.
				WaitFor(delegate
				{
					int workers, ports, maxWorkers, maxPorts;
					ThreadPool.GetAvailableThreads(out workers, out ports);
					ThreadPool.GetMaxThreads(out maxWorkers, out maxPorts);
					return workers == maxWorkers;
				}, "background work");
				Form.Dispose();
			}
			Registry.LocalMachine.DeleteSubKeyTree(RegKey, false);
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
			Directory.Delete(Dir, true);
		}
	}

	/// <summary>
	/// A fresh host with the sample log for every test.
	/// </summary>
	public abstract class HostFixture
	{
		internal TestHost host;

		[SetUp]
		public void SetUp()
		{
			host = new TestHost().WithSampleLog();
		}

		[TearDown]
		public void TearDown()
		{
			host.Dispose();
		}
	}
}
