/*
 * Prints the visible columns and real rows of a DataGridView through a print preview dialog.
 * Print_DataGridView takes the column and row lists once and keeps a next-row counter shared by
 * the print events. Each PrintPage call draws the header and as many rows as fit, then returns
 * where the next page starts. DlgOutport also uses VisibleColumns and CellValue, so the export
 * shows the same columns, order and display text as the printout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 打印表格：可见列按列宽比例排满页宽，每页重复列标题，先打印预览
    /// </summary>
    public static class DataGridViewPrinter
    {
        public static void Print_DataGridView(DataGridView dgv)
        {
            List<DataGridViewColumn> cols = VisibleColumns(dgv);
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (DataGridViewRow r in dgv.Rows)
                if (!r.IsNewRow) rows.Add(r);

            int next = 0;
            PrintDocument doc = new PrintDocument();
            // Resetting the counter lets the document be printed again from the preview after it
            // has already been rendered, starting at the first row.
            doc.BeginPrint += delegate { next = 0; };
            doc.PrintPage += delegate(object sender, PrintPageEventArgs e) { next = PrintPage(e, dgv.Font, cols, rows, next); };

            using (PrintPreviewDialog dlg = new PrintPreviewDialog())
            {
                dlg.Document = doc;
                dlg.ShowDialog();
            }
        }

        // 打印一页，返回下一页的首行
        private static int PrintPage(PrintPageEventArgs e, Font font, List<DataGridViewColumn> cols, List<DataGridViewRow> rows, int first)
        {
            Rectangle m = e.MarginBounds;
            float total = 0;
            foreach (DataGridViewColumn c in cols) total += c.Width;
            // Row height is the font's line height plus 8 units of padding, and the header uses
            // the same height.
            float h = font.GetHeight(e.Graphics) + 8;
            StringFormat sf = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
            float y = m.Top;

            using (Font bold = new Font(font, FontStyle.Bold))
            {
                float x = m.Left;
                foreach (DataGridViewColumn c in cols)
                {
                    // Columns share the margin width in proportion to their grid widths. With grid
                    // widths 100 and 300 and a margin width of 800, the cells are 200 and 600
                    // wide.
                    RectangleF cell = new RectangleF(x, y, m.Width * c.Width / total, h);
                    e.Graphics.FillRectangle(Brushes.LightGray, cell);
                    e.Graphics.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                    e.Graphics.DrawString(c.HeaderText, bold, Brushes.Black, cell, sf);
                    x += cell.Width;
                }
            }
            y += h;

            int i = first;
            // The i == first test lets each page take at least one row even if it does not fit, so
            // no page is empty and printing always moves forward.
            for (; i < rows.Count && (y + h <= m.Bottom || i == first); i++, y += h)
            {
                float x = m.Left;
                foreach (DataGridViewColumn c in cols)
                {
                    RectangleF cell = new RectangleF(x, y, m.Width * c.Width / total, h);
                    DataGridViewCell dc = rows[i].Cells[c.Index];
                    // Check box cells print a tick only when the value equals the column's
                    // TrueValue; other cells go through CellValue, so lookup columns print names.
                    string text = dc is DataGridViewCheckBoxCell ? (Equals(dc.Value, ((DataGridViewCheckBoxColumn)c).TrueValue) ? "√" : "") : Convert.ToString(CellValue(dc));
                    e.Graphics.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                    e.Graphics.DrawString(text, font, Brushes.Black, cell, sf);
                    x += cell.Width;
                }
            }
            // More pages are requested while rows remain, and the returned index becomes the next
            // page's first row.
            e.HasMorePages = i < rows.Count;
            return i;
        }

        // 可见列，按显示的顺序
        internal static List<DataGridViewColumn> VisibleColumns(DataGridView dgv)
        {
            List<DataGridViewColumn> cols = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn c in dgv.Columns)
                if (c.Visible) cols.Add(c);
            // Sorting by DisplayIndex follows the column order the user sees after dragging
            // columns, not the order of the Columns collection.
            cols.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
            return cols;
        }

        // 单元格的值，数据源为表的下拉列(如组别)取显示的名称
        internal static object CellValue(DataGridViewCell cell)
        {
            DataGridViewComboBoxColumn cmb = cell.OwningColumn as DataGridViewComboBoxColumn;
            // Values are matched by their string form against ValueMember, and the first match's
            // DisplayMember is returned. Unmatched values and all other columns return the raw
            // cell value.
            if (cmb != null && cmb.DataSource is DataTable)
                foreach (DataRow r in ((DataTable)cmb.DataSource).Rows)
                    if (Convert.ToString(r[cmb.ValueMember]) == Convert.ToString(cell.Value)) return r[cmb.DisplayMember];
            return cell.Value;
        }
    }
}
