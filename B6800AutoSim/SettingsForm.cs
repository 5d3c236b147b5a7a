/*
 * Loads a copy of the simulator options into a settings dialog and writes them back only on a
 * valid save. The constructor copies the caller's options, fills the header and trailer lists with
 * every byte value, and sets each control from the caller's options. The radio-button handlers
 * show the D6500 box only for the 6500 protocol, and they enable either the UDP listener fields or
 * the TCP server fields. Save reads the controls into the working copy and checks it with
 * AutomationSimOptionsValidator. It then writes the copy as indented JSON to
 * Program.DefaultConfigFile, or lists the errors and keeps the dialog open.
 */
using AutomationSim.Interfaces;
using FluentValidation.Results;
using Newtonsoft.Json;
using System.Text;

namespace B6800AutoSim
{
    /// <summary>
    /// Modal dialog that edits a copy of the simulator options and writes them to the default
    /// config file only when they validate.
    /// </summary>
    public class SettingsForm : Form
    {
        /// <summary>
        /// Receives control values only in the Save handler, so until then it holds the copy made
        /// in the constructor.
        /// </summary>
        AutomationSimOptions _workingSimOptions;

        private System.ComponentModel.IContainer components;
        private GroupBox _transportGroupBox;
        private RadioButton _tcpRadioButton;
        private RadioButton _udpRadioButton;
        private GroupBox _automationProtocolGroupBox;
        private RadioButton _siaRadioButton;
        private RadioButton _d6500RadioButton;
        private GroupBox _d6500GroupBox;
        private ComboBox _headerComboBox;
        private Label _headerLabel;
        private ComboBox _trailerComboBox;
        private TextBox _listenerTextBox;
        private Label _trailerLabel;
        private Button _saveButton;
        private Button _cancelButton;
        private ToolTip _connectionSettingsToolTip;
        private ErrorProvider _errorProvider;
        private TextBox _encryptionKeyTextBox;
        private CheckBox _enableEncryptionCheckBox;
        private Label _keyBitCountLabel;
        private Button _resetToDefaultsButton;
        private TextBox _tcpServerPortTextBox;
        private TextBox _tcpServerIpTextBox;
        private Label _listenerPortLabel;
        private Label _tcpServerPortLabel;
        private Label _tcpServerAddressLabel;
        private Label _udpInstructionsLabel;
        private Label _tcpInstructionsLabel;

        public SettingsForm(AutomationSimOptions automationSimOptions)
        {
            // Must run first, because it creates every control the rest of the constructor fills.
            InitializeComponent();
            // The JSON round-trip makes a separate copy, so the caller's options object is left
            // untouched if the dialog is cancelled or validation fails.
            _workingSimOptions = JsonConvert.DeserializeObject<AutomationSimOptions>(JsonConvert.SerializeObject(automationSimOptions));

            for (int i = 0; i <= 255; i++)
            {
                // Each item shows the value in decimal and hex, e.g. 20 appears as "20  (0x14)".
                _headerComboBox.Items.Add($"{i}  (0x{i:X2})");
            }
            // The trailer list starts at 1, so its index is the value minus one. Header indices
            // equal their byte values 0-255.
            for (int i = 1; i <= 255; i++)
            {
                _trailerComboBox.Items.Add($"{i}  (0x{i:X2})");
            }

            // A leading character of 3 selects item 3. A trailing character of 0 would give index
            // -1, which clears the trailer selection, and Save would then write 0 back.
            _headerComboBox.SelectedIndex = automationSimOptions.D6500LeadingCharacter;
            _trailerComboBox.SelectedIndex = automationSimOptions.D6500TrailingCharacter - 1;
            SetToolTips();

            // A protocol string matching neither value leaves both buttons unchecked, and Save
            // then writes "SIA".
            _d6500RadioButton.Checked = automationSimOptions.AutomationProtocol == "6500";
            _siaRadioButton.Checked = automationSimOptions.AutomationProtocol == "SIA";
            // Likewise, a transport string matching neither unchecks UDP and leaves TCP unchecked,
            // so Save writes "TCP".
            _udpRadioButton.Checked = automationSimOptions.TransportProtocol == "UDP";
            _tcpRadioButton.Checked = automationSimOptions.TransportProtocol == "TCP";
            _listenerTextBox.Text = automationSimOptions.AutomationPort.ToString();
            _headerComboBox.SelectedIndex = automationSimOptions.D6500LeadingCharacter;
            _tcpServerIpTextBox.Text = automationSimOptions.TcpServerIp.ToString();
            _tcpServerPortTextBox.Text = automationSimOptions.TcpServerPort.ToString();
            _trailerComboBox.SelectedIndex = automationSimOptions.D6500TrailingCharacter - 1;
            _enableEncryptionCheckBox.Checked = automationSimOptions.EnableEncryption;
            _encryptionKeyTextBox.Text = automationSimOptions.EncryptionKey;

            // Needed when the key is empty, because assigning empty text to an empty box changes
            // nothing and raises no TextChanged. Without this call the label would stay blank
            // instead of showing "0 bits" in green.
            SetBitCountLabel();
            // Set explicitly because the 6500 button starts unchecked, so loading an SIA config
            // raises no CheckedChanged to hide this box.
            _d6500GroupBox.Visible = (automationSimOptions.AutomationProtocol == "6500");

            // UDP is checked in the designer, so loading a UDP config raises no CheckedChanged.
            // This call sets the enabled states anyway.
            SetTransportOptionsEnabledStates();
        }

        private void SetToolTips()
        {
            _connectionSettingsToolTip.SetToolTip(_automationProtocolGroupBox, "The automation protocol must match the receiver's");
            _connectionSettingsToolTip.SetToolTip(_transportGroupBox, "The transport protocol must match the receiver's");
            _connectionSettingsToolTip.SetToolTip(_listenerTextBox, "The port this software listens on (0-65535)");
        }

        private void _saveButton_Click(object sender, EventArgs e)
        {
            // Fill in the _workingSimOptions values
            _workingSimOptions.AutomationProtocol = _d6500RadioButton.Checked ? "6500" : "SIA";
            // The unchecked state of each radio pair decides the saved value, so these lines never
            // produce any string except the two shown.
            _workingSimOptions.TransportProtocol = _udpRadioButton.Checked ? "UDP" : "TCP";
            _workingSimOptions.D6500LeadingCharacter = (byte)_headerComboBox.SelectedIndex;
            // Adding one undoes the offset from the trailer list, e.g. index 19 saves 20.
            _workingSimOptions.D6500TrailingCharacter = (byte)(_trailerComboBox.SelectedIndex + 1);
            // Empty or non-numeric port text becomes -1, which the validator reports as out of range.
            _workingSimOptions.AutomationPort = int.TryParse(_listenerTextBox.Text, out var automationPort) ? automationPort : -1;
            _workingSimOptions.EnableEncryption = _enableEncryptionCheckBox.Checked;
            _workingSimOptions.EncryptionKey = _encryptionKeyTextBox.Text;
            // Only a truly empty box becomes 0.0.0.0. Whitespace-only text is saved as typed,
            // unlike the port check below.
            _workingSimOptions.TcpServerIp = string.IsNullOrEmpty(_tcpServerIpTextBox.Text) ? "0.0.0.0" : _tcpServerIpTextBox.Text;
            // Blank or whitespace text saves 0, and text that does not parse saves -1. For
            // example, "" gives 0, "abc" gives -1 and "5000" gives 5000.
            _workingSimOptions.TcpServerPort = string.IsNullOrWhiteSpace(_tcpServerPortTextBox.Text) ? 0 : int.TryParse(_tcpServerPortTextBox.Text, out var tcpServerPort) ? tcpServerPort : -1;

            AutomationSimOptionsValidator validator = new AutomationSimOptionsValidator();
            var validationResult = validator.Validate(_workingSimOptions);
            if (validationResult.IsValid)
            {
                // Written only after validation passes.
                File.WriteAllText(Program.DefaultConfigFile, JsonConvert.SerializeObject(_workingSimOptions, Formatting.Indented));
                // Assigning DialogResult closes the dialog and hands OK back to the code that
                // showed it.
                DialogResult = DialogResult.OK;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                foreach (ValidationFailure failure in validationResult.Errors)
                {
                    // Produces one line per failure in the form "PropertyName: message", so
                    // several failures on one property appear as several lines.
                    sb.AppendLine($"{failure.PropertyName}: {failure.ErrorMessage}");
                }
                MessageBox.Show(sb.ToString(), "Errors", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The Save button's designer DialogResult is OK. Resetting it to None keeps the
                // dialog open so the user can correct the errors.
                DialogResult = DialogResult.None;
            }
        }

        private void _encryptionKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            SetBitCountLabel();
        }

        /// <summary>
        /// Called from the constructor and on every key edit. For example, a 40-character key gives
        /// 160 bits, shown in red, and a 64-character key gives 256 bits, shown in green.
        /// </summary>
        private void SetBitCountLabel()
        {
            int chars = _encryptionKeyTextBox.Text.Length;
            int keySizeBits = chars * 4; // 4 bits per character. E.g. 32 characters = 32*4 = 128-bit key
            _keyBitCountLabel.Text = $"{keySizeBits} bits";

            // Zero bits (no key) is accepted, as are 32, 48 or 64 characters, giving 128, 192 or
            // 256 bits. The text box's MaxLength of 64 caps the key at 256 bits.
            switch (keySizeBits)
            {
                case 0:
                case 128:
                case 192:
                case 256:
                    _keyBitCountLabel.ForeColor = Color.Green;
                    break;
                default:
                    _keyBitCountLabel.ForeColor = Color.Red;
                    break;
            }
        }

        private void _d6500GroupBox_Enter(object sender, EventArgs e)
        {

        }

        private void _d6500RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only the 6500 button is wired. Checking SIA unchecks it, which raises this event
            // too.
            _d6500GroupBox.Visible = _d6500RadioButton.Checked;
        }

        /// <summary>
        /// Shared by the UDP and TCP buttons in the designer, so either button's change recomputes
        /// the enabled states.
        /// </summary>
        private void _udpRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetTransportOptionsEnabledStates();
        }

        /// <summary>
        /// Resets only the header and trailer selections. Transport, protocol, ports and key stay
        /// as they are, and nothing is written until Save succeeds.
        /// </summary>
        private void _resetToDefaultsButton_Click(object sender, EventArgs e)
        {
            _headerComboBox.SelectedIndex = 0;
            // Index 0 is header value 0. Trailer index 19 is value 20 (0x14).
            _trailerComboBox.SelectedIndex = 19;
        }

        private void SetTransportOptionsEnabledStates()
        {
            // Both the UDP and TCP buttons raise this, and the state follows the UDP button alone.
            bool udpMode = _udpRadioButton.Checked;

            // Set colors and enabled states for UDP options
            _listenerPortLabel.Enabled = udpMode;
            _listenerTextBox.Enabled = udpMode;
            _udpInstructionsLabel.Enabled = udpMode;

            // Set colors and enabled states for TCP options
            _tcpServerPortLabel.Enabled = !udpMode;
            _tcpServerPortTextBox.Enabled = !udpMode;
            _tcpServerAddressLabel.Enabled = !udpMode;
            _tcpServerIpTextBox.Enabled = !udpMode;
            _tcpInstructionsLabel.Enabled = !udpMode;
        }

        /// <summary>
        /// The container owns the tooltip and error provider created in InitializeComponent. The
        /// base call disposes the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and several settings the code above relies on. UDP starts checked,
        /// Save is the AcceptButton with DialogResult OK, and Cancel is the CancelButton. It also
        /// caps the key box at 64 characters and wires the CheckedChanged, TextChanged and Click
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._transportGroupBox = new GroupBox();
            this._udpInstructionsLabel = new Label();
            this._tcpInstructionsLabel = new Label();
            this._listenerPortLabel = new Label();
            this._tcpServerPortLabel = new Label();
            this._tcpServerAddressLabel = new Label();
            this._listenerTextBox = new TextBox();
            this._tcpServerPortTextBox = new TextBox();
            this._tcpServerIpTextBox = new TextBox();
            this._tcpRadioButton = new RadioButton();
            this._udpRadioButton = new RadioButton();
            this._automationProtocolGroupBox = new GroupBox();
            this._siaRadioButton = new RadioButton();
            this._d6500RadioButton = new RadioButton();
            this._d6500GroupBox = new GroupBox();
            this._resetToDefaultsButton = new Button();
            this._trailerLabel = new Label();
            this._trailerComboBox = new ComboBox();
            this._headerComboBox = new ComboBox();
            this._headerLabel = new Label();
            this._saveButton = new Button();
            this._cancelButton = new Button();
            this._connectionSettingsToolTip = new ToolTip(this.components);
            this._errorProvider = new ErrorProvider(this.components);
            this._encryptionKeyTextBox = new TextBox();
            this._enableEncryptionCheckBox = new CheckBox();
            this._keyBitCountLabel = new Label();
            this._transportGroupBox.SuspendLayout();
            this._automationProtocolGroupBox.SuspendLayout();
            this._d6500GroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _transportGroupBox
            // 
            this._transportGroupBox.Controls.Add(this._udpInstructionsLabel);
            this._transportGroupBox.Controls.Add(this._tcpInstructionsLabel);
            this._transportGroupBox.Controls.Add(this._listenerPortLabel);
            this._transportGroupBox.Controls.Add(this._tcpServerPortLabel);
            this._transportGroupBox.Controls.Add(this._tcpServerAddressLabel);
            this._transportGroupBox.Controls.Add(this._listenerTextBox);
            this._transportGroupBox.Controls.Add(this._tcpServerPortTextBox);
            this._transportGroupBox.Controls.Add(this._tcpServerIpTextBox);
            this._transportGroupBox.Controls.Add(this._tcpRadioButton);
            this._transportGroupBox.Controls.Add(this._udpRadioButton);
            this._transportGroupBox.Location = new Point(15, 17);
            this._transportGroupBox.Name = "_transportGroupBox";
            this._transportGroupBox.Size = new Size(243, 178);
            this._transportGroupBox.TabIndex = 0;
            this._transportGroupBox.TabStop = false;
            this._transportGroupBox.Text = "Transport Protocol";
            // 
            // _udpInstructionsLabel
            // 
            this._udpInstructionsLabel.CausesValidation = false;
            this._udpInstructionsLabel.Font = new Font("Segoe UI", 9F, FontStyle.Italic, GraphicsUnit.Point);
            this._udpInstructionsLabel.ForeColor = SystemColors.Highlight;
            this._udpInstructionsLabel.Location = new Point(63, 27);
            this._udpInstructionsLabel.Name = "_udpInstructionsLabel";
            this._udpInstructionsLabel.Size = new Size(163, 19);
            this._udpInstructionsLabel.TabIndex = 8;
            this._udpInstructionsLabel.Text = "( provide listener information )";
            this._udpInstructionsLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // _tcpInstructionsLabel
            // 
            this._tcpInstructionsLabel.CausesValidation = false;
            this._tcpInstructionsLabel.Font = new Font("Segoe UI", 9F, FontStyle.Italic, GraphicsUnit.Point);
            this._tcpInstructionsLabel.ForeColor = SystemColors.Highlight;
            this._tcpInstructionsLabel.Location = new Point(60, 85);
            this._tcpInstructionsLabel.Name = "_tcpInstructionsLabel";
            this._tcpInstructionsLabel.Size = new Size(166, 19);
            this._tcpInstructionsLabel.TabIndex = 7;
            this._tcpInstructionsLabel.Text = "(provide host connection info)";
            this._tcpInstructionsLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // _listenerPortLabel
            // 
            this._listenerPortLabel.AutoSize = true;
            this._listenerPortLabel.Location = new Point(32, 55);
            this._listenerPortLabel.Name = "_listenerPortLabel";
            this._listenerPortLabel.Size = new Size(29, 15);
            this._listenerPortLabel.TabIndex = 6;
            this._listenerPortLabel.Text = "Port";
            // 
            // _tcpServerPortLabel
            // 
            this._tcpServerPortLabel.AutoSize = true;
            this._tcpServerPortLabel.Location = new Point(32, 143);
            this._tcpServerPortLabel.Name = "_tcpServerPortLabel";
            this._tcpServerPortLabel.Size = new Size(29, 15);
            this._tcpServerPortLabel.TabIndex = 5;
            this._tcpServerPortLabel.Text = "Port";
            // 
            // _tcpServerAddressLabel
            // 
            this._tcpServerAddressLabel.AutoSize = true;
            this._tcpServerAddressLabel.Location = new Point(32, 114);
            this._tcpServerAddressLabel.Name = "_tcpServerAddressLabel";
            this._tcpServerAddressLabel.Size = new Size(62, 15);
            this._tcpServerAddressLabel.TabIndex = 4;
            this._tcpServerAddressLabel.Text = "IP Address";
            // 
            // _listenerTextBox
            // 
            this._listenerTextBox.Location = new Point(104, 52);
            this._listenerTextBox.Name = "_listenerTextBox";
            this._listenerTextBox.Size = new Size(122, 23);
            this._listenerTextBox.TabIndex = 0;
            // 
            // _tcpServerPortTextBox
            // 
            this._tcpServerPortTextBox.Location = new Point(104, 140);
            this._tcpServerPortTextBox.Name = "_tcpServerPortTextBox";
            this._tcpServerPortTextBox.Size = new Size(122, 23);
            this._tcpServerPortTextBox.TabIndex = 3;
            // 
            // _tcpServerIpTextBox
            // 
            this._tcpServerIpTextBox.Location = new Point(104, 111);
            this._tcpServerIpTextBox.Name = "_tcpServerIpTextBox";
            this._tcpServerIpTextBox.Size = new Size(122, 23);
            this._tcpServerIpTextBox.TabIndex = 2;
            // 
            // _tcpRadioButton
            // 
            this._tcpRadioButton.AutoSize = true;
            this._tcpRadioButton.Location = new Point(9, 85);
            this._tcpRadioButton.Name = "_tcpRadioButton";
            this._tcpRadioButton.Size = new Size(45, 19);
            this._tcpRadioButton.TabIndex = 1;
            this._tcpRadioButton.Text = "TCP";
            this._tcpRadioButton.UseVisualStyleBackColor = true;
            this._tcpRadioButton.CheckedChanged += new EventHandler(this._udpRadioButton_CheckedChanged);
            // 
            // _udpRadioButton
            // 
            this._udpRadioButton.AutoSize = true;
            this._udpRadioButton.Checked = true;
            this._udpRadioButton.Location = new Point(9, 28);
            this._udpRadioButton.Name = "_udpRadioButton";
            this._udpRadioButton.Size = new Size(48, 19);
            this._udpRadioButton.TabIndex = 0;
            this._udpRadioButton.TabStop = true;
            this._udpRadioButton.Text = "UDP";
            this._udpRadioButton.UseVisualStyleBackColor = true;
            this._udpRadioButton.CheckedChanged += new EventHandler(this._udpRadioButton_CheckedChanged);
            // 
            // _automationProtocolGroupBox
            // 
            this._automationProtocolGroupBox.Controls.Add(this._siaRadioButton);
            this._automationProtocolGroupBox.Controls.Add(this._d6500RadioButton);
            this._automationProtocolGroupBox.Location = new Point(271, 17);
            this._automationProtocolGroupBox.Name = "_automationProtocolGroupBox";
            this._automationProtocolGroupBox.Size = new Size(147, 178);
            this._automationProtocolGroupBox.TabIndex = 1;
            this._automationProtocolGroupBox.TabStop = false;
            this._automationProtocolGroupBox.Text = "Automation Protocol";
            // 
            // _siaRadioButton
            // 
            this._siaRadioButton.AutoSize = true;
            this._siaRadioButton.Location = new Point(9, 53);
            this._siaRadioButton.Name = "_siaRadioButton";
            this._siaRadioButton.Size = new Size(42, 19);
            this._siaRadioButton.TabIndex = 1;
            this._siaRadioButton.TabStop = true;
            this._siaRadioButton.Text = "SIA";
            this._siaRadioButton.UseVisualStyleBackColor = true;
            // 
            // _d6500RadioButton
            // 
            this._d6500RadioButton.AutoSize = true;
            this._d6500RadioButton.Location = new Point(9, 27);
            this._d6500RadioButton.Name = "_d6500RadioButton";
            this._d6500RadioButton.Size = new Size(49, 19);
            this._d6500RadioButton.TabIndex = 0;
            this._d6500RadioButton.TabStop = true;
            this._d6500RadioButton.Text = "6500";
            this._d6500RadioButton.UseVisualStyleBackColor = true;
            this._d6500RadioButton.CheckedChanged += new EventHandler(this._d6500RadioButton_CheckedChanged);
            // 
            // _d6500GroupBox
            // 
            this._d6500GroupBox.Controls.Add(this._resetToDefaultsButton);
            this._d6500GroupBox.Controls.Add(this._trailerLabel);
            this._d6500GroupBox.Controls.Add(this._trailerComboBox);
            this._d6500GroupBox.Controls.Add(this._headerComboBox);
            this._d6500GroupBox.Controls.Add(this._headerLabel);
            this._d6500GroupBox.Location = new Point(433, 17);
            this._d6500GroupBox.Name = "_d6500GroupBox";
            this._d6500GroupBox.Size = new Size(153, 178);
            this._d6500GroupBox.TabIndex = 3;
            this._d6500GroupBox.TabStop = false;
            this._d6500GroupBox.Text = "D6500 Options";
            this._d6500GroupBox.Enter += new EventHandler(this._d6500GroupBox_Enter);
            // 
            // _resetToDefaultsButton
            // 
            this._resetToDefaultsButton.Location = new Point(5, 135);
            this._resetToDefaultsButton.Name = "_resetToDefaultsButton";
            this._resetToDefaultsButton.Size = new Size(143, 28);
            this._resetToDefaultsButton.TabIndex = 5;
            this._resetToDefaultsButton.Text = "Reset to defaults";
            this._resetToDefaultsButton.UseVisualStyleBackColor = true;
            this._resetToDefaultsButton.Click += new EventHandler(this._resetToDefaultsButton_Click);
            // 
            // _trailerLabel
            // 
            this._trailerLabel.AutoSize = true;
            this._trailerLabel.Location = new Point(17, 62);
            this._trailerLabel.Name = "_trailerLabel";
            this._trailerLabel.Size = new Size(38, 15);
            this._trailerLabel.TabIndex = 4;
            this._trailerLabel.Text = "Trailer";
            // 
            // _trailerComboBox
            // 
            this._trailerComboBox.FormattingEnabled = true;
            this._trailerComboBox.Location = new Point(68, 59);
            this._trailerComboBox.Name = "_trailerComboBox";
            this._trailerComboBox.Size = new Size(81, 23);
            this._trailerComboBox.TabIndex = 3;
            // 
            // _headerComboBox
            // 
            this._headerComboBox.FormattingEnabled = true;
            this._headerComboBox.Location = new Point(68, 28);
            this._headerComboBox.Name = "_headerComboBox";
            this._headerComboBox.Size = new Size(81, 23);
            this._headerComboBox.TabIndex = 2;
            // 
            // _headerLabel
            // 
            this._headerLabel.AutoSize = true;
            this._headerLabel.Location = new Point(17, 30);
            this._headerLabel.Name = "_headerLabel";
            this._headerLabel.Size = new Size(45, 15);
            this._headerLabel.TabIndex = 1;
            this._headerLabel.Text = "Header";
            // 
            // _saveButton
            // 
            this._saveButton.DialogResult = DialogResult.OK;
            this._saveButton.Location = new Point(496, 274);
            this._saveButton.Name = "_saveButton";
            this._saveButton.Size = new Size(90, 31);
            this._saveButton.TabIndex = 4;
            this._saveButton.Text = "Save";
            this._saveButton.UseVisualStyleBackColor = true;
            this._saveButton.Click += new EventHandler(this._saveButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new Point(389, 274);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new Size(90, 31);
            this._cancelButton.TabIndex = 5;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // _encryptionKeyTextBox
            // 
            this._encryptionKeyTextBox.Location = new Point(15, 233);
            this._encryptionKeyTextBox.MaxLength = 64;
            this._encryptionKeyTextBox.Name = "_encryptionKeyTextBox";
            this._encryptionKeyTextBox.Size = new Size(571, 23);
            this._encryptionKeyTextBox.TabIndex = 6;
            this._encryptionKeyTextBox.TextChanged += new EventHandler(this._encryptionKeyTextBox_TextChanged);
            // 
            // _enableEncryptionCheckBox
            // 
            this._enableEncryptionCheckBox.AutoSize = true;
            this._enableEncryptionCheckBox.Location = new Point(16, 207);
            this._enableEncryptionCheckBox.Name = "_enableEncryptionCheckBox";
            this._enableEncryptionCheckBox.Size = new Size(121, 19);
            this._enableEncryptionCheckBox.TabIndex = 7;
            this._enableEncryptionCheckBox.Text = "Enable Encryption";
            this._enableEncryptionCheckBox.UseVisualStyleBackColor = true;
            // 
            // _keyBitCountLabel
            // 
            this._keyBitCountLabel.Location = new Point(447, 201);
            this._keyBitCountLabel.Name = "_keyBitCountLabel";
            this._keyBitCountLabel.Size = new Size(100, 17);
            this._keyBitCountLabel.TabIndex = 8;
            this._keyBitCountLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this._saveButton;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoValidate = AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new Size(602, 317);
            this.Controls.Add(this._keyBitCountLabel);
            this.Controls.Add(this._enableEncryptionCheckBox);
            this.Controls.Add(this._encryptionKeyTextBox);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._saveButton);
            this.Controls.Add(this._d6500GroupBox);
            this.Controls.Add(this._automationProtocolGroupBox);
            this.Controls.Add(this._transportGroupBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowIcon = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Setttings";
            this._transportGroupBox.ResumeLayout(false);
            this._transportGroupBox.PerformLayout();
            this._automationProtocolGroupBox.ResumeLayout(false);
            this._automationProtocolGroupBox.PerformLayout();
            this._d6500GroupBox.ResumeLayout(false);
            this._d6500GroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
