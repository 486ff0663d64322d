// Stand-in for the HMI's plug-in framework (outside code): the base class of a plug-in with the
// calls the HMI makes into it (connect, language, OK/Cancel, Help, soft-key commands) and the
// calls the plug-in makes back (command map, soft-key bar, help request).
using System;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn
{
	public interface IPlugIn
	{
		void Show(object[] args);
	}

	public delegate void HelpEventHandler(object sender, HelpEventArgs e);

	public class HelpEventArgs : EventArgs
	{
		public HelpEventArgs(string module, string key)
		{
			Module = module;
			Key = key;
		}

		public string Module { get; private set; }
		public string Key { get; private set; }
	}

	public class PlugInBase : UserControl
	{
		#region Fields

		protected IKRCModel krcModel;
		protected PlugInDisplay thisPlugInDisplay;
		CommandItem[] commandMap = new CommandItem[0];
		string softKeyBar = string.Empty;

		#endregion

		public event EventHandler SoftKeyBarChanged;
		public new event HelpEventHandler HelpRequested;

		public PlugInBase(DispMode dispMode, CmdBarMode commandBarMode)
		{
			thisPlugInDisplay = new PlugInDisplay(dispMode);
		}

		#region Host side

		public PlugInDisplay Display
		{
			get { return thisPlugInDisplay; }
		}

		public CommandItem[] CommandMap
		{
			get { return commandMap; }
		}

		public string SoftKeyBar
		{
			get { return softKeyBar; }
		}

		public void Connect(IKRCModel model)
		{
			krcModel = model;
			OnConnection();
		}

		public void NewLanguage()
		{
			OnNewLanguage();
		}

		public void Apply()
		{
			OnApply();
		}

		public void Cancel()
		{
			OnCancel();
		}

		public void Help()
		{
			OnShowHelp();
		}

		/// <summary>
		/// Runs the handler mapped to the command; false when the command is not mapped.
		/// </summary>
		public bool RunCommand(int command)
		{
			foreach (CommandItem item in commandMap)
			{
				if (item.Command == command)
				{
					item.Handler(new object[0]);
					return true;
				}
			}
			return false;
		}

		public virtual void Show(object[] args)
		{
			Show();
		}

		#endregion

		#region Plug-in side

		protected void SetCommandMap(CommandItem[] map)
		{
			commandMap = map ?? new CommandItem[0];
		}

		protected void SetSoftKeyBar(string name)
		{
			softKeyBar = name;
			if (SoftKeyBarChanged != null)
			{
				SoftKeyBarChanged(this, EventArgs.Empty);
			}
		}

		protected void RaiseHelp(string module, string key)
		{
			if (HelpRequested != null)
			{
				HelpRequested(this, new HelpEventArgs(module, key));
			}
		}

		protected virtual void OnConnection() { }
		protected virtual void OnShowHelp() { }
		protected virtual void OnNewLanguage() { }
		protected virtual void OnCancel() { }
		protected virtual void OnApply() { }

		#endregion
	}
}
