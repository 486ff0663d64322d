// Stand-in for Syncfusion's BrushInfo (outside code, paid licence): a solid colour or a two-colour
// gradient, as the grid's designer code sets it on the header and standard styles.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Syncfusion.Drawing
{
	public enum GradientStyle
	{
		None,
		Horizontal,
		Vertical
	}

	public class BrushInfoColorArrayList : List<Color>
	{
		public BrushInfoColorArrayList(Color[] colors) : base(colors)
		{
		}
	}

	public class BrushInfo
	{
		GradientStyle style;
		BrushInfoColorArrayList colors;

		public BrushInfo(Color color) : this(GradientStyle.None, new BrushInfoColorArrayList(new Color[] { color }))
		{
		}

		public BrushInfo(GradientStyle style, BrushInfoColorArrayList colors)
		{
			this.style = style;
			this.colors = colors;
		}

		/// <summary>
		/// A gradient runs from the first colour to the last across the bounds.
		/// </summary>
		internal Brush CreateBrush(Rectangle bounds)
		{
			if (style == GradientStyle.None || colors.Count < 2 || bounds.Width <= 0 || bounds.Height <= 0)
			{
				return new SolidBrush(colors.Count > 0 ? colors[0] : Color.Empty);
			}
			return new LinearGradientBrush(bounds, colors[0], colors[colors.Count - 1],
				style == GradientStyle.Horizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical);
		}
	}
}
