/*
 * Main window: a grid with one row per UI reference name, kept in the row's Tag, showing its text
 * in the current language and the number memory holds at its address. Ending an edit sends the
 * row's name and the typed text through the UIMsgDispather object. BroadCast ignores its arguments
 * and refills the title and every row, so whatever message reaches it, the grid shows the current
 * language and memory.
 */
using System;
using System.Windows.Forms;
using FRCommonClass.ControllerFrame;
using FRCommonClass.ControllerFrame.WorkEnvironment;
using FRCommonClass.Globals;

namespace LXC706
{
    // A row per UI reference: its text and its value in memory; an edited value is sent on.
    public class FrmMain : Form, IMsgBroadCastor
    {
        readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false,
            ColumnHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };

        public FrmMain()
        {
            grid.Columns.Add("text", ""); grid.Columns.Add("value", "");
            grid.Columns[0].ReadOnly = true;
            // Rows follow the order of UIRefs.Names.
            foreach (string name in UICntDicRef.Dic.UIRefs.Names) grid.Rows[grid.Rows.Add()].Tag = name;
            grid.CellEndEdit += (s, e) => (SpringIoc.Cxt.GetObject("UIMsgDispather") as MsgDispatcher)
                .BroadCast((string)grid.Rows[e.RowIndex].Tag, Convert.ToString(grid[1, e.RowIndex].Value));
            Controls.Add(grid);
            BroadCast(null, null);
        }

        public void BroadCast(string name, string value)
        {
            CusStrResourceCulture res = SpringIoc.Cxt.GetObject("CulRes") as CusStrResourceCulture;
            GeneralRefCon refs = CWorkEnvRef.env.GeneralRefCon;
            Text = res.GetString("标题");
            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Cells[0].Value = res.GetString((string)row.Tag);
                row.Cells[1].Value = refs.Mems.GetAlignmentOrBitLenValue(refs.GetAddrFrmUIRef((string)row.Tag)).ToString();
            }
        }
    }
}
