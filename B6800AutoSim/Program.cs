using CommandLine;
using System;
using System.IO;
using System.Windows.Forms;
using AutomationSim.Interfaces;
using Newtonsoft.Json;

namespace B6800AutoSim
{
    /// <summary>
    /// Options for the command line interface
    /// </summary>
    public class Options
    {
        [Option('s', "settings", Required = false, HelpText = "Automation simulator options file")]
        public string AutomationSimOptionsFile { get; set; }

        [Option('r', Required = false, HelpText = "Replace spaces with 's' in output window")]
        public bool ReplaceSpaceWithS { get; set; }
    }

    /// <summary>
    /// Simulator Main program
    /// </summary>
    static class Program
    {
        public static string DefaultConfigDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixdalin", "swr", "simulator");
        public static string DefaultConfigFile = Path.Combine(DefaultConfigDir, "automationSimOptions.json");

        [STAThread]
        static void Main(string[] args)
        {
            Console.WriteLine(@"B6800 Automation Simulator started...");

            bool optionsLoadedFromDefaultFile = false;
            var automationSimOptions = new AutomationSimOptions();
            bool replaceSpaceWithS = true;

            // If parsing fails (for example an unknown flag), the callback never runs. The window
            // then opens with empty options, the true space setting and the default-file flag
            // false.
            Parser.Default.ParseArguments<Options>(args)
                  .WithParsed(o =>
                  {
                      string filename;

                      if (String.IsNullOrWhiteSpace(o.AutomationSimOptionsFile))
                      {
                          optionsLoadedFromDefaultFile = true;

                          // A replacement is written before the read below, so the read never
                          // fails for a missing default file. The object returned here is
                          // overwritten by that read.
                          if (!File.Exists(DefaultConfigFile))
                          {
                              // Default options file has been removed, so create a new default one
                              automationSimOptions = CreateDefaultOptionsFile();
                          }

                          filename = DefaultConfigFile;

                          // With the default file, the space option comes from stored user
                          // settings and the -r flag is ignored.
                          replaceSpaceWithS = Properties.Settings.Default.ReplaceSpaceWithS;

                          automationSimOptions = JsonConvert.DeserializeObject<AutomationSimOptions>(File.ReadAllText(filename));

                          // A missing or zero version means the file predates the versioned
                          // format. The default file is then rebuilt, while a file given on the
                          // command line is rejected.
                          if (automationSimOptions.FileFormatVersion == 0)
                          {
                              // Invalid format, so delete and recreate file
                              File.Delete(DefaultConfigFile);
                              automationSimOptions = CreateDefaultOptionsFile();
                          }
                      }
                      else
                      {
                          if (!File.Exists(o.AutomationSimOptionsFile))
                          {
                              Console.WriteLine($@"File not found: {o.AutomationSimOptionsFile} does not exist.");
                              // An exception thrown inside the callback is not caught, so startup
                              // stops before any window is shown.
                              throw new Exception($@"File not found: {o.AutomationSimOptionsFile} does not exist.");
                          }

                          optionsLoadedFromDefaultFile = false;

                          replaceSpaceWithS = o.ReplaceSpaceWithS;

                          filename = o.AutomationSimOptionsFile;

                          automationSimOptions = JsonConvert.DeserializeObject<AutomationSimOptions>(File.ReadAllText(filename));

                          if (automationSimOptions.FileFormatVersion == 0)
                          {
                              Console.WriteLine($@"Invalid file format: v{automationSimOptions.FileFormatVersion}. Should be v1");
                              throw new Exception($@"Invalid file format: v{automationSimOptions.FileFormatVersion}. Should be v1.");
                          }
                      }

                      // Both branches re-read the same file here, so the result is whatever is on
                      // disk now: a freshly recreated default file, or the command-line file that
                      // passed the version check.
                      automationSimOptions = JsonConvert.DeserializeObject<AutomationSimOptions>(File.ReadAllText(filename));
                  });

#if NETCOREAPP
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(optionsLoadedFromDefaultFile, automationSimOptions, replaceSpaceWithS));
        }

        /// <summary>
        /// Creates a default options file and saves it to disk.
        /// </summary>
        /// <returns>The newly created default options file as an AutomationSimOptions object</returns>
        private static AutomationSimOptions CreateDefaultOptionsFile()
        {
            var automationSimOptions = new AutomationSimOptions()
            {
                AutomationProtocol = "6500",
                EnableEncryption = false,
                D6500LeadingCharacter = 0x00,
                D6500TrailingCharacter = 0x14,
                RobotApiEnabled = false,
                TransportProtocol = "TCP",
                AutomationPort = 10000,
                TcpServerIp = "0.0.0.0",
                TcpServerPort = 7800,
                FileFormatVersion = 1
            };

            // CreateDirectory builds every missing folder in the path, so all three levels under
            // the shared data folder are created on first use.
            if (!Directory.Exists(DefaultConfigDir))
            {
                Directory.CreateDirectory(DefaultConfigDir);
            }

            // This overwrites any existing file at the default path. The format version of 1
            // written here is what passes the zero check on the next start.
            File.WriteAllText(DefaultConfigFile, JsonConvert.SerializeObject(automationSimOptions, Formatting.Indented));

            return automationSimOptions;
        }
    }
}
