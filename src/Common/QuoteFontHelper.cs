/*
 * Applies font size presets and bold on or off to two kinds of grid: a DevExpress GridView and a
 * TableControl. The size methods turn a preset into a point size plus DPI-scaled header and row
 * heights. They build a new Font from the current row font and share it between the row appearance
 * and every column. The GridView overloads apply the font to column headers, while the
 * TableControl extension overloads apply it to column cells. The bold methods keep the current
 * size and only change the Bold flag.
 */
using System.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TBControls.TableControl;
using BriviVik.Modules.Model;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.Common
{
	public static class QuoteFontHelper
	{
		/// <summary>
		/// For example, x2 gives a 13-point font, a header height of DpiH(32) and a row height of
		/// DpiH(30), each scaled by Win32Helper.DpiH before being assigned.
		/// </summary>
		public static void SetFontSize(GridView mainView, TBFontSize fsize)
		{
			float fontSize = 1;
			int colHeight = 0;
			int rowHeight = 0;

			switch (fsize)
			{
				case TBFontSize.x0:
					fontSize = 18f;
					colHeight = Win32Helper.DpiH(40);
					rowHeight = Win32Helper.DpiH(35);
					break;
				case TBFontSize.x1:
					fontSize = 15f;
					colHeight = Win32Helper.DpiH(35);
					rowHeight = Win32Helper.DpiH(32);
					break;
				case TBFontSize.x2:
					fontSize = 13f;
					colHeight = Win32Helper.DpiH(32);
					rowHeight = Win32Helper.DpiH(30);
					break;
				case TBFontSize.x3:
					fontSize = 10.5f;
					colHeight = Win32Helper.DpiH(25);
					rowHeight = Win32Helper.DpiH(28);
					break;
				case TBFontSize.x4:
					fontSize = 9f;
					colHeight = Win32Helper.DpiH(24);
					rowHeight = Win32Helper.DpiH(24);
					break;
			}

			// change font size.
			var font = mainView.Appearance.Row.Font;
			// Font objects cannot be resized in place, so a new one is built that keeps the row
			// font's family, style and unit and changes only the size.
			var fontNew = new Font(font.FontFamily, fontSize, font.Style, font.Unit);
			for (var i = 0; i < mainView.Columns.Count; i++)
			{
				// Every column header gets the same Font instance as the rows, so headers and rows
				// switch size together.
				mainView.Columns[i].AppearanceHeader.Font = fontNew;
			}

			mainView.Appearance.Row.Font = fontNew;
			mainView.ColumnPanelRowHeight = colHeight;
			mainView.RowHeight = rowHeight;
		}

		public static void SetFontBold(GridView mainView, bool isFontBold)
		{
			var font = mainView.Appearance.Row.Font;
			var style = font.Style;
			if (isFontBold)
			{
				style |= FontStyle.Bold;
			}
			else
			{
				// Checking the flag first means the XOR below can only clear Bold and never turn
				// it on.
				if ((style & FontStyle.Bold) == FontStyle.Bold)
				{
					style ^= FontStyle.Bold;
				}
			}

			// The size is taken from the current row font, so a size set earlier by SetFontSize is
			// kept.
			var fontNew = new Font(font.FontFamily, font.Size, style, font.Unit);

			for (var i = 0; i < mainView.Columns.Count; i++)
			{
				mainView.Columns[i].AppearanceHeader.Font = fontNew;
			}

			mainView.Appearance.Row.Font = fontNew;
		}

		/// <summary>
		/// Extension method with the same presets as the GridView overload; it sizes column cells
		/// and writes ColumnHeadersHeight and DataRowHeight.
		/// </summary>
		public static void SetFontSize(this TableControl mainView, TBFontSize fsize)
		{
			float fontSize = 1;
			int colHeight = 0;
			int rowHeight = 0;

			switch (fsize)
			{
				case TBFontSize.x0:
					fontSize = 18f;
					colHeight = Win32Helper.DpiH(40);
					rowHeight = Win32Helper.DpiH(35);
					break;
				case TBFontSize.x1:
					fontSize = 15f;
					colHeight = Win32Helper.DpiH(35);
					rowHeight = Win32Helper.DpiH(32);
					break;
				case TBFontSize.x2:
					fontSize = 13f;
					colHeight = Win32Helper.DpiH(32);
					rowHeight = Win32Helper.DpiH(30);
					break;
				case TBFontSize.x3:
					fontSize = 10.5f;
					colHeight = Win32Helper.DpiH(25);
					rowHeight = Win32Helper.DpiH(28);
					break;
				case TBFontSize.x4:
					fontSize = 9f;
					colHeight = Win32Helper.DpiH(24);
					rowHeight = Win32Helper.DpiH(24);
					break;
			}

			// change font size.
			var font = mainView.Appearances.Row.Font;
			var fontNew = new Font(font.FontFamily, fontSize, font.Style, font.Unit);
			for (var i = 0; i < mainView.Columns.Count; i++)
			{
				// Here the font is set on each column's cell appearance rather than on its header.
				mainView.Columns[i].AppearanceCell.Font = fontNew;
			}

			mainView.Appearances.Row.Font = fontNew;
			mainView.ColumnHeadersHeight = colHeight;
			mainView.DataRowHeight = rowHeight;
		}

		public static void SetFontBold(this TableControl mainView, bool isFontBold)
		{
			var font = mainView.Appearances.Row.Font;
			var style = font.Style;
			if (isFontBold)
			{
				style |= FontStyle.Bold;
			}
			else
			{
				if ((style & FontStyle.Bold) == FontStyle.Bold)
				{
					style ^= FontStyle.Bold;
				}
			}

			var fontNew = new Font(font.FontFamily, font.Size, style, font.Unit);

			for (var i = 0; i < mainView.Columns.Count; i++)
			{
				mainView.Columns[i].AppearanceCell.Font = fontNew;
			}

			mainView.Appearances.Row.Font = fontNew;
		}
	}
}
