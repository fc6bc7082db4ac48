using System;
using System.IO;
using Spring.Context;
using FRCommonClass.ControllerFrame;
using FRCommonClass.LittleDB;

namespace FRCommonClass.Globals
{
    public static class SpringIoc
    {
        public static IApplicationContext Cxt, Cxt2;
    }

    public static class CCommon
    {
        public static string GetExeDirPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, '\\');
        }
    }

    public class CusStrResourceCulture
    {
        // The key's text in the current language, or the key itself where there is none.
        public string GetString(string key)
        {
            UICntDic dic = UICntDicRef.Dic;
            return dic != null && dic.Contains(key) ? dic[key] : key;
        }
    }

    public class ChangeLan
    {
        // Sets every text of Dic to the column of the language in AppCfg; short rows take their last.
        public void ChangeLanValue()
        {
            int lan;
            int.TryParse((SpringIoc.Cxt.GetObject("AppCfg") as SimpleCfgFile)["语言"], out lan);
            UICntDic dic = UICntDicRef.Dic;
            foreach (string name in dic.Names)
            {
                string[] columns = dic.Columns[name];
                dic[name] = columns[Math.Min(lan, columns.Length - 1)];
            }
        }
    }
}
