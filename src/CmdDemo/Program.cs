/*
 * Reads one command line and runs it in a hidden cmd.exe with redirected streams. Appending
 * "&exit" ends the shell after the command, which lets ReadToEnd on standard output return before
 * WaitForExit.
 */
using System.Diagnostics;
using System;

namespace CmdDemo
{
    class Program
    {
        static void Main(string[] args)
        {
            string command = Console.ReadLine();
            //创建Process对象
            Process p = new Process
            {
                StartInfo =
                {
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            //启动程序
            p.Start();
            // Reads standard error asynchronously, so a full error pipe cannot stall the child
            // while standard output is read synchronously.
            p.BeginErrorReadLine();
            //向cmd窗口写入输入的命令
            p.StandardInput.WriteLine(command + "&exit");
            p.StandardInput.AutoFlush = true;
            //获取cmd窗口的输出信息
            string output2 = p.StandardOutput.ReadToEnd();
            //等待程序执行完退出进程
            p.WaitForExit();
            p.Close();
            Console.ReadKey();     
        }
    }
}
