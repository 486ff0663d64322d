// Stand-in for the robot controller's operator panel (HMI, outside code): the example host. It
// creates the controller model and the LogView plug-in, and gives it what the HMI gives: soft
// keys, the soft-key bar name, OK/Cancel, Help, the Details parameter key and the message window.
// The command-line arguments go to the plug-in's Show (e.g. "20", "1010", "10 7967").
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelneVel.KRCModel.Messages;
using BelneVel.PlugIn;

namespace LogViewHost
{
	public class HostForm : Form
	{
		#region Fields

		BelneVel.KRCModel.KRCModel model;
		PlugInBase plugIn;
		Label softKeyBarLabel = new Label();
		Label helpLabel = new Label();
		ListBox messageList = new ListBox();

		#endregion

		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new HostForm(args));
		}

		public HostForm(string[] args)
		{
			Text = "LogView host";
			ClientSize = new Size(800, 600);
			model = new BelneVel.KRCModel.KRCModel(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Texts"));
			model.Messages.Changed += OnMessagesChanged;

			Type type = Type.GetType("BelneVel.LogView.LogView, LogView", true);
			PlugInPlacementAttribute placement = (PlugInPlacementAttribute)Attribute.GetCustomAttribute(type, typeof(PlugInPlacementAttribute));
			plugIn = (PlugInBase)Activator.CreateInstance(type, placement.DisplayMode, placement.CommandBarMode);
			plugIn.Dock = DockStyle.Fill;
			plugIn.SoftKeyBarChanged += delegate { softKeyBarLabel.Text = "Soft keys: " + plugIn.SoftKeyBar; };
			plugIn.HelpRequested += (sender, e) => helpLabel.Text = "Help: " + e.Module + "/" + e.Key;
			plugIn.Connect(model);
			model.Language.CurrentLanguage = "en";
			plugIn.NewLanguage();

			FlowLayoutPanel softKeys = Bar(DockStyle.Bottom, FlowDirection.LeftToRight);
			foreach (BelneVel.KRCModel.Commands.CommandItem item in plugIn.CommandMap)
			{
				int command = item.Command;
				softKeys.Controls.Add(Key(command.ToString(), delegate { plugIn.RunCommand(command); }));
			}
			softKeyBarLabel.AutoSize = helpLabel.AutoSize = true;
			softKeys.Controls.AddRange(new Control[] { softKeyBarLabel, helpLabel });

			ParamKeyButton details = plugIn.Display.ParamKeyBar[4];
			FlowLayoutPanel keys = Bar(DockStyle.Right, FlowDirection.TopDown);
			// OK and Cancel stay selectable: Enter/Escape reach them only then (PerformClick).
			Button ok = Key("OK", delegate { plugIn.Apply(); }, true);
			Button cancel = Key("Cancel", delegate { plugIn.Cancel(); }, true);
			keys.Controls.AddRange(new Control[] {
				ok, cancel,
				Key("Help", delegate { plugIn.Help(); }),
				Key(details.Text + " +", delegate { details.PerformIncrement(true); }),
				Key(details.Text + " -", delegate { details.PerformIncrement(false); }),
				Key("Show", delegate { plugIn.Show(new object[0]); }) });
			AcceptButton = ok;
			CancelButton = cancel;

			messageList.Dock = DockStyle.Bottom;
			messageList.Height = 80;
			// Double click acknowledges (removes) the selected message.
			messageList.DoubleClick += delegate
			{
				MessageData m = messageList.SelectedItem as MessageData;
				if (m != null)
					m.Remove();
			};
			messageList.Format += delegate(object sender, ListControlConvertEventArgs e)
			{
				MessageData m = (MessageData)e.ListItem;
				e.Value = m.Type + ": " + m.Text;
			};
			messageList.FormattingEnabled = true;

			Controls.AddRange(new Control[] { plugIn, keys, softKeys, messageList });
			Shown += delegate { plugIn.Show(args); };
		}

		private static FlowLayoutPanel Bar(DockStyle dock, FlowDirection direction)
		{
			FlowLayoutPanel bar = new FlowLayoutPanel();
			bar.Dock = dock;
			bar.FlowDirection = direction;
			bar.AutoSize = true;
			return bar;
		}

		/// <summary>
		/// A key of the panel; like the HMI's keys it does not take the focus from the plug-in.
		/// </summary>
		private static Button Key(string text, EventHandler click, bool selectable = false)
		{
			Button key = selectable ? new Button() : new HmiKey();
			key.TabStop = false;
			key.Text = text;
			key.AutoSize = true;
			key.Click += click;
			return key;
		}

		private class HmiKey : Button
		{
			public HmiKey()
			{
				SetStyle(ControlStyles.Selectable, false);
			}
		}

		/// <summary>
		/// Messages come from any thread; the list is refilled on the UI thread.
		/// </summary>
		private void OnMessagesChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnMessagesChanged), sender, e);
				return;
			}
			messageList.BeginUpdate();
			messageList.Items.Clear();
			messageList.Items.AddRange(model.Messages.Items);
			messageList.EndUpdate();
		}
	}
}
