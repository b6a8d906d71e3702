/*
 * Loads the settings, plus a macro file when the first argument names one, prints the port,
 * option, file name and macro values, then writes everything back.
 */
using System;

namespace Termie
{
    /// <summary>
    /// Loads settings.ini from the program's folder (and a macro file when a path is given),
    /// prints what it holds, then saves it all again through the Save Macros As dialog.
    /// </summary>
    public class Example
    {
        /// <summary>
        /// WriteMacros opens the Save Macros As dialog, and Windows Forms dialogs need a
        /// single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main(String[] args)
        {
            Settings.Read();
            if (args.Length > 0)
            {
                Settings.ReadMacros(args[0]);
            }

            Console.WriteLine("Port: {0} {1} {2} {3} {4} {5} tcpServer={6}", Settings.Port.PortName, Settings.Port.BaudRate,
                Settings.Port.DataBits, Settings.Port.Parity, Settings.Port.StopBits, Settings.Port.Handshake, Settings.Port.tcpServer);
            // The value labelled commandDelayTimeMS is the field tokenSendDelayTime, which Read
            // fills from the ini key with that label.
            Console.WriteLine("Options: HexOutput={0} TimeStamp={1} Log={2} StayOnTop={3} commandDelayTimeMS={4}", Settings.Option.HexOutput,
                Settings.Option.timeStamp, Settings.Option.Log, Settings.Option.StayOnTop, Settings.Option.tokenSendDelayTime);
            Console.WriteLine("Config file: {0}", Settings.Option.configFileName);
            Console.WriteLine("Macros file: {0}", Settings.Option.macrosFileName);
            Console.WriteLine("Macro1: {0}", Settings.Macros.macro1);
            Console.WriteLine("Macro11: {0}", Settings.Macros.macro11);
            Console.WriteLine("Macro101: {0}", Settings.Macros.macro101);
            // Null slots are skipped, so only combo macros that hold text are printed.
            for (int i = 0; i < Settings.Macros.maxComboBoxSize; i++)
            {
                if (Settings.Macros.comboBoxMacros[i] != null)
                {
                    Console.WriteLine("Combo macro {0}: {1}", i, Settings.Macros.comboBoxMacros[i]);
                }
            }

            Settings.Write();
            // WriteMacros sets macrosFileName to the file picked in its dialog, so WriteConfigFile
            // runs after it to save that name.
            Settings.WriteMacros();
            Settings.WriteConfigFile();
        }
    }
}
