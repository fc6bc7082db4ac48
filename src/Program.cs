/*
 * Starts the desktop application: builds the Spring object context from Objects.xml, loads
 * application and user settings, fills the shared UI dictionaries and the memory area from
 * configuration files, then runs the main form. Settings come from AppCfg.dat with user.dat merged
 * over it. Configuration flows from default.lxc and from .uiref files under the executable
 * directory into CWorkEnvRef.env.GeneralRefCon.Mems. The dispatcher, controller manager and main
 * form are wired together before Application.Run, which blocks until the form closes. After that,
 * changed settings go back to user.dat and memory values are written back into the UIRef2Mem2Cfg
 * files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using Spring.Context;
using Spring.Context.Support;

using FRCommonClass.Globals;
using FRCommonClass.LittleDB;
using FRCommonClass.LittleDB.MemDB;

using FRCommonClass.ControllerFrame;

using FRCommonClass.WorkFlow;
using FRCommonClass.ControllerFrame.WorkEnvironment;
using FRCommonClass.ControllerFrame.Controllers;
namespace LXC706
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Registered before the first message box; the matching Unregister is in the finally
            // block after the main form closes.
            System.Windows.Forms.MessageBoxManager.Register();
            // Cxt and Cxt2 both refer to this one context, so objects fetched through either come
            // from the same definitions.
            IApplicationContext ctx = new XmlApplicationContext(new string[] { "Objects.xml" });
            SpringIoc.Cxt2 = ctx;
            SpringIoc.Cxt = ctx;
            //创建对象，调入注入文件

            SimpleCfgFile appCfg = (ctx.GetObject("AppCfg") as SimpleCfgFile);
            CusStrResourceCulture cusStrResource = (ctx.GetObject("CulRes") as CusStrResourceCulture);
            bool bEncrypt = false;
            // AppCfg.dat is read without encryption; if it cannot be opened, a hint box is shown
            // and the program stops before user.dat is touched.
            if (!appCfg.Open("AppCfg.dat", bEncrypt))
            {
                MessageBox.Show(cusStrResource.GetString("Read application configuration file failed！"), cusStrResource.GetString("Hint"), MessageBoxButtons.OK); return;
            }
            else
            {
                // The copy is taken before user.dat is merged in, so it holds only AppCfg.dat
                // values; at exit ExactChanges compares it with appCfg so that only the
                // differences go to user.dat.
                SimpleCfgFile baseline = appCfg.MakeACopy();
                // On first run an empty user.dat is created so the merge below has a file to read.
                if (!System.IO.File.Exists("user.dat"))
                {
                    StreamWriter sw = File.CreateText("user.dat"); sw.Close();
                }
                appCfg.OverWriteJustCnt("user.dat", false);
                // Set after the merge, so whatever user.dat holds, the TryParse further down reads
                // this value and the UI dictionaries load unencrypted.
                appCfg["UIDicEncrypt"] = false.ToString();

                LogFileWraper logF = (ctx.GetObject("LogWraper") as LogFileWraper);
                logF.InitialEnvironment();

                // A single dictionary object backs Dic, Dic2 and Dic3 until Dic is replaced by a
                // copy after loading.
                UICntDic dic = new UICntDic(); UICntDicRef.Dic3 = dic; UICntDicRef.Dic2 = dic; UICntDicRef.Dic = dic;
                UICntDicRef.Dic3.Cxt = ctx;

                ConfigFile cfgFile = new ConfigFile();
                // A missing or unreadable default.lxc is ignored; the unopened ConfigFile still
                // becomes Current, so later code gets an object rather than null.
                try { cfgFile.Open("default.lxc", false); }
                catch (Exception)
                {
                }
                ConfigFileManager.Current = cfgFile;
                // Backup and Backup2 are two separate copies of the config as just opened, taken
                // before any .uiref data is loaded.
                ConfigFileManager.Backup = ConfigFileManager.Current.MakeACopy() as IConfigBase;
                ConfigFileManager.Backup2 = ConfigFileManager.Current.MakeACopy() as IConfigBase;

                // Values from default.lxc enter the shared memory area before the .uiref scans
                // below run.
                MemAndCfgFileInteract.Cfg2Mem((ConfigFileManager.Current as ConfigFile), CWorkEnvRef.env.GeneralRefCon.Mems);
                // One failing file or missing directory stops the rest of its own scan only, not
                // the other scans nor the start-up.
                try
                {
                    // UIRefs is reset here, and each file from this scan and the next two is
                    // merged into it in the order GetFiles returns them.
                    UICntDicRef.Dic3.UIRefs = new ConfigFile();

                    // GetFiles throws if the folder is absent, and the empty catch absorbs that;
                    // subfolders are searched too.
                    string[] files = System.IO.Directory.GetFiles(CCommon.GetExeDirPath() + "\\UIRefs", "*.uiref", System.IO.SearchOption.AllDirectories);
                    foreach (string item in files)
                    {
                        cfgFile = new ConfigFile();
                        cfgFile.Open(item, bEncrypt);
                        UICntDicRef.Dic3.UIRefs.OverWriteJustCnt(cfgFile);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    // These files are merged into UIRefs and also loaded into memory; at exit the
                    // same folder is rewritten from memory, so these values carry across runs.
                    string[] files = System.IO.Directory.GetFiles(CCommon.GetExeDirPath() + "\\UIRef2Mem2Cfg", "*.uiref", System.IO.SearchOption.AllDirectories);
                    foreach (string item in files)
                    {
                        cfgFile = new ConfigFile();
                        cfgFile.Open(item, bEncrypt);
                        UICntDicRef.Dic3.UIRefs.OverWriteJustCnt(cfgFile);
                        MemAndCfgFileInteract.Cfg2Mem(cfgFile, CWorkEnvRef.env.GeneralRefCon.Mems);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    // Loaded the same way as the previous scan, but this folder is not written
                    // back at exit.
                    string[] files = System.IO.Directory.GetFiles(CCommon.GetExeDirPath() + "\\UIRef2MemAndRef", "*.uiref", System.IO.SearchOption.AllDirectories);
                    foreach (string item in files)
                    {
                        cfgFile = new ConfigFile();
                        cfgFile.Open(item, bEncrypt);
                        UICntDicRef.Dic3.UIRefs.OverWriteJustCnt(cfgFile);
                        MemAndCfgFileInteract.Cfg2Mem(cfgFile, CWorkEnvRef.env.GeneralRefCon.Mems);
                    }
                }
                catch (Exception)
                {
                }
                // UIRef2Mem files only feed memory and are not merged into UIRefs; the loop casts
                // each returned item to ConfigFile.
                List<DbBase> uiRef2MemFiles = MemAndCfgFileInteract.GetUIRefFromDir(CCommon.GetExeDirPath() + "\\UIRef2Mem", bEncrypt);

                if (uiRef2MemFiles != null && uiRef2MemFiles.Count > 0)
                {
                    foreach (ConfigFile item in uiRef2MemFiles) MemAndCfgFileInteract.Cfg2Mem(item, CWorkEnvRef.env.GeneralRefCon.Mems);
                }

                // TryParse leaves false when the text does not parse; with the value set above, it
                // parses as false.
                bool bEncryptUIcnt = false; bool.TryParse(appCfg["UIDicEncrypt"], out bEncryptUIcnt);
                UICntDicRef.Dic3.LoadStaticDataFromDir(CCommon.GetExeDirPath() + "\\UIDics", bEncryptUIcnt, false);
                // The address is looked up before the branch so both outcomes write to it: 1 when
                // appCfg has the key below set to "1", and 0 otherwise, including when the key is
                // absent.
                MemAddress addr = CWorkEnvRef.env.GeneralRefCon.GetAddrFrmUIRef(@"是否厂家版本地址");
                if (appCfg.Contains("厂家版本") && appCfg["厂家版本"] == "1")
                {
                    // UIDicsFac entries are overlaid on the dictionaries just loaded from UIDics.
                    UICntDicRef.Dic3.OverWrite(CCommon.GetExeDirPath() + "\\UIDicsFac", bEncryptUIcnt, false);
                    CWorkEnvRef.env.GeneralRefCon.Mems.SetAlignmentOrBitLenValue(addr, 1);
                }
                else
                {
                    CWorkEnvRef.env.GeneralRefCon.Mems.SetAlignmentOrBitLenValue(addr, 0);
                }

                // Dic becomes a separate copy that is parsed further, while Dic2 and Dic3 keep the
                // object filled above.
                UICntDicRef.Dic = UICntDicRef.Dic2.MakeACopy();
                UICntDicRef.Dic.ParseUICntsDeeper();

                (ctx.GetObject("ChangeLan") as ChangeLan).ChangeLanValue();

                // The mutex is named after the executable's file name. aloneAppMutex is false when
                // another process already created it. The prompt defaults to No, and this check
                // runs only after all the loading above.
                string curProName = Path.GetFileName(Application.ExecutablePath);
                bool aloneAppMutex = false;
                Mutex mutex = new Mutex(false, curProName, out aloneAppMutex);
                if (!aloneAppMutex)
                    if (DialogResult.No == MessageBox.Show(cusStrResource.GetString("An instance is running now.Run an new one?"), cusStrResource.GetString("提示"), MessageBoxButtons.YesNo, MessageBoxIcon.Information,MessageBoxDefaultButton.Button2))
                    { return; }

                MsgDispatcher msgdisp = ctx.GetObject("UIMsgDispather") as MsgDispatcher; //获取指向单例模式下各对象的引用
                ControllersManager conMgr = ctx.GetObject("ConManager") as ControllersManager;
                // Dispatcher messages reach the controller manager; the language dialog and the
                // main form are added as further outputs below.
                msgdisp.OutPipes.Add(conMgr);
                (ctx.GetObject("LinkModel") as CommManager.CusCls.LinkModel).MPTI = new CommManager.CusCls.LXC7xxxModbus.MPTINSC<CommManager.CusCls.LXC7xxxModbus.HostCmdNSC,CommManager.CusCls.LXC7xxxModbus.SlaveCmdNSC>();
                // The dialog receives dispatcher messages only while it is open, and Cancel ends
                // the program before the main form is created.
                if (appCfg["显示语言配置界面"] != null && appCfg["显示语言配置界面"] == "1")
                {
                    FRCommonClass.Frms.FrmLanChoice lc = new FRCommonClass.Frms.FrmLanChoice();
                    msgdisp.OutPipes.Add(lc);
                    DialogResult dlgres = lc.ShowDialog();
                    msgdisp.OutPipes.Remove(lc);
                    if (dlgres == DialogResult.Cancel)
                        return;
                }

                Form form = ctx.GetObject("applicationMForm") as Form;
                msgdisp.OutPipes.Add(form as IMsgBroadCastor);
                conMgr.MsgControl = form;
                // Run blocks until the main form closes; everything after it is shutdown work.
                Application.Run(form);
                // Keeps the mutex reachable until the form closes, so it is not collected while
                // the application is running.
                GC.KeepAlive(mutex);

                try
                {
                    // save holds only the entries that differ from baseline, and it uses the
                    // encryption flag that baseline was opened with.
                    SimpleCfgFile save=SimpleCfgFile.ExactChanges(baseline,appCfg);
                    save.FilePath = "user.dat"; save.BEncrypt = baseline.BEncrypt;
                    save.Flush();

                    // This reverses the start-up load: each file is reopened, refreshed from
                    // memory with Mem2Cfg and saved in place, unencrypted because bEncrypt is
                    // false.
                    string path = CCommon.GetExeDirPath() + "\\" + "UIRef2Mem2Cfg";
                    if (Directory.Exists(path))
                    {
                        string[] files = System.IO.Directory.GetFiles(path, "*.uiref", System.IO.SearchOption.AllDirectories);
                        foreach (string item in files)
                        {
                            cfgFile = new ConfigFile();
                            cfgFile.Open(item, bEncrypt);
                            MemAndCfgFileInteract.Mem2Cfg(cfgFile, CWorkEnvRef.env.GeneralRefCon.Mems);
                            cfgFile.Save(item, bEncrypt);
                        }
                    }

                    // A blank ModulePath skips the module directory; an exception in saving ends it
                    // and is shown, and Unregister still runs.
                    if ((ConfigFileManager.Current as ConfigFile).ModulePath.Trim() != "")
                    {
                        // Files under the module folder are opened and saved with bEncryptUIcnt
                        // rather than bEncrypt.
                        path = CCommon.GetExeDirPath() + "\\" + (ConfigFileManager.Current as ConfigFile).ModulePath + "\\" + "UIRef2Mem2Cfg";
                        if (Directory.Exists(path))
                        {
                            string[] files = System.IO.Directory.GetFiles(path, "*.uiref", System.IO.SearchOption.AllDirectories);
                            foreach (string item in files)
                            {
                                cfgFile = new ConfigFile();
                                cfgFile.Open(item, bEncryptUIcnt);
                                MemAndCfgFileInteract.Mem2Cfg(cfgFile, CWorkEnvRef.env.GeneralRefCon.Mems);
                                cfgFile.Save(item, bEncryptUIcnt);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, cusStrResource.GetString("Hint"), MessageBoxButtons.OK);
                }
                finally
                {
                    System.Windows.Forms.MessageBoxManager.Unregister();
                }
            }
        }
    }
}
