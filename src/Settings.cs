/*
 * Holds the terminal's serial-port, display and macro settings as static fields in three nested
 * classes, and moves them to and from INI files. Read fills every group from settings.ini in the
 * executable's folder, passing each field's current value as the fallback, so the field
 * initializers act as defaults. Write, WriteConfigFile and WriteMacros each save a different
 * subset to that same file, so a caller must call the one that covers the fields it changed.
 * WriteMacros also asks the user for a macro file and writes the same Macros and ComboMacro
 * sections there; ReadMacros reads those sections back from any path. All state is static and
 * shared across the process, and every method opens its own IniFile instead of sharing one.
 */
using System;
using System.Linq;

namespace Termie
{
    public class Settings
    {
        public class Port
        {
            public static string PortName = "COM1";
            public static int BaudRate = 9600;
            public static int DataBits = 8;
            public static System.IO.Ports.Parity Parity = System.IO.Ports.Parity.None;
            public static System.IO.Ports.StopBits StopBits = System.IO.Ports.StopBits.One;
            public static System.IO.Ports.Handshake Handshake = System.IO.Ports.Handshake.None;
            public static int tcpServer = 0;
        }

        /// <summary>
        /// Two numbered banks of macro strings, 1 to 13 and 101 to 110, plus a combo list. Every
        /// load and save path names each field by hand, so a new macro field must be added to Read,
        /// to both blocks in WriteMacros and to ReadMacros, or it is never saved or loaded.
        /// </summary>
        public class Macros
        {
            /// <summary>
            /// In these literals "\\r" is the two characters backslash and r, not a carriage
            /// return; macro13 is the only one that holds a real carriage return.
            /// </summary>
            public static String macro1 = "*CONFIG\\r";
            public static String macro2 = "*LIST\\r";
            public static String macro3 = "*SAVE\\r";
            public static String macro4 = "*DEFAULTS\\r";
            public static String macro5 = "*TX_FREQ=458600000\\r";
            public static String macro6 = "*RX_FREQ=458600000\\r";
            public static String macro7 = "WT1234560A10 test\\r";
            public static String macro8 = "*VER\\r";
            public static String macro9 = "*IO\\r";
            public static String macro10 = "*TX_PROTO=QUARORIA\\r";
            public static String macro11 = "*IN_MSG_L=1:WT0691896A1A Disabled Alarm Activated";
            public static String macro12 = "WT1234560A1B ";
            public static String macro13 = "\r";

            public static String macro101 = "*CONFIG\\r";
            public static String macro102 = "*LIST\\r";
            public static String macro103 = "*SAVE\\r";
            public static String macro104 = "*DEFAULTS\\r";
            public static String macro105 = "*TX_FREQ=458550000\\r";
            public static String macro106 = "*RX_FREQ=458550000\\r";
            public static String macro107 = "WT1234560A1B 1200 test\\r";

            public static String macro108 = "WT1234560D60 DMR test\\r";

            public static String macro109 = "*LAB=1\\r";
            public static String macro110 = "*LAB=0\\r";

            /// <summary>
            /// The array is sized from this value only once, when the class is first initialized,
            /// while the loops in Read, WriteMacros and ReadMacros count up to this value. Changing
            /// it at run time without recreating the array makes those loops either run past the
            /// end of the array or skip entries.
            /// </summary>
            public static int maxComboBoxSize = 50;
            /// <summary>
            /// Every entry starts as null, and on the first load those nulls are the fallbacks
            /// passed to ReadValue for the ComboMacro keys Macro0 to Macro49.
            /// </summary>
            public static String[] comboBoxMacros = new String[maxComboBoxSize];

        }
        /// <summary>
        /// configFileName and macrosFileName are read by Read but written only by WriteConfigFile,
        /// never by Write.
        /// </summary>
        public class Option
        {
            public static bool timeStamp = false;
            public static bool HexOutput = false;
            public static bool StayOnTop = false;
            public static bool Log = false;
            public static String configFileName = "";
            public static String macrosFileName = "";
            /// <summary>
            /// Stored under the INI key commandDelayTimeMS in both Read and Write, so the key and
            /// the field name differ.
            /// </summary>
            public static int tokenSendDelayTime = 200;
        }

        /// <summary>
        /// Loads port, option and macro values, all from settings.ini. It reads the macrosFileName
        /// path but loads nothing from that file; doing so takes a separate ReadMacros call.
        /// </summary>
        public static void Read()
        {
            IniFile myIni = new IniFile(System.Windows.Forms.Application.StartupPath + "\\settings.ini");
            Port.PortName = myIni.ReadValue("Port", "PortName", Port.PortName);
            Port.BaudRate = myIni.ReadValue("Port", "BaudRate", Port.BaudRate);
            Port.DataBits = myIni.ReadValue("Port", "DataBits", Port.DataBits);
            // Enum fields are stored as member names: Parity.None is written as "None" and parsed
            // back with Enum.Parse. A stored text that names no member makes Enum.Parse throw
            // ArgumentException and stops Read partway, so the fields read earlier are updated and
            // the later ones keep their old values.
            Port.Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), myIni.ReadValue("Port", "Parity", Port.Parity.ToString()));
            Port.StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), myIni.ReadValue("Port", "StopBits", Port.StopBits.ToString()));
            Port.Handshake = (System.IO.Ports.Handshake)Enum.Parse(typeof(System.IO.Ports.Handshake), myIni.ReadValue("Port", "Handshake", Port.Handshake.ToString()));
            Port.tcpServer = myIni.ReadValue("Port", "tcpServer", Port.tcpServer);
            // Boolean.Parse accepts only "True" or "False", in any case. Any other text, such as
            // "1", throws FormatException and leaves the same partial load.
            Option.HexOutput = Boolean.Parse(myIni.ReadValue("Option", "HexOutput", Option.HexOutput.ToString()));
            Option.timeStamp = Boolean.Parse(myIni.ReadValue("Option", "TimeStamp", Option.timeStamp.ToString()));
            Option.Log = Boolean.Parse(myIni.ReadValue("Option", "Log", Option.Log.ToString()));
            Option.StayOnTop = Boolean.Parse(myIni.ReadValue("Option", "StayOnTop", Option.StayOnTop.ToString()));
            Option.configFileName = myIni.ReadValue("Option", "ConfigFile", Option.configFileName);
            Option.macrosFileName = myIni.ReadValue("Option", "MacrosFile", Option.macrosFileName);
            Option.tokenSendDelayTime = myIni.ReadValue("Option", "commandDelayTimeMS", Option.tokenSendDelayTime);

            Macros.macro1 = myIni.ReadValue("Macros", "Macro1", Macros.macro1);
            Macros.macro2 = myIni.ReadValue("Macros", "Macro2", Macros.macro2);
            Macros.macro3 = myIni.ReadValue("Macros", "Macro3", Macros.macro3);
            Macros.macro4 = myIni.ReadValue("Macros", "Macro4", Macros.macro4);
            Macros.macro5 = myIni.ReadValue("Macros", "Macro5", Macros.macro5);
            Macros.macro6 = myIni.ReadValue("Macros", "Macro6", Macros.macro6);
            Macros.macro7 = myIni.ReadValue("Macros", "Macro7", Macros.macro7);
            Macros.macro8 = myIni.ReadValue("Macros", "Macro8", Macros.macro8);
            Macros.macro9 = myIni.ReadValue("Macros", "Macro9", Macros.macro9);
            Macros.macro10 = myIni.ReadValue("Macros", "Macro10", Macros.macro10);
            Macros.macro11 = myIni.ReadValue("Macros", "Macro11", Macros.macro11);
            Macros.macro12 = myIni.ReadValue("Macros", "Macro12", Macros.macro12);
            Macros.macro13 = myIni.ReadValue("Macros", "Macro13", Macros.macro13);

            Macros.macro101 = myIni.ReadValue("Macros", "Macro101", Macros.macro101);
            Macros.macro102 = myIni.ReadValue("Macros", "Macro102", Macros.macro102);
            Macros.macro103 = myIni.ReadValue("Macros", "Macro103", Macros.macro103);
            Macros.macro104 = myIni.ReadValue("Macros", "Macro104", Macros.macro104);
            Macros.macro105 = myIni.ReadValue("Macros", "Macro105", Macros.macro105);
            Macros.macro106 = myIni.ReadValue("Macros", "Macro106", Macros.macro106);
            Macros.macro107 = myIni.ReadValue("Macros", "Macro107", Macros.macro107);

            Macros.macro108 = myIni.ReadValue("Macros", "Macro108", Macros.macro108);

            Macros.macro109 = myIni.ReadValue("Macros", "Macro109", Macros.macro109);
            Macros.macro110 = myIni.ReadValue("Macros", "Macro110", Macros.macro110);

            // With the default size of 50 the keys run from Macro0 to Macro49. They live in their
            // own ComboMacro section, so they don't clash with the Macro1 to Macro13 keys in the
            // Macros section.
            for (int i = 0; i < Macros.maxComboBoxSize; i++)
            {
                Macros.comboBoxMacros[i] = myIni.ReadValue("ComboMacro", "Macro" + i.ToString(), Macros.comboBoxMacros[i]);
            }

        }

        /// <summary>
        /// Saves the port and option fields only; the two file names go through WriteConfigFile and
        /// the macros through WriteMacros.
        /// </summary>
        public static void Write()
        {
            IniFile myIni = new IniFile(System.Windows.Forms.Application.StartupPath + "\\settings.ini");
            myIni.WriteValue("Port", "PortName", Port.PortName);
            myIni.WriteValue("Port", "BaudRate", Port.BaudRate);
            myIni.WriteValue("Port", "DataBits", Port.DataBits);
            myIni.WriteValue("Port", "Parity", Port.Parity.ToString());
            myIni.WriteValue("Port", "StopBits", Port.StopBits.ToString());
            myIni.WriteValue("Port", "Handshake", Port.Handshake.ToString());
            myIni.WriteValue("Port", "tcpServer", Port.tcpServer);
            myIni.WriteValue("Option", "HexOutput", Option.HexOutput.ToString());
            myIni.WriteValue("Option", "TimeStamp", Option.timeStamp.ToString());
            myIni.WriteValue("Option", "Log", Option.Log.ToString());
            myIni.WriteValue("Option", "StayOnTop", Option.StayOnTop.ToString());
            myIni.WriteValue("Option", "commandDelayTimeMS", Option.tokenSendDelayTime.ToString());
        }

        /// <summary>
        /// Saves only the two file paths. WriteMacros changes macrosFileName in memory but does not
        /// call this method, so the chosen macro path reaches settings.ini only if a caller calls
        /// this afterwards.
        /// </summary>
        public static void WriteConfigFile()
        {
            IniFile myIni = new IniFile(System.Windows.Forms.Application.StartupPath + "\\settings.ini");
            myIni.WriteValue("Option", "ConfigFile", Option.configFileName);
            myIni.WriteValue("Option", "MacrosFile", Option.macrosFileName);
        }

        /// <summary>
        /// Writes the macros to settings.ini first, unconditionally, so that copy is updated even
        /// when the user then cancels the file dialog.
        /// </summary>
        public static void WriteMacros()
        {
            IniFile myIni = new IniFile(System.Windows.Forms.Application.StartupPath + "\\settings.ini");
            myIni.WriteValue("Macros", "Macro1", Macros.macro1);
            myIni.WriteValue("Macros", "Macro2", Macros.macro2);
            myIni.WriteValue("Macros", "Macro3", Macros.macro3);
            myIni.WriteValue("Macros", "Macro4", Macros.macro4);
            myIni.WriteValue("Macros", "Macro5", Macros.macro5);
            myIni.WriteValue("Macros", "Macro6", Macros.macro6);
            myIni.WriteValue("Macros", "Macro7", Macros.macro7);
            myIni.WriteValue("Macros", "Macro8", Macros.macro8);
            myIni.WriteValue("Macros", "Macro9", Macros.macro9);
            myIni.WriteValue("Macros", "Macro10", Macros.macro10);
            myIni.WriteValue("Macros", "Macro11", Macros.macro11);
            myIni.WriteValue("Macros", "Macro12", Macros.macro12);
            myIni.WriteValue("Macros", "Macro13", Macros.macro13);
            myIni.WriteValue("Macros", "Macro101", Macros.macro101);
            myIni.WriteValue("Macros", "Macro102", Macros.macro102);
            myIni.WriteValue("Macros", "Macro103", Macros.macro103);
            myIni.WriteValue("Macros", "Macro104", Macros.macro104);
            myIni.WriteValue("Macros", "Macro105", Macros.macro105);
            myIni.WriteValue("Macros", "Macro106", Macros.macro106);
            myIni.WriteValue("Macros", "Macro107", Macros.macro107);
            myIni.WriteValue("Macros", "Macro108", Macros.macro108);
            myIni.WriteValue("Macros", "Macro109", Macros.macro109);
            myIni.WriteValue("Macros", "Macro110", Macros.macro110);
            for (int i = 0; i < Macros.maxComboBoxSize; i++)
            {
                myIni.WriteValue("ComboMacro", "Macro" + i.ToString(), Macros.comboBoxMacros[i]);
            }

            // The path is replaced by the default file name before the dialog opens, so after a
            // cancel Option.macrosFileName holds that default name, not its earlier value.
            Termie.Settings.Option.macrosFileName = "quaroria_macro.mwt";
            System.Windows.Forms.SaveFileDialog saveMacrosDlg = new System.Windows.Forms.SaveFileDialog();
            saveMacrosDlg.Title = "Save Macros As";
            saveMacrosDlg.Filter = "QUARORIA Macros files (*.mwt)|*.mwt";
            saveMacrosDlg.FilterIndex = 2;
            saveMacrosDlg.RestoreDirectory = true;
            // Filling in FileName makes the default name the suggestion in the dialog.
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            saveMacrosDlg.FileName = Termie.Settings.Option.macrosFileName;

            if (saveMacrosDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog returns a full path, so the macro file written below does not depend
                // on the working directory.
                Termie.Settings.Option.macrosFileName = saveMacrosDlg.FileName;
                // Deleting the old file first means the writes below start with no file at all, so
                // anything the old file held beyond what this method writes is gone.
                if (System.IO.File.Exists(Termie.Settings.Option.macrosFileName))
                {
                    // When the old file cannot be deleted, the macro file is not written at
                    // all and the caller gets the error. The settings.ini copy above is kept.
                    System.IO.File.Delete(Termie.Settings.Option.macrosFileName);
                }
            }
            else
            {
                return;
            }

            // This write runs only when the dialog returned OK; a cancel returns above and writes
            // no macro file. A failed delete throws before this point, after settings.ini has
            // already been updated.
            myIni = new IniFile(Termie.Settings.Option.macrosFileName);
            // These are the same sections and keys as in the settings.ini block above, so
            // ReadMacros on this file reads back the same keys that were saved.
            myIni.WriteValue("Macros", "Macro1", Macros.macro1);
            myIni.WriteValue("Macros", "Macro2", Macros.macro2);
            myIni.WriteValue("Macros", "Macro3", Macros.macro3);
            myIni.WriteValue("Macros", "Macro4", Macros.macro4);
            myIni.WriteValue("Macros", "Macro5", Macros.macro5);
            myIni.WriteValue("Macros", "Macro6", Macros.macro6);
            myIni.WriteValue("Macros", "Macro7", Macros.macro7);
            myIni.WriteValue("Macros", "Macro8", Macros.macro8);
            myIni.WriteValue("Macros", "Macro9", Macros.macro9);
            myIni.WriteValue("Macros", "Macro10", Macros.macro10);
            myIni.WriteValue("Macros", "Macro11", Macros.macro11);
            myIni.WriteValue("Macros", "Macro12", Macros.macro12);
            myIni.WriteValue("Macros", "Macro13", Macros.macro13);
            myIni.WriteValue("Macros", "Macro101", Macros.macro101);
            myIni.WriteValue("Macros", "Macro102", Macros.macro102);
            myIni.WriteValue("Macros", "Macro103", Macros.macro103);
            myIni.WriteValue("Macros", "Macro104", Macros.macro104);
            myIni.WriteValue("Macros", "Macro105", Macros.macro105);
            myIni.WriteValue("Macros", "Macro106", Macros.macro106);
            myIni.WriteValue("Macros", "Macro107", Macros.macro107);
            myIni.WriteValue("Macros", "Macro108", Macros.macro108);
            myIni.WriteValue("Macros", "Macro109", Macros.macro109);
            myIni.WriteValue("Macros", "Macro110", Macros.macro110);
            for (int i = 0; i < Macros.maxComboBoxSize; i++)
            {
                myIni.WriteValue("ComboMacro", "Macro" + i.ToString(), Macros.comboBoxMacros[i]);
            }
        }

        /// <summary>
        /// Loads the fixed macros and the combo list. A key missing from the file leaves that macro
        /// as it was.
        /// </summary>
        public static void ReadMacros(String filename)
        {
            // Unlike Read, this touches only Macros fields, not Port or Option, and it does not
            // set Option.macrosFileName to the path it loaded. The filename is passed straight to
            // IniFile, with no existence check here.
            IniFile myIni = new IniFile(filename);

            Macros.macro1 = myIni.ReadValue("Macros", "Macro1", Macros.macro1);
            Macros.macro2 = myIni.ReadValue("Macros", "Macro2", Macros.macro2);
            Macros.macro3 = myIni.ReadValue("Macros", "Macro3", Macros.macro3);
            Macros.macro4 = myIni.ReadValue("Macros", "Macro4", Macros.macro4);
            Macros.macro5 = myIni.ReadValue("Macros", "Macro5", Macros.macro5);
            Macros.macro6 = myIni.ReadValue("Macros", "Macro6", Macros.macro6);
            Macros.macro7 = myIni.ReadValue("Macros", "Macro7", Macros.macro7);
            Macros.macro8 = myIni.ReadValue("Macros", "Macro8", Macros.macro8);
            Macros.macro9 = myIni.ReadValue("Macros", "Macro9", Macros.macro9);
            Macros.macro10 = myIni.ReadValue("Macros", "Macro10", Macros.macro10);
            Macros.macro11 = myIni.ReadValue("Macros", "Macro11", Macros.macro11);
            Macros.macro12 = myIni.ReadValue("Macros", "Macro12", Macros.macro12);
            Macros.macro13 = myIni.ReadValue("Macros", "Macro13", Macros.macro13);

            // if this is from an old settings file leave the extended configs alone...
            Macros.macro101 = myIni.ReadValue("Macros", "Macro101", Macros.macro101);
            Macros.macro102 = myIni.ReadValue("Macros", "Macro102", Macros.macro102);
            Macros.macro103 = myIni.ReadValue("Macros", "Macro103", Macros.macro103);
            Macros.macro104 = myIni.ReadValue("Macros", "Macro104", Macros.macro104);
            Macros.macro105 = myIni.ReadValue("Macros", "Macro105", Macros.macro105);
            Macros.macro106 = myIni.ReadValue("Macros", "Macro106", Macros.macro106);
            Macros.macro107 = myIni.ReadValue("Macros", "Macro107", Macros.macro107);

            Macros.macro108 = myIni.ReadValue("Macros", "Macro108", Macros.macro108);

            Macros.macro109 = myIni.ReadValue("Macros", "Macro109", Macros.macro109);
            Macros.macro110 = myIni.ReadValue("Macros", "Macro110", Macros.macro110);

            // Slots are not cleared before reading; each one passes its current content as the
            // fallback, just as the fixed macros above do.
            for (int i = 0; i < Macros.maxComboBoxSize; i++)
            {
                Macros.comboBoxMacros[i] = myIni.ReadValue("ComboMacro", "Macro" + i.ToString(), Macros.comboBoxMacros[i]);
            }
        }
    }
}
