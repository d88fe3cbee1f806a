/*
 * Collects photo-frame and Flickr settings in a Windows Forms dialog, writes them to an XML file
 * at the root of a chosen drive, copies the application files onto that drive and writes an
 * autorun.inf that points at the copied executable. On load the drive root comes either from this
 * executable's own path or from a drive-selector dialog. Setting driveLetterLabel.Text is what
 * triggers reading any existing XML back into the controls and listing the drive's top-level
 * directories. Saving runs ValidateFormData, then ValidateFrame, SaveConfigFile,
 * CopyApplicationToFrame and ConfigureAutorun in that order, stopping at the first step that
 * returns false. The four credential fields go through StringEncryption with the same pass phrase
 * on write and on read.
 */
namespace Configure_Frame
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;
    using System.IO;

    /// <summary>
    /// Configure Frame (ConfigFrame)
    /// 
    /// This application allow users to setup the frame with the correct options to recognised the
    /// frame, use the correct frame handler class. Photos from Flickr must also be configured.
    /// </summary>
    public class ConfigFrame : System.Windows.Forms.Form
    {
        /// <summary>
        /// Name of the settings file; both ReadConfigXml and SaveConfigFile join it to the drive
        /// root held in driveLetterLabel.
        /// </summary>
        private const string flickr2FrameXmlName = "Flickr2Frame.xml";
        private const string setNamePrefix = "Flickr2Frame";  // e.g. {set_name_prefix}_{set_label} -> Flickr2Frame_Rowan_Child
        /// <summary>
        /// Folder under the drive root that receives the copied files. RunningFromFrame compares
        /// the executable's path against it, and the open= line in autorun.inf points into it.
        /// </summary>
        private const string applicationDirectory = "Flickr2Frame";
        private const string setNameDelimiter = "_";
        /// <summary>
        /// sampleButton_Click copies this and the six constants below into the form, so the account
        /// type must name an item of accountTypeComboBox and the download size an item that the
        /// Free list offers.
        /// </summary>
        private const string sampleSetLabel = "Rowan";
        private const string sampleAccountType = "Free";
        private const string sampleDownloadSize = "Large";
        private const string sampleUserId = "SAMPLE_USER_ID";
        private const string sampleAPIKey = "SAMPLE_API_KEY";
        private const string sampleAuthenticationToken = "SAMPLE_AUTHENTICATION_TOKEN";
        private const string sampleSharedSecret = "SAMPLE_SHARED_SECRET";
        /// <summary>
        /// Pass phrase handed to both Encrypt and Decrypt. Changing it means credential values
        /// already saved no longer decrypt, and ReadConfigXml then silently leaves those four boxes
        /// as they were.
        /// </summary>
        private const string encryptionPassPhrase = "F2Fr4me!";

        #region Designer Code
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox frameGroupBox;
        private System.Windows.Forms.GroupBox flickrGroupBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox photoDirectoryComboBox;
        private System.Windows.Forms.ComboBox frameTypeComboBox;
        private System.Windows.Forms.Button selectDriveButton;
        /// <summary>
        /// Holds the drive root, for example "E:\". Every path this form builds starts from this
        /// text, and its TextChanged handler drives the loading of saved settings.
        /// </summary>
        private System.Windows.Forms.Label driveLetterLabel;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox photoOrderComboBox;
        private System.Windows.Forms.TextBox sharedSecretTextBox;
        private System.Windows.Forms.TextBox authTokenTextBox;
        private System.Windows.Forms.TextBox apiKeyTextBox;
        private System.Windows.Forms.TextBox userIdTextBox;
        private System.Windows.Forms.ComboBox downloadSizeComboBox;
        private System.Windows.Forms.TextBox setLabelTextBox;
        private System.Windows.Forms.Button saveButton;
        /// <summary>
        /// Both the form's CancelButton and a control with DialogResult.Cancel, so Escape also
        /// reaches it; its Click handler closes the form.
        /// </summary>
        private System.Windows.Forms.Button canButton;
        private System.Windows.Forms.Button sampleButton;
        private System.Windows.Forms.LinkLabel homeLinkLabel;
        private System.Windows.Forms.ComboBox accountTypeComboBox;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button testButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.frameGroupBox = new System.Windows.Forms.GroupBox();
            this.photoOrderComboBox = new System.Windows.Forms.ComboBox();
            this.photoDirectoryComboBox = new System.Windows.Forms.ComboBox();
            this.frameTypeComboBox = new System.Windows.Forms.ComboBox();
            this.selectDriveButton = new System.Windows.Forms.Button();
            this.driveLetterLabel = new System.Windows.Forms.Label();
            this.flickrGroupBox = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.accountTypeComboBox = new System.Windows.Forms.ComboBox();
            this.sampleButton = new System.Windows.Forms.Button();
            this.sharedSecretTextBox = new System.Windows.Forms.TextBox();
            this.authTokenTextBox = new System.Windows.Forms.TextBox();
            this.apiKeyTextBox = new System.Windows.Forms.TextBox();
            this.userIdTextBox = new System.Windows.Forms.TextBox();
            this.downloadSizeComboBox = new System.Windows.Forms.ComboBox();
            this.setLabelTextBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.canButton = new System.Windows.Forms.Button();
            this.homeLinkLabel = new System.Windows.Forms.LinkLabel();
            this.testButton = new System.Windows.Forms.Button();
            this.frameGroupBox.SuspendLayout();
            this.flickrGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Frame Drive Letter:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 94);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Photo Directory:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Frame Type:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 127);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 16);
            this.label4.TabIndex = 3;
            this.label4.Text = "Photo Order:";
            // 
            // frameGroupBox
            // 
            this.frameGroupBox.Controls.Add(this.photoOrderComboBox);
            this.frameGroupBox.Controls.Add(this.photoDirectoryComboBox);
            this.frameGroupBox.Controls.Add(this.frameTypeComboBox);
            this.frameGroupBox.Controls.Add(this.selectDriveButton);
            this.frameGroupBox.Controls.Add(this.driveLetterLabel);
            this.frameGroupBox.Controls.Add(this.label1);
            this.frameGroupBox.Controls.Add(this.label4);
            this.frameGroupBox.Controls.Add(this.label2);
            this.frameGroupBox.Controls.Add(this.label3);
            this.frameGroupBox.Location = new System.Drawing.Point(12, 12);
            this.frameGroupBox.Name = "frameGroupBox";
            this.frameGroupBox.Size = new System.Drawing.Size(334, 168);
            this.frameGroupBox.TabIndex = 0;
            this.frameGroupBox.TabStop = false;
            this.frameGroupBox.Text = "Photo Frame Options";
            // 
            // photoOrderComboBox
            // 
            this.photoOrderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.photoOrderComboBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.photoOrderComboBox.ForeColor = System.Drawing.Color.Blue;
            this.photoOrderComboBox.FormattingEnabled = true;
            this.photoOrderComboBox.Items.AddRange(new object[] {
            "Sequential",
            "Random"});
            this.photoOrderComboBox.Location = new System.Drawing.Point(160, 124);
            this.photoOrderComboBox.Name = "photoOrderComboBox";
            this.photoOrderComboBox.Size = new System.Drawing.Size(154, 24);
            this.photoOrderComboBox.TabIndex = 3;
            // 
            // photoDirectoryComboBox
            // 
            this.photoDirectoryComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.photoDirectoryComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.photoDirectoryComboBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.photoDirectoryComboBox.ForeColor = System.Drawing.Color.Blue;
            this.photoDirectoryComboBox.FormattingEnabled = true;
            this.photoDirectoryComboBox.Location = new System.Drawing.Point(160, 91);
            this.photoDirectoryComboBox.Name = "photoDirectoryComboBox";
            this.photoDirectoryComboBox.Size = new System.Drawing.Size(154, 24);
            this.photoDirectoryComboBox.TabIndex = 2;
            // 
            // frameTypeComboBox
            // 
            this.frameTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frameTypeComboBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frameTypeComboBox.ForeColor = System.Drawing.Color.Blue;
            this.frameTypeComboBox.FormattingEnabled = true;
            this.frameTypeComboBox.Items.AddRange(new object[] {
            "GenericUSB01",
            "Philips01",
            "Philips02"});
            this.frameTypeComboBox.Location = new System.Drawing.Point(160, 58);
            this.frameTypeComboBox.Name = "frameTypeComboBox";
            this.frameTypeComboBox.Size = new System.Drawing.Size(154, 24);
            this.frameTypeComboBox.TabIndex = 1;
            // 
            // selectDriveButton
            // 
            this.selectDriveButton.Location = new System.Drawing.Point(239, 25);
            this.selectDriveButton.Name = "selectDriveButton";
            this.selectDriveButton.Size = new System.Drawing.Size(75, 23);
            this.selectDriveButton.TabIndex = 0;
            this.selectDriveButton.Text = "Change";
            this.selectDriveButton.UseVisualStyleBackColor = true;
            // 
            // driveLetterLabel
            // 
            this.driveLetterLabel.AutoSize = true;
            this.driveLetterLabel.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.driveLetterLabel.ForeColor = System.Drawing.Color.Blue;
            this.driveLetterLabel.Location = new System.Drawing.Point(157, 28);
            this.driveLetterLabel.Name = "driveLetterLabel";
            this.driveLetterLabel.Size = new System.Drawing.Size(0, 16);
            this.driveLetterLabel.TabIndex = 4;
            // 
            // flickrGroupBox
            // 
            this.flickrGroupBox.Controls.Add(this.label11);
            this.flickrGroupBox.Controls.Add(this.accountTypeComboBox);
            this.flickrGroupBox.Controls.Add(this.sampleButton);
            this.flickrGroupBox.Controls.Add(this.sharedSecretTextBox);
            this.flickrGroupBox.Controls.Add(this.authTokenTextBox);
            this.flickrGroupBox.Controls.Add(this.apiKeyTextBox);
            this.flickrGroupBox.Controls.Add(this.userIdTextBox);
            this.flickrGroupBox.Controls.Add(this.downloadSizeComboBox);
            this.flickrGroupBox.Controls.Add(this.setLabelTextBox);
            this.flickrGroupBox.Controls.Add(this.label10);
            this.flickrGroupBox.Controls.Add(this.label9);
            this.flickrGroupBox.Controls.Add(this.label5);
            this.flickrGroupBox.Controls.Add(this.label6);
            this.flickrGroupBox.Controls.Add(this.label7);
            this.flickrGroupBox.Controls.Add(this.label8);
            this.flickrGroupBox.Location = new System.Drawing.Point(12, 186);
            this.flickrGroupBox.Name = "flickrGroupBox";
            this.flickrGroupBox.Size = new System.Drawing.Size(470, 269);
            this.flickrGroupBox.TabIndex = 1;
            this.flickrGroupBox.TabStop = false;
            this.flickrGroupBox.Text = "Flickr Options";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(15, 64);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(90, 16);
            this.label11.TabIndex = 8;
            this.label11.Text = "Account Type:";
            // 
            // accountTypeComboBox
            // 
            this.accountTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.accountTypeComboBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.accountTypeComboBox.ForeColor = System.Drawing.Color.Blue;
            this.accountTypeComboBox.FormattingEnabled = true;
            this.accountTypeComboBox.Items.AddRange(new object[] {
            "Free",
            "Pro"});
            this.accountTypeComboBox.Location = new System.Drawing.Point(160, 60);
            this.accountTypeComboBox.Name = "accountTypeComboBox";
            this.accountTypeComboBox.Size = new System.Drawing.Size(154, 24);
            this.accountTypeComboBox.TabIndex = 1;
            // 
            // sampleButton
            // 
            this.sampleButton.Location = new System.Drawing.Point(333, 27);
            this.sampleButton.Name = "sampleButton";
            this.sampleButton.Size = new System.Drawing.Size(117, 57);
            this.sampleButton.TabIndex = 3;
            this.sampleButton.Text = "Use Flickr2Frame Sample Values";
            this.sampleButton.UseVisualStyleBackColor = true;
            // 
            // sharedSecretTextBox
            // 
            this.sharedSecretTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sharedSecretTextBox.ForeColor = System.Drawing.Color.Blue;
            this.sharedSecretTextBox.Location = new System.Drawing.Point(160, 227);
            this.sharedSecretTextBox.Name = "sharedSecretTextBox";
            this.sharedSecretTextBox.Size = new System.Drawing.Size(290, 22);
            this.sharedSecretTextBox.TabIndex = 7;
            // 
            // authTokenTextBox
            // 
            this.authTokenTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.authTokenTextBox.ForeColor = System.Drawing.Color.Blue;
            this.authTokenTextBox.Location = new System.Drawing.Point(160, 194);
            this.authTokenTextBox.Name = "authTokenTextBox";
            this.authTokenTextBox.Size = new System.Drawing.Size(290, 22);
            this.authTokenTextBox.TabIndex = 6;
            // 
            // apiKeyTextBox
            // 
            this.apiKeyTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.apiKeyTextBox.ForeColor = System.Drawing.Color.Blue;
            this.apiKeyTextBox.Location = new System.Drawing.Point(160, 161);
            this.apiKeyTextBox.Name = "apiKeyTextBox";
            this.apiKeyTextBox.Size = new System.Drawing.Size(290, 22);
            this.apiKeyTextBox.TabIndex = 5;
            // 
            // userIdTextBox
            // 
            this.userIdTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userIdTextBox.ForeColor = System.Drawing.Color.Blue;
            this.userIdTextBox.Location = new System.Drawing.Point(160, 128);
            this.userIdTextBox.Name = "userIdTextBox";
            this.userIdTextBox.Size = new System.Drawing.Size(290, 22);
            this.userIdTextBox.TabIndex = 4;
            // 
            // downloadSizeComboBox
            // 
            this.downloadSizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.downloadSizeComboBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.downloadSizeComboBox.ForeColor = System.Drawing.Color.Blue;
            this.downloadSizeComboBox.FormattingEnabled = true;
            this.downloadSizeComboBox.Location = new System.Drawing.Point(160, 95);
            this.downloadSizeComboBox.Name = "downloadSizeComboBox";
            this.downloadSizeComboBox.Size = new System.Drawing.Size(154, 24);
            this.downloadSizeComboBox.TabIndex = 2;
            // 
            // setLabelTextBox
            // 
            this.setLabelTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.setLabelTextBox.ForeColor = System.Drawing.Color.Blue;
            this.setLabelTextBox.Location = new System.Drawing.Point(160, 27);
            this.setLabelTextBox.Name = "setLabelTextBox";
            this.setLabelTextBox.Size = new System.Drawing.Size(154, 22);
            this.setLabelTextBox.TabIndex = 0;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(15, 230);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(95, 16);
            this.label10.TabIndex = 5;
            this.label10.Text = "Shared Secret:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(15, 197);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(133, 16);
            this.label9.TabIndex = 4;
            this.label9.Text = "Authentication Token:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 30);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(66, 16);
            this.label5.TabIndex = 0;
            this.label5.Text = "Set Label:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 163);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 16);
            this.label6.TabIndex = 3;
            this.label6.Text = "API Key:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 130);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(55, 16);
            this.label7.TabIndex = 1;
            this.label7.Text = "User ID:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(15, 98);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(97, 16);
            this.label8.TabIndex = 2;
            this.label8.Text = "Download Size:";
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveButton.Location = new System.Drawing.Point(210, 471);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 3;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            // 
            // canButton
            // 
            this.canButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.canButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.canButton.Location = new System.Drawing.Point(301, 471);
            this.canButton.Name = "canButton";
            this.canButton.Size = new System.Drawing.Size(75, 23);
            this.canButton.TabIndex = 4;
            this.canButton.Text = "Cancel";
            this.canButton.UseVisualStyleBackColor = true;
            // 
            // homeLinkLabel
            // 
            this.homeLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.homeLinkLabel.AutoSize = true;
            this.homeLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.homeLinkLabel.Location = new System.Drawing.Point(147, 505);
            this.homeLinkLabel.Name = "homeLinkLabel";
            this.homeLinkLabel.Size = new System.Drawing.Size(200, 16);
            this.homeLinkLabel.TabIndex = 7;
            this.homeLinkLabel.TabStop = true;
            this.homeLinkLabel.Text = "http://flickr2frame.example/";
            // 
            // testButton
            // 
            this.testButton.Location = new System.Drawing.Point(119, 471);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(75, 23);
            this.testButton.TabIndex = 2;
            this.testButton.Text = "Test";
            this.testButton.UseVisualStyleBackColor = true;
            // 
            // ConfigFrame
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.canButton;
            this.ClientSize = new System.Drawing.Size(495, 530);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.homeLinkLabel);
            this.Controls.Add(this.canButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.flickrGroupBox);
            this.Controls.Add(this.frameGroupBox);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.Name = "ConfigFrame";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Flickr2Frame - Configure Frame";
            this.frameGroupBox.ResumeLayout(false);
            this.frameGroupBox.PerformLayout();
            this.flickrGroupBox.ResumeLayout(false);
            this.flickrGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Shows validation messages beside the offending control. It is created here, not in
        /// InitializeComponent, and is not added to components.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider = new System.Windows.Forms.ErrorProvider();
        /// <summary>
        /// Bare file names, resolved against the process current directory. FilesExist checks for
        /// them, and CopyApplicationToFrame copies them under the same names.
        /// </summary>
        private string[] applicationFiles = new string[] { "Flickr2Frame.exe", "FlickrNet.dll", "ConfigFrame.exe", "Interop.IWshRuntimeLibrary.dll" };

        /// <summary>
        /// Controls must exist before handlers can be attached, so InitializeComponent runs first.
        /// All behaviour then flows from the handlers wired here.
        /// </summary>
        public ConfigFrame()
        {
            InitializeComponent();
            this.Text += String.Format(" ({0}.{1}.{2})", Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor, Assembly.GetExecutingAssembly().GetName().Version.Build);

            // Events
            this.Load += new EventHandler(ConfigFrame_Load);
            this.selectDriveButton.Click += new EventHandler(selectDriveButton_Click);
            this.sampleButton.Click += new EventHandler(sampleButton_Click);
            this.saveButton.Click += new EventHandler(saveButton_Click);
            this.canButton.Click += new EventHandler(canButton_Click);
            this.testButton.Click += new EventHandler(testButton_Click);
            // Any code that assigns the drive text, in ConfigFrame_Load or
            // selectDriveButton_Click, therefore also reloads the XML and the directory list.
            this.driveLetterLabel.TextChanged += new EventHandler(driveLetterLabel_TextChanged);
            this.homeLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(homeLinkLabel_LinkClicked);
            // The download-size list is empty until an account type is chosen, because this
            // handler is what fills it.
            this.accountTypeComboBox.SelectedIndexChanged += new EventHandler(accountTypeComboBox_SelectedIndexChanged);
        }

        private void testButton_Click(object sender, EventArgs e)
        {
            // Requires the whole form to be valid, not only the four credential boxes, before
            // testing the connection.
            if (this.ValidateFormData())
            {
                // Disables input while the blocking network call runs on the UI thread, then
                // enables it again afterwards.
                this.SetFormState(false);
                this.TestFlickrAPIDetails(this.userIdTextBox.Text, this.apiKeyTextBox.Text, this.authTokenTextBox.Text, this.sharedSecretTextBox.Text);
                this.SetFormState(true);
            }
        }

        /// <summary>
        /// Test Flickr API details and report whether the connection succeeded.
        /// </summary>
        /// <param name="userID">User ID</param>
        /// <param name="apiKey">API Key</param>
        /// <param name="authToken">Authentication Token</param>
        /// <param name="sharedSecret">Shared Secret</param>
        private void TestFlickrAPIDetails(string userID, string apiKey, string authToken, string sharedSecret)
        {
            try
            {
                // Builds the client from the key, secret and token, then asks for the profile of
                // the given user ID. The returned data is ignored; only whether the call throws
                // decides which message appears.
                FlickrNet.Flickr flickr = new FlickrNet.Flickr(apiKey, sharedSecret, authToken);
                flickr.PeopleGetInfo(userID);
                MessageBox.Show("Successfully connected to Flickr using the API details provided.", "Flickr API Test", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Any failure, whether network, bad key or unknown user, is reported by its
                // exception message only.
                MessageBox.Show(ex.Message, "Flickr API Test", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Rebuilds the download-size choices whenever the account type changes. Clearing the items
        /// also drops any earlier size selection, so a size has to be chosen again afterwards.
        /// </summary>
        private void accountTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.accountTypeComboBox.SelectedIndex != -1)
            {
                this.downloadSizeComboBox.Items.Clear();

                switch (this.accountTypeComboBox.SelectedItem.ToString())
                {
                    // Free offers Small, Medium and Large; Pro offers Original in place of Large.
                    // A saved "Large" therefore finds no match after switching to Pro.
                    case "Free":
                        this.downloadSizeComboBox.Items.Add("Small");
                        this.downloadSizeComboBox.Items.Add("Medium");
                        this.downloadSizeComboBox.Items.Add("Large");
                        break;

                    case "Pro":
                        this.downloadSizeComboBox.Items.Add("Small");
                        this.downloadSizeComboBox.Items.Add("Medium");
                        this.downloadSizeComboBox.Items.Add("Original");
                        break;
                }
            }
        }

        /// <summary>
        /// Start up ConfigFrame, if this application is run from the frame, load the drive letter automatically.
        /// </summary>
        private void ConfigFrame_Load(object sender, EventArgs e)
        {
            try
            {
                if (this.RunningFromFrame())
                {
                    // The first three characters of the executable path are the drive root;
                    // "E:\Flickr2Frame\ConfigFrame.exe" gives "E:\".
                    this.driveLetterLabel.Text = Assembly.GetExecutingAssembly().Location.Substring(0, 3);
                }
                else
                {
                    // Opens the drive selector straight away. If it is cancelled the label stays
                    // empty, and ValidateFormData stops any test or save until a drive is chosen.
                    this.selectDriveButton.PerformClick();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ConfigFrame_Load()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void driveLetterLabel_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.driveLetterLabel.Text != null)
                {
                    // Loads saved values first, then refills the directory list from the drive.
                    this.ReadConfigXml(Path.Combine(this.driveLetterLabel.Text, flickr2FrameXmlName));
                    this.photoDirectoryComboBox.Items.Clear();
                    // With Sorted set, directory names are listed alphabetically, not in the order
                    // the file system returns them.
                    this.photoDirectoryComboBox.Sorted = true;

                    try
                    {
                        // Lists only the directories directly under the root and adds each by its
                        // name, not its full path. A failure here, such as a drive that is not
                        // ready, leaves the list as far as it got, with no message.
                        foreach (string directory in Directory.GetDirectories(this.driveLetterLabel.Text))
                        {
                            this.photoDirectoryComboBox.Items.Add(new DirectoryInfo(directory).Name);
                        }
                    }
                    catch { /* Error ignored */ }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "driveLetterLabel_TextChanged()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void canButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            this.errorProvider.Dispose();
            if (this.ValidateFormData())
            {
                this.SetFormState(false);
                // The && chain runs left to right and stops at the first false. Each failing step
                // has already shown its own message. Steps that succeeded keep their effects; for
                // example, the XML file stays written if the copy step fails.
                if (this.ValidateFrame() && this.SaveConfigFile() && this.CopyApplicationToFrame() && this.ConfigureAutorun())
                {
                    MessageBox.Show("Flickr2Frame is now configured to download photos on to your frame from Flickr.\r\rThe Flickr2Frame application has also been copied on to the frame, and configured to automatically launch when the frame is connected to a PC.", "Flickr2Frame Configuration Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                }
                else
                {
                    // Controls are re-enabled only on failure, because on success the form closes.
                    this.SetFormState(true);
                }
            }
        }

        private void SetFormState(bool enabled)
        {
            this.testButton.Enabled = enabled;
            this.saveButton.Enabled = enabled;
            this.canButton.Enabled = enabled;
            this.frameGroupBox.Enabled = enabled;
            this.flickrGroupBox.Enabled = enabled;
            // Refresh repaints at once, so the disabled state is visible before the long
            // synchronous work that follows, during which no paint messages are handled.
            this.Refresh();
        }

        private void sampleButton_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult result = MessageBox.Show("This option allows you to use working sample information, which will download photos from the Flickr2Frame profile on Flickr.\r\rThis enables you to test the application without opening a Flickr account of your own, or going through any of the initial setup tasks. If you like what you see, you can replace the information with you own account details, and start using Flickr2Frame for real.\r\rWould you like to use the sample information?", "Use Flickr2Frame Profile?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.setLabelTextBox.Text = sampleSetLabel;
                    // Account type must be set before download size, because selecting it rebuilds
                    // the size list. In the reverse order, "Large" would be selected and then
                    // cleared.
                    SelectValueInComboBox(ref accountTypeComboBox, sampleAccountType);
                    SelectValueInComboBox(ref downloadSizeComboBox, sampleDownloadSize);
                    this.userIdTextBox.Text = sampleUserId;
                    this.apiKeyTextBox.Text = sampleAPIKey;
                    this.authTokenTextBox.Text = sampleAuthenticationToken;
                    this.sharedSecretTextBox.Text = sampleSharedSecret;
                    // Each set name is prefix, delimiter, label, delimiter, album; with "Animals"
                    // the first line reads Flickr2Frame_Rowan_Animals.
                    MessageBox.Show("These settings will download photos for \"" + sampleSetLabel + "\" from the Flickr2Frame profile on Flickr.\r\rThe following Sets are available:\r\r\t" + String.Format("{0}{1}{2}{1}{3}", setNamePrefix, setNameDelimiter, sampleSetLabel, "Animals") + "\r\t" + String.Format("{0}{1}{2}{1}{3}", setNamePrefix, setNameDelimiter, sampleSetLabel, "Buildings") + "\r\t" + String.Format("{0}{1}{2}{1}{3}", setNamePrefix, setNameDelimiter, sampleSetLabel, "Landscapes") + "\r\rFeel free to experiment with different download sizes.", "Flickr2Frame Profile In Use", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "sampleButton_Click()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void selectDriveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The selector dialog supplies the drive only when it returns OK; any other result
                // leaves the current drive untouched.
                Flickr2Frame.DriveSelector selector = new Flickr2Frame.DriveSelector();
                if (selector.ShowDialog() == DialogResult.OK)
                {
                    // A backslash is appended so that Path.Combine places file and folder names
                    // directly under the drive root.
                    this.driveLetterLabel.Text = selector.SelectedDriveLetter + "\\";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "selectDriveButton_Click()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Read ConfigFrame XML file if present and populate fields
        /// </summary>
        private void ReadConfigXml(string path)
        {
            try
            {
                // A missing file is not an error: every field simply keeps its current value.
                if (File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    Flickr2Frame.StringEncryption encryption = new Flickr2Frame.StringEncryption();
                    doc.Load(path);

                    // Each field sits in its own try. A missing element, which makes
                    // SelectSingleNode return null, or a value that fails to decrypt skips only
                    // that field.
                    try { this.SelectValueInComboBox(ref this.frameTypeComboBox, doc.SelectSingleNode("configuration/frame_type").InnerText); }
                    catch { /* Error ignored */ }
                    
                    // Photo directory is written as free text, since that box accepts typing and
                    // the saved name may not be in the list.
                    try { this.photoDirectoryComboBox.Text = doc.SelectSingleNode("configuration/photo_directory").InnerText; }
                    catch { /* Error ignored */ }

                    try { this.SelectValueInComboBox(ref this.photoOrderComboBox, doc.SelectSingleNode("configuration/photo_order").InnerText); }
                    catch { /* Error ignored */ }

                    try { this.setLabelTextBox.Text = doc.SelectSingleNode("configuration/flickr_set_prefix").InnerText; }
                    catch { /* Error ignored */ }

                    // Account type is restored before download size, because selecting it fills
                    // the size list that the next lookup searches.
                    try { this.SelectValueInComboBox(ref this.accountTypeComboBox, doc.SelectSingleNode("configuration/flickr_account_type").InnerText); }
                    catch { /* Error ignored */ }

                    try { this.SelectValueInComboBox(ref this.downloadSizeComboBox, doc.SelectSingleNode("configuration/photo_download_size").InnerText); }
                    catch { /* Error ignored */ }

                    // Credential values are stored encrypted, so each is decrypted with the same
                    // pass phrase that SaveConfigFile used.
                    try { this.userIdTextBox.Text = encryption.Decrypt(doc.SelectSingleNode("configuration/flickr_user_id").InnerText, encryptionPassPhrase); }
                    catch { /* Error ignored */ }

                    try { this.apiKeyTextBox.Text = encryption.Decrypt(doc.SelectSingleNode("configuration/flickr_api_key").InnerText, encryptionPassPhrase); }
                    catch { /* Error ignored */ }

                    try { this.authTokenTextBox.Text = encryption.Decrypt(doc.SelectSingleNode("configuration/flickr_authentication_token").InnerText, encryptionPassPhrase); }
                    catch { /* Error ignored */ }

                    try { this.sharedSecretTextBox.Text = encryption.Decrypt(doc.SelectSingleNode("configuration/flickr_shared_secret").InnerText, encryptionPassPhrase); }
                    catch { /* Error ignored */ }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ReadConfigXml()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Provided a ComboBox reference and value, scan through the choices and automatically select the corresponding
        /// choice when found (used for XML load).
        /// </summary>
        private void SelectValueInComboBox(ref ComboBox combobox, string value)
        {
            // Selects the first item whose text matches value, ignoring case; "free" selects
            // "Free". When nothing matches, including a null value, the previous selection stays.
            try
            {
                if (combobox.Items.Count > 0)
                {
                    for (int i = 0; i < combobox.Items.Count; i++)
                    {
                        if (String.Compare(combobox.Items[i].ToString(), value, true) == 0)
                        {
                            combobox.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SelectValueInComboBox()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void homeLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The address is given as the file to start, so the system opens it with its
                // default handler.
                System.Diagnostics.Process browser = new System.Diagnostics.Process();
                browser.StartInfo.FileName = "http://flickr2frame.example/";
                browser.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "homeLinkLabel_LinkClicked()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Validate the form is complete and ready to process.
        /// </summary>
        /// <returns>True/False if form data is valid</returns>
        private bool ValidateFormData()
        {
            // Checks the fields in the on-screen order and stops at the first problem. It attaches
            // the message to that control, focuses it, and opens the list when the control is a
            // drop-down.
            try
            {
                if (this.driveLetterLabel.Text.Trim().Length == 0)
                {
                    this.errorProvider.SetError(this.driveLetterLabel, "Please select the drive letter that represents your phtos frame.");
                    return false;
                }

                if (this.frameTypeComboBox.SelectedIndex == -1)
                {
                    this.errorProvider.SetError(this.frameTypeComboBox, "Please choose a frame type (if in doubt, select GenericUSB01).");
                    this.frameTypeComboBox.Select();
                    this.frameTypeComboBox.DroppedDown = true;
                    return false;
                }

                // This box is editable, so a typed name counts as well as a selected item; only
                // both being empty fails.
                if (this.photoDirectoryComboBox.SelectedIndex == -1 && this.photoDirectoryComboBox.Text.Trim().Length == 0)
                {
                    this.errorProvider.SetError(this.photoDirectoryComboBox, "Please specify a directory on the frame where photos should be saved.");
                    this.photoDirectoryComboBox.Select();
                    this.photoDirectoryComboBox.DroppedDown = true;
                    return false;
                }

                if (this.photoOrderComboBox.SelectedIndex == -1)
                {
                    this.errorProvider.SetError(this.photoOrderComboBox, "Please select the order in which you would like to save photos.");
                    this.photoOrderComboBox.Select();
                    this.photoOrderComboBox.DroppedDown = true;
                    return false;
                }

                if (this.setLabelTextBox.Text.Trim().Length == 0)
                {
                    // The hint shows how a label expands into a set name; "Rowan" with "Some
                    // Album" gives Flickr2Frame_Rowan_Some Album.
                    this.errorProvider.SetError(this.setLabelTextBox, "Please specify the set label.\r\rExample: \"Rowan\" = \"" + String.Format("{0}{1}{2}{1}{3}", setNamePrefix, setNameDelimiter, sampleSetLabel, "Some Album") + "\"");
                    this.setLabelTextBox.Select();
                    return false;
                }

                if (this.accountTypeComboBox.SelectedIndex == -1)
                {
                    this.errorProvider.SetError(this.accountTypeComboBox, "Please select which type of Flickr account you have.");
                    this.accountTypeComboBox.Select();
                    this.accountTypeComboBox.DroppedDown = true;
                    return false;
                }

                if (this.downloadSizeComboBox.SelectedIndex == -1)
                {
                    this.errorProvider.SetError(this.downloadSizeComboBox, "Please select which photo size you would like to download.");
                    this.downloadSizeComboBox.Select();
                    this.downloadSizeComboBox.DroppedDown = true;
                    return false;
                }

                if (this.userIdTextBox.Text.Trim().Length == 0)
                {
                    this.errorProvider.SetError(this.userIdTextBox, "Please specify your Flickr username (API, not login).");
                    this.userIdTextBox.Select();
                    return false;
                }

                if (this.apiKeyTextBox.Text.Trim().Length == 0)
                {
                    this.errorProvider.SetError(this.apiKeyTextBox, "Please specify your Flickr API Key.");
                    this.apiKeyTextBox.Select();
                    return false;
                }

                if (this.authTokenTextBox.Text.Trim().Length == 0)
                {
                    this.errorProvider.SetError(this.authTokenTextBox, "Please specify your Flickr Authentication Token.");
                    this.authTokenTextBox.Select();
                    return false;
                }

                if (this.sharedSecretTextBox.Text.Trim().Length == 0)
                {
                    this.errorProvider.SetError(this.sharedSecretTextBox, "Please specify your Flickr Shared Secret.");
                    this.sharedSecretTextBox.Select();
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ValidateFormData()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return true;
        }

        /// <summary>
        /// Ensure that the drive letter and photo directory specified are available and create if required.
        /// </summary>
        private bool ValidateFrame()
        {
            // Returns false when the drive is gone, the directory cannot be used, or the user
            // declines a prompt. When the directory is missing it offers to create it; when it
            // exists it asks the user to confirm that its contents may be deleted.
            string photoDirectoryPath;

            try
            {
                photoDirectoryPath = null;
                // Joins the drive root and the directory text; "E:\" and "Photos" give
                // "E:\Photos". If the text is itself a rooted path, Path.Combine returns it
                // unchanged, and invalid path characters throw, which is shown against the
                // directory box.
                try { photoDirectoryPath = Path.Combine(this.driveLetterLabel.Text, this.photoDirectoryComboBox.Text); }
                catch (Exception driveException)
                {
                    this.errorProvider.SetError(this.photoDirectoryComboBox, driveException.Message);
                    return false;
                }

                // The drive may have been removed since it was selected, so its root is checked
                // again here.
                if (!Directory.Exists(this.driveLetterLabel.Text))
                { 
                    this.errorProvider.SetError(this.driveLetterLabel, "This drive no longer exists.");
                    return false;
                }

                if (!Directory.Exists(photoDirectoryPath))
                {
                    DialogResult result = MessageBox.Show("\"" + photoDirectoryPath + "\" does not currently exist.\r\rWould you like to create this directory now?", "Create Photo Directory", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        // A failed creation only shows a message; the check below then reports
                        // that the directory is missing.
                        try { Directory.CreateDirectory(photoDirectoryPath); }
                        catch (Exception directoryException)
                        {
                            MessageBox.Show(directoryException.Message, "Error Creating Directory", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else
                {
                    DialogResult result = MessageBox.Show("All files and folders in the following directory will be deleted when Flickr2Frame performs an update:\r\r\t" + photoDirectoryPath + "\r\rAre you sure you want to download photos to this directory?\r\rPLEASE ENSURE ALL FILES IN " + photoDirectoryPath + " HAVE BEEN BACKED UP PRIOR TO RUNNING FLICKR2FRAME.", "Disclaimer", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result != DialogResult.Yes)
                    {
                        return false;
                    }
                }

                // Catches both outcomes that leave no directory: the user answered No to creation,
                // or creation failed.
                if (!Directory.Exists(photoDirectoryPath))
                {
                    this.errorProvider.SetError(this.photoDirectoryComboBox, "This directory does not exist.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ValidateFrame()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return true;
        }

        /// <summary>
        /// Create/Overwrite Flickr2Frame.XML file using options specified
        /// </summary>
        /// <returns>True/False for success</returns>
        private bool SaveConfigFile()
        {
            // Builds a new document each time and saves it over any existing file, so elements are
            // never merged with earlier contents. Six plain settings are written as text and four
            // credential values encrypted.
            XmlDocument doc;
            XmlNode node;
            Flickr2Frame.StringEncryption encryption;
            string xmlFilePath;

            try
            {
                doc = new XmlDocument();
                encryption = new Flickr2Frame.StringEncryption();

                xmlFilePath = Path.Combine(this.driveLetterLabel.Text, flickr2FrameXmlName);

                // The two comments are inserted before the root element, so they appear ahead of
                // it in the saved file.
                doc.LoadXml("<configuration />");
                doc.InsertBefore(doc.CreateComment("http://www.flickr2frame.example/"), doc.DocumentElement);
                doc.InsertBefore(doc.CreateComment("Use the ConfigFrame.exe application to edit this file, some values are encrypted."), doc.DocumentElement);

                node = doc.CreateElement("frame_type");
                // SelectedItem is non-null only because ValidateFormData required a selection;
                // otherwise the exception is caught below and the method returns false.
                node.InnerText = this.frameTypeComboBox.SelectedItem.ToString();
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("photo_directory");
                // Uses Text, not SelectedItem, so a typed directory name is saved as well.
                node.InnerText = this.photoDirectoryComboBox.Text;
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("photo_order");
                node.InnerText = this.photoOrderComboBox.SelectedItem.ToString();
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("photo_download_size");
                node.InnerText = this.downloadSizeComboBox.SelectedItem.ToString();
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("flickr_account_type");
                node.InnerText = this.accountTypeComboBox.SelectedItem.ToString();
                doc.DocumentElement.AppendChild(node);

                // The set label is saved under flickr_set_prefix, the element ReadConfigXml reads
                // it back from.
                node = doc.CreateElement("flickr_set_prefix");
                node.InnerText = this.setLabelTextBox.Text;
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("flickr_user_id");
                // The four credential elements hold Encrypt output, which ReadConfigXml reverses
                // with the same pass phrase.
                node.InnerText = encryption.Encrypt(this.userIdTextBox.Text, encryptionPassPhrase);
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("flickr_api_key");
                node.InnerText = encryption.Encrypt(this.apiKeyTextBox.Text, encryptionPassPhrase);
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("flickr_shared_secret");
                node.InnerText = encryption.Encrypt(this.sharedSecretTextBox.Text, encryptionPassPhrase);
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("flickr_authentication_token");
                node.InnerText = encryption.Encrypt(this.authTokenTextBox.Text, encryptionPassPhrase);
                doc.DocumentElement.AppendChild(node);

                doc.Save(xmlFilePath);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SaveConfigFile()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// We check the base directory for the executable and assemblies, then copy them all to the Flickr2Frame directory.
        /// 
        /// This also checks to make sure the Flickr2Frame is not currently being run on the frame because it would lock the
        /// files we are trying to upload and the copy operation would abort.
        /// </summary>
        private bool CopyApplicationToFrame()
        {
            string applicationDirectoryPath;
            string notFoundFiles;

            try
            {
                // When running from the frame the files are already in place, so nothing is copied
                // and the step succeeds.
                if (!this.RunningFromFrame())
                {
                    // Assume configure files are on the host PC the very first time
                    if (this.FilesExist(this.applicationFiles, AppDomain.CurrentDomain.BaseDirectory))
                    {
                        // Makes the bare names in applicationFiles, and the optional config file
                        // name, resolve against the folder this executable lives in.
                        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory; // Set to run from where the Configure Frame executable will be

                        // Destination directory
                        applicationDirectoryPath = Path.Combine(this.driveLetterLabel.Text, applicationDirectory);
                        if (!Directory.Exists(applicationDirectoryPath))
                        {
                            // Creates the destination folder on first use.
                            Directory.CreateDirectory(applicationDirectoryPath);
                        }

                        // Copy files from base directory on computer we are running ConfigFrame from
                        foreach (string file in applicationFiles)
                        {
                            // Overwrite is allowed, so a newer copy replaces an older one;
                            // "FlickrNet.dll" goes to "E:\Flickr2Frame\FlickrNet.dll".
                            File.Copy(file, Path.Combine(applicationDirectoryPath, file), true);
                        }

                        // Upgrade app config file (not always present)
                        this.UpgradeAppConfigFile("Flickr2Frame.exe.config", Path.Combine(applicationDirectoryPath, "Flickr2Frame.exe.config"));
                    }
                    else
                    {
                        // Unable to upgrade, some files are missing from the current directory
                        notFoundFiles = null;
                        foreach (string file in this.applicationFiles)
                        {
                            // Builds the message text with every required file name on its own
                            // tab-indented line.
                            notFoundFiles += "\r\t" + file;
                        }
                        MessageBox.Show("Some Flickr2Frame files are missing.\r\r Please ensure the following files are present in the same directory as ConfigFrame.exe:\r" + notFoundFiles, "Missing Files", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "CopyApplicationToFrame()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Write the autorun.inf file whether or not it exists already. Simply overwrite with
        /// the values shown below and make sure they point to the right location.
        /// </summary>
        private bool ConfigureAutorun()
        {
            StreamWriter file;

            try
            {
                // false for append means any existing autorun.inf is replaced in full.
                file = new StreamWriter(Path.Combine(this.driveLetterLabel.Text, "autorun.inf"), false);
                file.WriteLine("[autorun]");
                // The path is relative to the drive root, so the entry reads
                // open=Flickr2Frame\Flickr2Frame.exe.
                file.WriteLine("open=" + applicationDirectory + "\\Flickr2Frame.exe");
                file.WriteLine("action=Update your photo frame with Flickr2Frame");
                file.Close();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ConfigureAutorun()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Test if we are running on the photo frame, i.e. from the Flickr2Frame directory at the drive's root.
        /// </summary>
        private bool RunningFromFrame()
        {
            FileInfo fileInfo;

            try
            {
                // Compares the path after the three-character drive root, with case taken into
                // account; a folder spelled in different case does not count as running from the
                // frame.
                fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                // E:\Flickr2Frame\ConfigFrame.exe: the path after the 3-character drive root that ConfigFrame_Load takes
                if (String.Compare(Path.Combine(applicationDirectory, fileInfo.Name), fileInfo.FullName.Substring(3)) == 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "RunningFromFrame()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Check if the files given exist in a directory to validate they are present and ready for a copy operation
        /// </summary>
        private bool FilesExist(string[] files, string currentDirectory)
        {
            try
            {
                // Changes the process-wide current directory as a side effect, and File.Exists
                // then checks the bare names against it. A null array counts as all present.
                Environment.CurrentDirectory = currentDirectory;
                if (files != null)
                {
                    foreach (string file in files)
                    {
                        if (!File.Exists(file))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "FilesExist()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Copies the new config over the target while keeping the user's values. For every
        /// appSettings key that exists in both files, the old value is written into the new file;
        /// keys only in the old file are dropped, and keys only in the new file keep their new
        /// defaults. Example: old key "x" with value "5" and new "x" with value "1" ends as "5".
        /// </summary>
        private void UpgradeAppConfigFile(string newFilePath, string targetFilePath)
        {
            try
            {
                // newFilePath is relative, so it resolves against the current directory that
                // CopyApplicationToFrame set.
                if (File.Exists(newFilePath))
                {
                    if (File.Exists(targetFilePath))
                    {
                        string temporaryDirectory = Environment.ExpandEnvironmentVariables("%TEMP%");
                        // The previous target is kept in the user's temp folder under its own file
                        // name, so it can be read after being overwritten.
                        string savedFilePath = Path.Combine(temporaryDirectory, new FileInfo(targetFilePath).Name);

                        File.Copy(targetFilePath, savedFilePath, true);
                        File.Copy(newFilePath, targetFilePath, true);

                        XmlDocument targetDocument = new XmlDocument();
                        targetDocument.Load(targetFilePath);

                        XmlDocument savedDocument = new XmlDocument();
                        savedDocument.Load(savedFilePath);

                        foreach (XmlNode node in savedDocument.SelectNodes("configuration/appSettings/add"))
                        {
                            // The key is placed inside double quotes in the XPath predicate, and
                            // only keys already present in the new file receive the old value.
                            if (targetDocument.SelectSingleNode("configuration/appSettings/add[@key=\"" + node.Attributes.GetNamedItem("key").Value + "\"]") != null)
                            {
                                targetDocument.SelectSingleNode("configuration/appSettings/add[@key=\"" + node.Attributes.GetNamedItem("key").Value + "\"]").Attributes.GetNamedItem("value").Value = node.Attributes.GetNamedItem("value").Value;
                            }
                        }

                        // Saving writes the merged values over the freshly copied file.
                        targetDocument.Save(targetFilePath);
                    }
                    else
                    {
                        // No earlier config exists on the frame, so the new one is copied as is.
                        File.Copy(newFilePath, targetFilePath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "UpgradeAppConfigFile()", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
