using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Stub
{
    [StandardModule]
    internal static class Stub
    {
        [STAThread]
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Main()
        {
            try
            {
                Console.WriteLine("Stub started");
                var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
                string baseFileName = string.Empty;
                string stubPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixsazo (Pty) Ltd", "Windows 11 Folder Color Changer");
                baseFileName = stubPath;
                Console.WriteLine("Stub path: " + baseFileName);
                var parentDir = baseFileName;
                Console.WriteLine("Parent dir: " + parentDir);
                var exePath = Path.Combine(parentDir, "Win11FolderColorChanger.exe");
                Console.WriteLine("Looking for: " + exePath);
                if (!File.Exists(exePath))
                {
                    Interaction.MsgBox("Main executable file is missing.", MsgBoxStyle.Critical, "Windows 11 Folder Color Changer");
                    ProjectData.EndApp();
                }
                else
                {
                    Console.WriteLine("Found EXE!");
                }

                var delim = " ";
                var argStr = string.Join(delim, args.Select(arg =>
                {
                    if (arg.StartsWith("/color:", StringComparison.OrdinalIgnoreCase))
                    {
                        var val = arg.Substring("/color:".Length);
                        if (val.StartsWith("\"") && val.EndsWith("\""))
                            val = val.Substring(1, val.Length - 2);
                        return string.Format("/color:\"{0}\"", val);
                    }
                    else if (arg.StartsWith("/style:", StringComparison.OrdinalIgnoreCase))
                    {
                        var val = arg.Substring("/style:".Length);
                        if (val.StartsWith("\"") && val.EndsWith("\""))
                            val = val.Substring(1, val.Length - 2);
                        return string.Format("/style:\"{0}\"", val);
                    }
                    else if (arg.StartsWith("/"))
                        return arg;
                    else
                    {
                        if (arg.StartsWith("\"") && arg.EndsWith("\""))
                            return arg;
                        else
                            return string.Format("\"{0}\"", arg);
                    }
                }));
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = exePath,
                    Arguments = argStr,
                    UseShellExecute = true,
                    CreateNoWindow = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                var ex2 = ex;
                Interaction.MsgBox("Parsing error: [" + ex2.Message + "]", MsgBoxStyle.Critical, "Windows 11 Folder Color Changer");
                ProjectData.EndApp();
                ProjectData.ClearProjectError();
            }

            Environment.Exit(0);
        }
    }
}
