/*
 * Carries named messages from the UI into the program's state. MsgDispatcher passes each BroadCast
 * to every pipe in OutPipes, and ControllersManager is one such pipe. For ControllersManager, a
 * "语言" message stores the language number in the AppCfg object and has ChangeLan rewrite the texts
 * of the static UICntDicRef.Dic. Any other message whose value parses as an unsigned number goes
 * into the shared memory, at the address GeneralRefCon takes from Dic.UIRefs. ParseUICntsDeeper
 * must run before anything reads Columns, which is null until then.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Spring.Context;
using FRCommonClass.Globals;
using FRCommonClass.LittleDB;
using FRCommonClass.LittleDB.MemDB;
using FRCommonClass.ControllerFrame.WorkEnvironment;

namespace FRCommonClass.ControllerFrame
{
    // name: a UI reference (value: its new memory value) or "语言" (value: the language number).
    public interface IMsgBroadCastor
    {
        void BroadCast(string name, string value);
    }

    public class MsgDispatcher : IMsgBroadCastor
    {
        public List<IMsgBroadCastor> OutPipes = new List<IMsgBroadCastor>();

        public void BroadCast(string name, string value)
        {
            foreach (IMsgBroadCastor pipe in OutPipes) pipe.BroadCast(name, value);
        }
    }

    // UI texts "name=text|text|…", one column per language, and the UI references.
    public class UICntDic : DbBase
    {
        public IApplicationContext Cxt;
        public DbBase UIRefs;
        public Dictionary<string, string[]> Columns;

        public void LoadStaticDataFromDir(string dir, bool bEncrypt, bool bSubDirs)
        {
            if (!Directory.Exists(dir)) return;
            foreach (string path in Directory.GetFiles(dir, "*.uidic", bSubDirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                Read(path);
        }

        public void OverWrite(string dir, bool bEncrypt, bool bSubDirs) { LoadStaticDataFromDir(dir, bEncrypt, bSubDirs); }

        public new UICntDic MakeACopy() { return (UICntDic)base.MakeACopy(); }

        /// <summary>
        /// Splits each row on '|', so "a|b" gives columns 0 and 1, and a row without '|' gives one
        /// column; names added afterwards get no entry.
        /// </summary>
        public void ParseUICntsDeeper() { Columns = Names.ToDictionary(name => name, name => this[name].Split('|')); }
    }

    public static class UICntDicRef
    {
        public static UICntDic Dic, Dic2, Dic3;
    }
}

namespace FRCommonClass.ControllerFrame.WorkEnvironment
{
    public static class CWorkEnvRef
    {
        public static CWorkEnv env = new CWorkEnv();
    }

    public class CWorkEnv
    {
        public GeneralRefCon GeneralRefCon = new GeneralRefCon();
    }

    public class GeneralRefCon
    {
        public Memory Mems = new Memory();

        public MemAddress GetAddrFrmUIRef(string name)
        {
            string row = UICntDicRef.Dic.UIRefs[name];
            // Only the text before the first comma is the address, so "2.0:16,25" gives bit
            // position 16 with 16 bits; an unknown name gives null, which
            // SetAlignmentOrBitLenValue ignores.
            return row == null ? null : new MemAddress(row.Split(',')[0]);
        }
    }
}

namespace FRCommonClass.ControllerFrame.Controllers
{
    public class ControllersManager : IMsgBroadCastor
    {
        public Form MsgControl;

        public void BroadCast(string name, string value)
        {
            Trace.WriteLine(name + "=" + value);
            if (name == "语言")
            {
                (SpringIoc.Cxt.GetObject("AppCfg") as SimpleCfgFile)["语言"] = value;
                (SpringIoc.Cxt.GetObject("ChangeLan") as ChangeLan).ChangeLanValue();
                return;
            }
            ulong number;
            // A value that does not parse, such as "abc" or "-1", changes nothing.
            if (ulong.TryParse(value, out number))
                CWorkEnvRef.env.GeneralRefCon.Mems.SetAlignmentOrBitLenValue(CWorkEnvRef.env.GeneralRefCon.GetAddrFrmUIRef(name), number);
        }
    }
}
