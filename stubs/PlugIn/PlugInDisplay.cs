// Stand-in for the HMI's plug-in display description (outside code): placement attribute, display
// and command-bar modes, and the parameter keys (+/-) beside the display.
using System;

namespace BelneVel.PlugIn
{
	public enum DispPlacement { Block }
	public enum DispMode { Full, Maximize }
	public enum CmdBarMode { Enabled }

	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInPlacementAttribute : Attribute
	{
		public PlugInPlacementAttribute(DispPlacement placement)
		{
			Placement = placement;
		}

		public DispPlacement Placement { get; private set; }
		public DispMode DisplayMode { get; set; }
		public CmdBarMode CommandBarMode { get; set; }
	}

	public class PlugInDisplay
	{
		ParamKeyButton[] paramKeyBar = new ParamKeyButton[8];

		public PlugInDisplay(DispMode displayMode)
		{
			DisplayMode = displayMode;
			for (int i = 0; i < paramKeyBar.Length; i++)
			{
				paramKeyBar[i] = new ParamKeyButton();
			}
		}

		public DispMode DisplayMode { get; set; }

		public ParamKeyButton[] ParamKeyBar
		{
			get { return paramKeyBar; }
		}
	}

	public delegate void IncrementEventHandler(object sender, IncrementEventArgs e);

	public class IncrementEventArgs : EventArgs
	{
		public IncrementEventArgs(bool plus)
		{
			Plus = plus;
		}

		public bool Plus { get; private set; }
	}

	/// <summary>
	/// One parameter key: a label and a +/- pair.
	/// </summary>
	public class ParamKeyButton
	{
		public event IncrementEventHandler Increment;

		public ParamKeyButton()
		{
			Text = string.Empty;
			Enabled = true;
		}

		public string Text { get; set; }
		public bool Enabled { get; set; }

		public void PerformIncrement(bool plus)
		{
			if (Enabled && Increment != null)
			{
				Increment(this, new IncrementEventArgs(plus));
			}
		}
	}
}
