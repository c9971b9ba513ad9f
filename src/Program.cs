/*
 * Runs the command-line tool. It checks that there are exactly two arguments and that the first
 * names an existing file. It then extracts scripts from that customization XML and writes them to
 * the path in the second argument, whose extension decides between spreadsheet and CSV output.
 * Argument problems end the process with exit code 1 or 2 before any work is done.
 */
using System;
using Crm4ScriptExtractor.DataAccess;
using Crm4ScriptExtractor.Service;
using System.Diagnostics;

namespace Crm4ScriptExtractor
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                ValidateArgs(args);
                
                ExtractScriptService extractService = new ExtractScriptService();
                var model = extractService.ExtractScripts(args[0]);
                ScriptDataOutputService outputService = new ScriptDataOutputService();
                outputService.OutputData(model, args[1]);
                Console.WriteLine("Complete");
            }
            catch (Exception e)
            {
                // Errors from reading the XML or writing the output are printed here, not
                // rethrown, and Main then returns with exit code 3.
                Console.WriteLine("Error occurred");
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                System.Environment.ExitCode = 3;
            }
        }

        /// <summary>
        /// This method ends the process with Environment.Exit instead of throwing, so the catch in
        /// Main never sees these failures. Code 1 means the argument count is wrong. The usage text
        /// shows an .xlsx and a .csv example built from the running process name.
        /// </summary>
        static void ValidateArgs(string[] args) {
            if (args.Length != 2)
            {
                Console.WriteLine("引数が不正です。カスタマイズXMLファイル 出力ファイル の順で引数に指定してください。");
                Console.WriteLine("使用例：");
                var format = "{0} customizations.xml {1}";
                Console.WriteLine(string.Format(format, Process.GetCurrentProcess().ProcessName, "result.xlsx"));
                Console.WriteLine(string.Format(format, Process.GetCurrentProcess().ProcessName, "result.csv"));
                System.Environment.Exit(1);
            }
            
            // Only the input file is checked here; the output path is not.
            if (!System.IO.File.Exists(args[0]))
            {
                Console.WriteLine(string.Format("カスタマイズファイル:{0}は存在しません。", args[0]));
                System.Environment.Exit(2);
            }
        }
    }
}
