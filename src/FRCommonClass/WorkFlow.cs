/*
 * Sends Trace output to dated files in a Log folder beside the program. InitialEnvironment creates
 * the folder and registers the listener, which appends each write to the file named for the
 * current day, so a run past midnight continues in a new file.
 */
using System;
using System.Diagnostics;
using System.IO;
using FRCommonClass.Globals;

namespace FRCommonClass.WorkFlow
{
    public class LogFileWraper
    {
        // Trace goes to Log/<yyyyMMdd>.log in the program's folder, written at each line.
        public void InitialEnvironment()
        {
            string dir = Path.Combine(CCommon.GetExeDirPath(), "Log");
            Directory.CreateDirectory(dir);
            Trace.Listeners.Add(new DayLog { Dir = dir });
        }

        class DayLog : TraceListener
        {
            public string Dir;
            public override void Write(string message)
            {
                File.AppendAllText(Path.Combine(Dir, DateTime.Now.ToString("yyyyMMdd") + ".log"), message);
            }
            public override void WriteLine(string message) { Write(message + Environment.NewLine); }
        }
    }
}
