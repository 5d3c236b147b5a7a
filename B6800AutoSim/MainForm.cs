/*
 * A Windows Forms window that builds a message listener from AutomationSimOptions, starts it and
 * stops it. Start picks a cryptographer, a parser and reply builder for the protocol, and a test
 * event logger whose health check must pass. It wraps them in a MessageProcessor driven by a UDP
 * server or a TCP client. Stop, and closing the window, tear the transport down. NLog's Info lines
 * go to the text box and to the console. The checkbox choice is saved, and Settings enabled, only
 * when the options came from the default file.
 */
using System.Net;
using AutomationSim.Interfaces;
using CsrListener;
using Ixdalin.Csr.Cryptography;
using Newtonsoft.Json;
using NLog;
using NLog.Config;
using NLog.Targets;
using Trinity.TestingLogger;

namespace B6800AutoSim
{
    /// <summary>
    /// The main window: builds the listener parts from the options, starts and stops them, and
    /// shows NLog's lines of Info and above, one per event among them.
    /// </summary>
    public class MainForm : Form
    {
        private readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// When false, the Settings button stays disabled and the checkbox choice is not saved.
        /// </summary>
        private readonly bool _optionsLoadedFromDefaultFile;
        private AutomationSimOptions _automationSimOptions;
        private MessageProcessor _messageProcessor;
        private ICommTransporter _transport;

        private TextBox _outputTextBox;
        private Button _startButton;
        private Button _stopButton;
        private Button _settingsButton;
        private Button _clearButton;
        private CheckBox _replaceSpaceWithSCheckBox;
        private Label _connectionLabel;

        public MainForm(bool optionsLoadedFromDefaultFile, AutomationSimOptions automationSimOptions, bool replaceSpaceWithS)
        {
            // Must run first, since it creates the controls that the lines below set.
            InitializeComponent();
            // Set before _optionsLoadedFromDefaultFile, so the stored choice is not written back at start.
            _replaceSpaceWithSCheckBox.Checked = replaceSpaceWithS;
            _optionsLoadedFromDefaultFile = optionsLoadedFromDefaultFile;
            _automationSimOptions = automationSimOptions;

            // The same lines go to this window and to the console.
            const string layout = "${time} ${message}${onexception: ${exception:format=message}}";
            // NLog calls this on whichever thread logs, which is why AppendOutput hands the line
            // to the UI thread; parameters[0] is the rendered layout.
            var windowTarget = new MethodCallTarget("window", (logEvent, parameters) => AppendOutput((string)parameters[0]));
            windowTarget.Parameters.Add(new MethodCallParameter(layout));
            var config = new LoggingConfiguration();
            // Debug lines, such as the parser's payload line, stay out of both targets.
            config.AddRule(LogLevel.Info, LogLevel.Fatal, windowTarget);
            config.AddRule(LogLevel.Info, LogLevel.Fatal, new ConsoleTarget("console") { Layout = layout });
            LogManager.Configuration = config;

            ShowConnection();
            SetRunningState(false);
        }

        private void ShowConnection()
        {
            var o = _automationSimOptions;
            var endpoint = o.TransportProtocol == "UDP" ? $"0.0.0.0:{o.AutomationPort}" : $"{o.TcpServerIp}:{o.TcpServerPort}";
            _connectionLabel.Text = $"{o.AutomationProtocol} over {o.TransportProtocol}, {endpoint}, encryption {(o.EnableEncryption ? "on" : "off")}";
        }

        private void SetRunningState(bool running)
        {
            _startButton.Enabled = !running;
            _stopButton.Enabled = running;
            // SettingsForm writes only the default file.
            _settingsButton.Enabled = !running && _optionsLoadedFromDefaultFile;
        }

        private void AppendOutput(string line)
        {
            // Log lines that arrive after the window is gone are dropped.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // BeginInvoke posts without waiting, so the logging thread never blocks on the UI.
                BeginInvoke(new Action<string>(AppendOutput), line);
                return;
            }
            _outputTextBox.AppendText(line + Environment.NewLine);
        }

        /// <summary>
        /// Makes new parts on every start, since UdpAutomationServer disposes itself when it stops.
        /// </summary>
        private async void _startButton_Click(object sender, EventArgs e)
        {
            var options = _automationSimOptions;
            // Set before the awaits, so Start cannot be clicked twice while the health check runs.
            SetRunningState(true);
            try
            {
                // A 32-digit key gives 16 bytes. A non-hex pair makes Convert.ToByte throw, which
                // ends in the catch below.
                ICryptographer cryptographer = options.EnableEncryption ? new AesCrypto(HexToBytes(options.EncryptionKey)) : new NoCrypto();

                IMessageParser messageParser;
                IReplyBuilder replyBuilder;
                // Any protocol other than "SIA" gets the 6500 parser.
                if (options.AutomationProtocol == "SIA")
                {
                    var crcCalculator = new SiaDc07CrcCalculator();
                    messageParser = new SiaMessageParser(crcCalculator, options);
                    replyBuilder = new SiaReplyBuilder(crcCalculator);
                }
                else
                {
                    messageParser = new D6500MessageParser(options);
                    replyBuilder = new D6500ReplyBuilder();
                }

                ITestEventLogger testEventLogger = options.RobotApiEnabled
                    ? new GraphQlTestEventLogger(options.RobotApiUrl)
                    : new Trinity.TestingLogger.NullLogger();
                // The check runs even for NullLogger; a failure returns before any processor or
                // transport is made.
                if (await testEventLogger.HealthCheck() != HealthCheckResult.Pass)
                {
                    Log.Error("Not started: the test event logger's health check failed.");
                    SetRunningState(false);
                    return;
                }

                // Takes the checkbox state at start; later changes reach it through
                // CheckedChanged.
                _messageProcessor = new MessageProcessor(messageParser, replyBuilder, testEventLogger)
                {
                    DisplaySpacesAsS = _replaceSpaceWithSCheckBox.Checked,
                };
                // Any transport other than "UDP" makes a TCP client.
                _transport = options.TransportProtocol == "UDP"
                    ? new UdpAutomationServer(new IPEndPoint(IPAddress.Any, options.AutomationPort), cryptographer, _messageProcessor)
                    : new TcpAutomationClient(options.TcpServerIp, options.TcpServerPort, cryptographer, _messageProcessor);
                await _transport.StartAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Not started");
                // A part made before the failure is dropped here, so Stop has nothing to stop.
                _transport = null;
                SetRunningState(false);
            }
        }

        /// <summary>
        /// Takes two digits at a time, so "0A1B" gives 0x0A, 0x1B; an odd final digit is dropped by
        /// the integer division.
        /// </summary>
        private static byte[] HexToBytes(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        private void _stopButton_Click(object sender, EventArgs e)
        {
            StopTransport();
        }

        private void StopTransport()
        {
            // Blocks the UI thread until the transport stops; when nothing is running this only
            // resets the buttons.
            _transport?.StopAsync().Wait();
            _transport = null;
            SetRunningState(false);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Releases the socket before the window goes away.
            StopTransport();
            base.OnFormClosing(e);
        }

        private void _settingsButton_Click(object sender, EventArgs e)
        {
            using var settingsForm = new SettingsForm(_automationSimOptions);
            if (settingsForm.ShowDialog(this) == DialogResult.OK)
            {
                // After OK the options are read again from disk; Cancel keeps the current object.
                _automationSimOptions = JsonConvert.DeserializeObject<AutomationSimOptions>(File.ReadAllText(Program.DefaultConfigFile));
                ShowConnection();
            }
        }

        private void _clearButton_Click(object sender, EventArgs e)
        {
            _outputTextBox.Clear();
            // Also restarts the processor's record count, when one exists.
            _messageProcessor?.ResetRecordCounter();
        }

        private void _replaceSpaceWithSCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // A running processor uses the new choice at once.
            if (_messageProcessor != null)
                _messageProcessor.DisplaySpacesAsS = _replaceSpaceWithSCheckBox.Checked;

            // Program reads the stored choice only when it loads the default file.
            if (_optionsLoadedFromDefaultFile)
            {
                Properties.Settings.Default.ReplaceSpaceWithS = _replaceSpaceWithSCheckBox.Checked;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Fixed positions; only the output box is anchored, so it alone grows with the window.
        /// </summary>
        private void InitializeComponent()
        {
            this._startButton = new Button();
            this._stopButton = new Button();
            this._settingsButton = new Button();
            this._clearButton = new Button();
            this._replaceSpaceWithSCheckBox = new CheckBox();
            this._connectionLabel = new Label();
            this._outputTextBox = new TextBox();
            this.SuspendLayout();
            // 
            // _startButton
            // 
            this._startButton.Location = new Point(12, 12);
            this._startButton.Name = "_startButton";
            this._startButton.Size = new Size(80, 28);
            this._startButton.TabIndex = 0;
            this._startButton.Text = "Start";
            this._startButton.Click += new EventHandler(this._startButton_Click);
            // 
            // _stopButton
            // 
            this._stopButton.Location = new Point(98, 12);
            this._stopButton.Name = "_stopButton";
            this._stopButton.Size = new Size(80, 28);
            this._stopButton.TabIndex = 1;
            this._stopButton.Text = "Stop";
            this._stopButton.Click += new EventHandler(this._stopButton_Click);
            // 
            // _settingsButton
            // 
            this._settingsButton.Location = new Point(184, 12);
            this._settingsButton.Name = "_settingsButton";
            this._settingsButton.Size = new Size(90, 28);
            this._settingsButton.TabIndex = 2;
            this._settingsButton.Text = "Settings…";
            this._settingsButton.Click += new EventHandler(this._settingsButton_Click);
            // 
            // _clearButton
            // 
            this._clearButton.Location = new Point(280, 12);
            this._clearButton.Name = "_clearButton";
            this._clearButton.Size = new Size(80, 28);
            this._clearButton.TabIndex = 3;
            this._clearButton.Text = "Clear";
            this._clearButton.Click += new EventHandler(this._clearButton_Click);
            // 
            // _replaceSpaceWithSCheckBox
            // 
            this._replaceSpaceWithSCheckBox.AutoSize = true;
            this._replaceSpaceWithSCheckBox.Location = new Point(376, 17);
            this._replaceSpaceWithSCheckBox.Name = "_replaceSpaceWithSCheckBox";
            this._replaceSpaceWithSCheckBox.TabIndex = 4;
            this._replaceSpaceWithSCheckBox.Text = "Show spaces as 's'";
            this._replaceSpaceWithSCheckBox.CheckedChanged += new EventHandler(this._replaceSpaceWithSCheckBox_CheckedChanged);
            // 
            // _connectionLabel
            // 
            this._connectionLabel.AutoSize = true;
            this._connectionLabel.Location = new Point(12, 48);
            this._connectionLabel.Name = "_connectionLabel";
            this._connectionLabel.TabIndex = 5;
            // 
            // _outputTextBox
            // 
            this._outputTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._outputTextBox.Font = new Font(FontFamily.GenericMonospace, 9F);
            this._outputTextBox.Location = new Point(12, 72);
            this._outputTextBox.Multiline = true;
            this._outputTextBox.Name = "_outputTextBox";
            this._outputTextBox.ReadOnly = true;
            this._outputTextBox.ScrollBars = ScrollBars.Both;
            this._outputTextBox.Size = new Size(776, 366);
            this._outputTextBox.TabIndex = 6;
            this._outputTextBox.WordWrap = false;
            // 
            // MainForm
            // 
            this.ClientSize = new Size(800, 450);
            this.Controls.Add(this._outputTextBox);
            this.Controls.Add(this._connectionLabel);
            this.Controls.Add(this._replaceSpaceWithSCheckBox);
            this.Controls.Add(this._clearButton);
            this.Controls.Add(this._settingsButton);
            this.Controls.Add(this._stopButton);
            this.Controls.Add(this._startButton);
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "B6800 Automation Simulator";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
