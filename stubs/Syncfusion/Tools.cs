// Stand-in for Syncfusion's TabControlAdv, TabPageAdv and CheckBoxAdv (outside code, paid
// licence): WinForms' own TabControl, TabPage and CheckBox with the members LogView's designer
// code sets; appearance settings WinForms does not draw are kept as plain properties.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	public class TabControlAdv : TabControl, ISupportInitialize
	{
		Color tabPanelBackColor;

		/// <summary>
		/// The colour behind the pages: pages with a transparent BackColor show it.
		/// </summary>
		public Color TabPanelBackColor
		{
			get
			{
				return tabPanelBackColor;
			}
			set
			{
				tabPanelBackColor = value;
				Invalidate(true);
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class TabPageAdv : TabPage
	{
		public TabPageAdv()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		public bool ThemesEnabled { get; set; }

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			TabControlAdv tabControl = Parent as TabControlAdv;
			if (tabControl != null && BackColor.A < 255 && !tabControl.TabPanelBackColor.IsEmpty)
			{
				using (SolidBrush brush = new SolidBrush(tabControl.TabPanelBackColor))
				{
					e.Graphics.FillRectangle(brush, ClientRectangle);
				}
			}
			else
			{
				base.OnPaintBackground(e);
			}
		}
	}

	public class CheckBoxAdv : CheckBox, ISupportInitialize
	{
		public bool ThemesEnabled { get; set; }
		public bool StretchImage { get; set; }
		public Color BorderColor { get; set; }
		public Color HotBorderColor { get; set; }
		public Color GradientStart { get; set; }
		public Color GradientEnd { get; set; }
		public Color ShadowColor { get; set; }
		public Point ShadowOffset { get; set; }
		public Image CheckedImage { get; set; }
		public Image UncheckedImage { get; set; }
		public Image IndeterminateImage { get; set; }
		public Image DisabledImage { get; set; }
		public Image MouseOverCheckedImage { get; set; }
		public Image MouseOverUncheckedImage { get; set; }
		public Image MouseOverIndetermImage { get; set; }
		public string CheckedString { get; set; }
		public string UncheckedString { get; set; }
		public string IndeterminateString { get; set; }
		public int CheckedInt { get; set; }
		public int UncheckedInt { get; set; }
		public int IndeterminateInt { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
