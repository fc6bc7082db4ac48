/*
 * Dialog that lists the columns of the "语言" row, with the number stored in AppCfg preselected.
 * Each change of selection is sent at once through the UIMsgDispather object as a "语言" message,
 * before OK is pressed. Its own BroadCast retitles the form and buttons from CulRes, and the
 * constructor calls it once.
 */
using System.Drawing;
using System.Windows.Forms;
using FRCommonClass.ControllerFrame;
using FRCommonClass.Globals;
using FRCommonClass.LittleDB;

namespace FRCommonClass.Frms
{
    // Language choice: the names are the columns of the "语言" row; a choice is sent at once.
    public class FrmLanChoice : Form, IMsgBroadCastor
    {
        readonly ComboBox lans = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        readonly Button ok = new Button { DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
        readonly Button cancel = new Button { DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

        public FrmLanChoice()
        {
            ClientSize = new Size(240, 80);
            StartPosition = FormStartPosition.CenterScreen;
            lans.Items.AddRange(UICntDicRef.Dic.Columns["语言"]);
            int lan;
            // A missing or non-numeric setting leaves lan at 0.
            int.TryParse((SpringIoc.Cxt.GetObject("AppCfg") as SimpleCfgFile)["语言"], out lan);
            lans.SelectedIndex = lan;
            // The handler is attached after the preselection, so setting the initial index sends
            // no message.
            lans.SelectedIndexChanged += (s, e) =>
                (SpringIoc.Cxt.GetObject("UIMsgDispather") as MsgDispatcher).BroadCast("语言", lans.SelectedIndex.ToString());
            AcceptButton = ok; CancelButton = cancel;
            Controls.AddRange(new Control[] { lans, ok, cancel });
            BroadCast("语言", lan.ToString());
        }

        public void BroadCast(string name, string value)
        {
            CusStrResourceCulture res = SpringIoc.Cxt.GetObject("CulRes") as CusStrResourceCulture;
            Text = res.GetString("选择语言"); ok.Text = res.GetString("OK"); cancel.Text = res.GetString("Cancel");
        }
    }
}
