/*
 * Checks that Settings loads and saves settings.ini next to the program, macro files and both
 * config file names, and that IniFile edits files line by line and reads values back unchanged.
 * SettingsTests shares the static Settings and the one settings.ini, so its constructor and
 * Dispose delete that file around each test. Tests of WriteMacros call AnswerDialog first, and its
 * timer then drives the modal dialog that WriteMacros opens.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Settings is all static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Termie.Tests
{
    public class SettingsTests : IDisposable
    {
        // The same expression that Settings uses.
        private static readonly String settingsPath = Application.StartupPath + "\\settings.ini";
        /// <summary>
        /// Each test instance gets its own folder for macro files, and Dispose deletes it with its
        /// contents.
        /// </summary>
        private readonly String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SettingsTests()
        {
            Directory.CreateDirectory(folder);
            // Starting without settings.ini means Read sees only what the test itself writes.
            File.Delete(settingsPath);
        }

        public void Dispose()
        {
            File.Delete(settingsPath);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReadLoadsSettingsIniAndKeepsValuesOfMissingKeys()
        {
            // The file below has no DataBits key, so the later check for 7 shows that Read keeps a
            // missing key's current value instead of resetting it.
            Settings.Port.DataBits = 7;
            // In C# source "\\r" is a backslash and an 'r', so Macro108 holds those two
            // characters, while each "\r\n" is a real line end.
            File.WriteAllText(settingsPath, "[Port]\r\nPortName=/dev/ttyUSB0\r\nBaudRate=115200\r\nParity=Even\r\n"
                + "[Option]\r\nHexOutput=True\r\ncommandDelayTimeMS=50\r\n[Macros]\r\nMacro108=*PING\\r\r\n"
                + "[ComboMacro]\r\nMacro3=*STATUS\r\n");

            Settings.Read();

            Assert.Equal("/dev/ttyUSB0", Settings.Port.PortName);
            Assert.Equal(115200, Settings.Port.BaudRate);
            Assert.Equal(System.IO.Ports.Parity.Even, Settings.Port.Parity);
            Assert.Equal(7, Settings.Port.DataBits);
            Assert.True(Settings.Option.HexOutput);
            Assert.Equal(50, Settings.Option.tokenSendDelayTime);
            Assert.Equal("*PING\\r", Settings.Macros.macro108);
            Assert.Equal("*STATUS", Settings.Macros.comboBoxMacros[3]);
        }

        [Fact]
        public void WriteSavesPortAndOptionsForRead()
        {
            Settings.Port.PortName = "COM7";
            Settings.Port.StopBits = System.IO.Ports.StopBits.Two;
            Settings.Option.StayOnTop = true;
            Settings.Write();
            // Changing the fields after Write means the checks below pass only if Read restores
            // them from the file.
            Settings.Port.PortName = "COM1";
            Settings.Port.StopBits = System.IO.Ports.StopBits.One;
            Settings.Option.StayOnTop = false;

            Settings.Read();

            Assert.Equal("COM7", Settings.Port.PortName);
            Assert.Equal(System.IO.Ports.StopBits.Two, Settings.Port.StopBits);
            Assert.True(Settings.Option.StayOnTop);
        }

        [Fact]
        public void WriteConfigFileSavesBothFileNamesForRead()
        {
            Settings.Option.configFileName = "bench.cfg";
            Settings.Option.macrosFileName = "bench.mwt";
            Settings.WriteConfigFile();
            // Blank names here show that Read, and not leftover static state, restores both names.
            Settings.Option.configFileName = "";
            Settings.Option.macrosFileName = "";

            Settings.Read();

            Assert.Equal("bench.cfg", Settings.Option.configFileName);
            Assert.Equal("bench.mwt", Settings.Option.macrosFileName);
        }

        [Fact]
        public void ReadMacrosLoadsAMacroFile()
        {
            String macroFile = Path.Combine(folder, "old.mwt");
            // Macro11's value contains '=', and it survives because IniFile splits a line only at
            // its first '='.
            File.WriteAllText(macroFile, "[Macros]\r\nMacro1=*RESET\\r\r\nMacro11=*IN_MSG_L=2:Door\r\n[ComboMacro]\r\nMacro49=*LAST\r\n");
            // Macro2 is absent from the file, so it must keep this value after ReadMacros.
            Settings.Macros.macro2 = "*LIST\\r";

            Settings.ReadMacros(macroFile);

            Assert.Equal("*RESET\\r", Settings.Macros.macro1);
            Assert.Equal("*IN_MSG_L=2:Door", Settings.Macros.macro11);
            Assert.Equal("*LIST\\r", Settings.Macros.macro2);
            Assert.Equal("*LAST", Settings.Macros.comboBoxMacros[49]);
        }

        [Fact]
        public void WriteMacrosSavesToSettingsIniAndTheChosenFile()
        {
            String macroFile = Path.Combine(folder, "chosen.mwt");
            Settings.Macros.macro5 = "*TX_FREQ=1\\r";
            Settings.Macros.comboBoxMacros[0] = "*FIRST";
            // The dialog blocks inside WriteMacros, so it has to be armed first because only the
            // timer can answer it.
            AnswerDialog(macroFile);

            Settings.WriteMacros();

            Assert.Equal(macroFile, Settings.Option.macrosFileName);
            foreach (String path in new String[] { settingsPath, macroFile })
            {
                IniFile myIni = new IniFile(path);
                Assert.Equal("*TX_FREQ=1\\r", myIni.ReadValue("Macros", "Macro5", ""));
                // Both files must hold a lone carriage return for Macro13, and IniFile keeps it
                // because only the one '\r' before each '\n' counts as the line end.
                Assert.Equal("\r", myIni.ReadValue("Macros", "Macro13", ""));
                Assert.Equal("*FIRST", myIni.ReadValue("ComboMacro", "Macro0", ""));
            }
        }

        [Fact]
        public void WriteMacrosCancelledWritesOnlySettingsIni()
        {
            // This is a relative path, so it names the proposed file in the current folder;
            // deleting it first lets the last check show that cancelling saved nothing there.
            File.Delete("quaroria_macro.mwt");
            Settings.Macros.macro9 = "*IO2\\r";
            AnswerDialog(null);

            Settings.WriteMacros();

            Assert.Equal("*IO2\\r", new IniFile(settingsPath).ReadValue("Macros", "Macro9", ""));
            Assert.False(File.Exists("quaroria_macro.mwt"));
        }

        /// <summary>
        /// Answers the next Save Macros As dialog from a timer that ticks inside ShowDialog: checks
        /// the proposed name, then saves as fileName, or cancels when fileName is null.
        /// </summary>
        private static void AnswerDialog(String fileName)
        {
            // A Windows Forms timer ticks on the UI message loop, which runs inside the modal
            // ShowDialog call, and 300 ms gives the dialog time to open.
            Timer timer = new Timer();
            timer.Interval = 300;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                // Stopping on the first tick means each call answers exactly one dialog.
                timer.Stop();
                ComboBox name = FindComboBox(dialog, "quaroria_macro.mwt");
                // The dialog is also closed when the proposed name is missing, so WriteMacros
                // returns and the checks fail instead of the test hanging.
                if (fileName == null || name == null)
                {
                    dialog.Close();
                    return;
                }
                name.Text = fileName;
                dialog.AcceptButton.PerformClick();
            };
            timer.Start();
        }

        private static ComboBox FindComboBox(Control parent, String text)
        {
            foreach (Control control in parent.Controls)
            {
                // Searches nested containers depth first and returns the first combo box whose
                // text matches, or null.
                ComboBox found = control is ComboBox && control.Text == text ? (ComboBox)control : FindComboBox(control, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class IniFileTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, which Load reads as no lines, so each test starts
        /// from an empty ini.
        /// </summary>
        private readonly String path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void WriteUpdatesInPlaceAndKeepsOtherLines()
        {
            File.WriteAllText(path, "; saved by hand\r\n[Port]\r\nPortName=COM1\r\nBaudRate=9600\r\n\r\n[Option]\r\nLog=False\r\n");
            IniFile myIni = new IniFile(path);

            myIni.WriteValue("Port", "PortName", "COM3");
            myIni.WriteValue("Port", "DataBits", 7);
            myIni.WriteValue("Macros", "Macro1", "*VER");

            // The comment and blank lines are kept; DataBits lands after BaudRate but before the
            // blank line because a section ends after its last non-blank line, and the new Macros
            // section goes at the end.
            Assert.Equal("; saved by hand\r\n[Port]\r\nPortName=COM3\r\nBaudRate=9600\r\nDataBits=7\r\n\r\n[Option]\r\nLog=False\r\n"
                + "[Macros]\r\nMacro1=*VER\r\n", File.ReadAllText(path));
        }

        [Fact]
        public void NullValueLeavesNoKey()
        {
            IniFile myIni = new IniFile(path);
            myIni.WriteValue("ComboMacro", "Macro0", "*A");
            myIni.WriteValue("ComboMacro", "Macro0", null);
            // Removing an absent key returns without rewriting, so only the section header created
            // by adding Macro0 is left.
            myIni.WriteValue("ComboMacro", "Macro1", null);

            Assert.Null(myIni.ReadValue("ComboMacro", "Macro0", null));
            Assert.Equal("[ComboMacro]\r\n", File.ReadAllText(path));
        }

        [Fact]
        public void ValuesReadBackExactly()
        {
            IniFile myIni = new IniFile(path);
            // The values hold an '=', a trailing space, a lone carriage return and an empty
            // string; the empty one reads back as "" and not the default, because its key exists.
            String[] values = { "*IN_MSG_L=1:WT06 Alarm", "WT1234560A1B ", "\r", "" };
            for (int i = 0; i < values.Length; i++)
            {
                myIni.WriteValue("Macros", "Macro" + i, values[i]);
            }

            for (int i = 0; i < values.Length; i++)
            {
                Assert.Equal(values[i], myIni.ReadValue("Macros", "Macro" + i, "default"));
            }
        }

        [Fact]
        public void MissingFileSectionKeyOrNumberGivesTheDefault()
        {
            IniFile missing = new IniFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini"));
            Assert.Equal("COM1", missing.ReadValue("Port", "PortName", "COM1"));
            Assert.Equal(9600, missing.ReadValue("Port", "BaudRate", 9600));

            // BaudRate is not a number, PortName sits only under Option, and there is no Macros
            // section, so each read below returns its default.
            File.WriteAllText(path, "[Port]\r\nBaudRate=fast\r\n[Option]\r\nPortName=COM9\r\n");
            IniFile myIni = new IniFile(path);
            Assert.Equal("COM1", myIni.ReadValue("Port", "PortName", "COM1"));
            Assert.Equal(9600, myIni.ReadValue("Port", "BaudRate", 9600));
            Assert.Equal("x", myIni.ReadValue("Macros", "Macro1", "x"));
        }
    }
}
