/*
 * End-to-end tests that run the program's entry point on an STA thread in the test output folder,
 * reset the files it reads and writes before each run, and act on open forms from
 * Application.Idle. The main test picks the second language and edits two values. It then checks
 * the texts shown, the saved language, the config written back and the log, and finally checks
 * that a run without the UIRefs folder leaves the config alone. The other tests cover cancelling
 * the language dialog, a missing AppCfg.dat, and bit writes that share bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FRCommonClass.LittleDB.MemDB;
using LXC706;
using Xunit;

public class ProgramTests
{
    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

    public ProgramTests() { Environment.CurrentDirectory = Dir; }

    static string Read(string file) { return File.ReadAllText(file).Trim(); }

    // Runs the program in the test output with this AppCfg.dat (null: none), no user.dat and no log;
    // play acts as the user on each open form whenever the program is idle.
    static void Run(string appCfg, Action<Form> play)
    {
        File.Delete("user.dat"); File.Delete("AppCfg.dat");
        if (appCfg != null) File.WriteAllText("AppCfg.dat", appCfg + "\nUIDicEncrypt=False");
        if (Directory.Exists("Log")) Directory.Delete("Log", true);
        Trace.Listeners.Clear();
        GC.Collect(); GC.WaitForPendingFinalizers();
        // The forms are copied to a list first because play may close one, which would change
        // Application.OpenForms during the loop.
        EventHandler idle = (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) play(f); };
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            Application.Idle += idle;
            // The exception is caught on the worker thread so that Assert.Null can report it on
            // the test thread.
            try { typeof(FrmMain).Assembly.EntryPoint.Invoke(null, null); }
            catch (Exception e) { error = e; }
            finally { Application.Idle -= idle; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start(); thread.Join();
        Assert.Null(error);
    }

    [Fact]
    public void StartChooseLanguageEditAndExit()
    {
        File.WriteAllText("UIRef2Mem2Cfg/params.uiref", "温度=2.0:16,25\n速度=4.0:16,100");
        Directory.CreateDirectory("UIRef2Mem");
        File.WriteAllText("UIRef2Mem/later.uiref", "x=4.0:16,7");
        string shown = "";
        Run("显示语言配置界面=1\n厂家版本=1\n语言=0", f =>
        {
            if (!(f is FrmMain))
            {
                // Setting the index sends the language message at once, so the title read next is
                // expected in the new language.
                f.Controls.OfType<ComboBox>().Single().SelectedIndex = 1;
                shown = f.Text;
                ((Button)f.AcceptButton).PerformClick();
                return;
            }
            DataGridView grid = f.Controls.OfType<DataGridView>().Single();
            // The "abc" edit does not parse, so the expected 7 is the value that later.uiref gives
            // to the same address 4.0:16.
            foreach (var edit in new[] { Tuple.Create(1, "300"), Tuple.Create(2, "abc") })
            {
                grid.CurrentCell = grid[1, edit.Item1];
                grid.BeginEdit(false);
                grid.EditingControl.Text = edit.Item2;
                grid.EndEdit();
            }
            shown += "|" + f.Text + string.Concat(grid.Rows.Cast<DataGridViewRow>().Select(r => "|" + r.Cells[0].Value + "=" + r.Cells[1].Value));
            f.Close();
        });
        Directory.Delete("UIRef2Mem", true);
        Assert.Equal("Language|Controller (factory)|Factory edition=1|Temperature=300|Speed=7", shown);
        Assert.Equal("语言=1", Read("user.dat"));
        Assert.Equal("温度=2.0:16,300\n速度=4.0:16,7", Read("UIRef2Mem2Cfg/params.uiref").Replace("\r", ""));
        Assert.Contains("温度=300", Read("Log/" + DateTime.Now.ToString("yyyyMMdd") + ".log"));

        File.WriteAllText("UIRef2Mem2Cfg/params.uiref", "温度=2.0:16,42");
        Directory.Move("UIRefs", "UIRefs.off");
        try { Run("语言=0", f => f.Close()); }
        finally { Directory.Move("UIRefs.off", "UIRefs"); }
        Assert.Equal("温度=2.0:16,42", Read("UIRef2Mem2Cfg/params.uiref"));
    }

    [Fact]
    public void CancelInLanguageDialogEndsWithoutMainWindow()
    {
        bool main = false;
        Run("显示语言配置界面=1", f =>
        {
            if (f is FrmMain) { main = true; f.Close(); }
            else ((Button)f.CancelButton).PerformClick();
        });
        Assert.False(main);
    }

    [Fact]
    public void MissingAppCfgShowsHintOnly()
    {
        string shown = "";
        Run(null, f => { shown += f.Text + ";"; f.Close(); });
        Assert.Equal("Hint;", shown);
    }

    [Fact]
    public void UnalignedValueLeavesNeighbouringBits()
    {
        Memory mem = new Memory();
        mem.SetAlignmentOrBitLenValue(new MemAddress("0.0:64"), ulong.MaxValue);
        mem.SetAlignmentOrBitLenValue(new MemAddress("1.3:10"), 0x2AA);
        mem.SetAlignmentOrBitLenValue(new MemAddress("5.0:16"), 0x1234);
        // 0x2AA at bit 1*8+3 = 11 covers bits 11–20, making byte 1 0x57 and byte 2 0xF5; 0x1234
        // sets byte 5 to 0x34 and byte 6 to 0x12; all other bytes stay 0xFF.
        Assert.Equal(0xFF1234FFFFF557FFUL, mem.GetAlignmentOrBitLenValue(new MemAddress("0.0:64")));
    }
}
