namespace Lorvinor.Elvis.Converter
{
    partial class ConverterForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConverterForm));
            this.InputFile = new System.Windows.Forms.Label();
            this.inputFilePath = new System.Windows.Forms.TextBox();
            this.openInputFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.inputFileBrowse = new System.Windows.Forms.Button();
            this.ctlConverter = new System.Windows.Forms.Button();
            this.optionsGroup = new System.Windows.Forms.GroupBox();
            this.definedField = new System.Windows.Forms.TextBox();
            this.groupText = new System.Windows.Forms.TextBox();
            this.datapointGroup = new System.Windows.Forms.Label();
            this.nameFormat = new System.Windows.Forms.ComboBox();
            this.addFormat = new System.Windows.Forms.ComboBox();
            this.datapointName = new System.Windows.Forms.Label();
            this.addressFormat = new System.Windows.Forms.Label();
            this.portName = new System.Windows.Forms.TextBox();
            this.datapointPort = new System.Windows.Forms.Label();
            this.ctlCancel = new System.Windows.Forms.Button();
            this.saveTargetFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.languageMenuStrip = new System.Windows.Forms.MenuStrip();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsGroup.SuspendLayout();
            this.languageMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // InputFile
            // 
            resources.ApplyResources(this.InputFile, "InputFile");
            this.InputFile.Name = "InputFile";
            // 
            // inputFilePath
            // 
            resources.ApplyResources(this.inputFilePath, "inputFilePath");
            this.inputFilePath.Name = "inputFilePath";
            // 
            // inputFileBrowse
            // 
            resources.ApplyResources(this.inputFileBrowse, "inputFileBrowse");
            this.inputFileBrowse.Name = "inputFileBrowse";
            this.inputFileBrowse.UseVisualStyleBackColor = true;
            this.inputFileBrowse.Click += new System.EventHandler(this.inputFileBrowse_Click);
            // 
            // ctlConverter
            // 
            resources.ApplyResources(this.ctlConverter, "ctlConverter");
            this.ctlConverter.Name = "ctlConverter";
            this.ctlConverter.UseVisualStyleBackColor = true;
            this.ctlConverter.Click += new System.EventHandler(this.ctlConverter_Click);
            // 
            // optionsGroup
            // 
            this.optionsGroup.Controls.Add(this.definedField);
            this.optionsGroup.Controls.Add(this.groupText);
            this.optionsGroup.Controls.Add(this.datapointGroup);
            this.optionsGroup.Controls.Add(this.nameFormat);
            this.optionsGroup.Controls.Add(this.addFormat);
            this.optionsGroup.Controls.Add(this.datapointName);
            this.optionsGroup.Controls.Add(this.addressFormat);
            this.optionsGroup.Controls.Add(this.portName);
            this.optionsGroup.Controls.Add(this.datapointPort);
            resources.ApplyResources(this.optionsGroup, "optionsGroup");
            this.optionsGroup.Name = "optionsGroup";
            this.optionsGroup.TabStop = false;
            // 
            // definedField
            // 
            resources.ApplyResources(this.definedField, "definedField");
            this.definedField.Name = "definedField";
            // 
            // groupText
            // 
            resources.ApplyResources(this.groupText, "groupText");
            this.groupText.Name = "groupText";
            // 
            // datapointGroup
            // 
            resources.ApplyResources(this.datapointGroup, "datapointGroup");
            this.datapointGroup.Name = "datapointGroup";
            // 
            // nameFormat
            // 
            resources.ApplyResources(this.nameFormat, "nameFormat");
            this.nameFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.nameFormat.FormattingEnabled = true;
            this.nameFormat.Items.AddRange(new object[] {
            resources.GetString("nameFormat.Items"),
            resources.GetString("nameFormat.Items1"),
            resources.GetString("nameFormat.Items2")});
            this.nameFormat.Name = "nameFormat";
            this.nameFormat.SelectedIndexChanged += new System.EventHandler(this.nameFormat_SelectedIndexChanged);
            // 
            // addFormat
            // 
            resources.ApplyResources(this.addFormat, "addFormat");
            this.addFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.addFormat.FormattingEnabled = true;
            this.addFormat.Items.AddRange(new object[] {
            resources.GetString("addFormat.Items"),
            resources.GetString("addFormat.Items1")});
            this.addFormat.Name = "addFormat";
            // 
            // datapointName
            // 
            resources.ApplyResources(this.datapointName, "datapointName");
            this.datapointName.Name = "datapointName";
            // 
            // addressFormat
            // 
            resources.ApplyResources(this.addressFormat, "addressFormat");
            this.addressFormat.Name = "addressFormat";
            // 
            // portName
            // 
            resources.ApplyResources(this.portName, "portName");
            this.portName.Name = "portName";
            // 
            // datapointPort
            // 
            resources.ApplyResources(this.datapointPort, "datapointPort");
            this.datapointPort.Name = "datapointPort";
            // 
            // ctlCancel
            // 
            resources.ApplyResources(this.ctlCancel, "ctlCancel");
            this.ctlCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ctlCancel.Name = "ctlCancel";
            this.ctlCancel.UseVisualStyleBackColor = true;
            this.ctlCancel.Click += new System.EventHandler(this.ctlCancel_Click);
            // 
            // languageMenuStrip
            // 
            this.languageMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.languageToolStripMenuItem});
            resources.ApplyResources(this.languageMenuStrip, "languageMenuStrip");
            this.languageMenuStrip.Name = "languageMenuStrip";
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enToolStripMenuItem,
            this.deToolStripMenuItem});
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            resources.ApplyResources(this.languageToolStripMenuItem, "languageToolStripMenuItem");
            // 
            // enToolStripMenuItem
            // 
            this.enToolStripMenuItem.Name = "enToolStripMenuItem";
            resources.ApplyResources(this.enToolStripMenuItem, "enToolStripMenuItem");
            this.enToolStripMenuItem.Click += new System.EventHandler(this.enToolStripMenuItem_Click);
            // 
            // deToolStripMenuItem
            // 
            this.deToolStripMenuItem.Name = "deToolStripMenuItem";
            resources.ApplyResources(this.deToolStripMenuItem, "deToolStripMenuItem");
            this.deToolStripMenuItem.Click += new System.EventHandler(this.deToolStripMenuItem_Click);
            // 
            // ConverterForm
            // 
            this.AcceptButton = this.ctlConverter;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ctlCancel;
            this.Controls.Add(this.ctlCancel);
            this.Controls.Add(this.optionsGroup);
            this.Controls.Add(this.ctlConverter);
            this.Controls.Add(this.inputFileBrowse);
            this.Controls.Add(this.inputFilePath);
            this.Controls.Add(this.InputFile);
            this.Controls.Add(this.languageMenuStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MainMenuStrip = this.languageMenuStrip;
            this.MaximizeBox = false;
            this.Name = "ConverterForm";
            this.optionsGroup.ResumeLayout(false);
            this.optionsGroup.PerformLayout();
            this.languageMenuStrip.ResumeLayout(false);
            this.languageMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label InputFile;
        private System.Windows.Forms.TextBox inputFilePath;
        private System.Windows.Forms.OpenFileDialog openInputFileDialog;
        private System.Windows.Forms.Button inputFileBrowse;
        private System.Windows.Forms.Button ctlConverter;
        private System.Windows.Forms.GroupBox optionsGroup;
        private System.Windows.Forms.ComboBox nameFormat;
        private System.Windows.Forms.ComboBox addFormat;
        private System.Windows.Forms.Label datapointName;
        private System.Windows.Forms.Label addressFormat;
        private System.Windows.Forms.TextBox portName;
        private System.Windows.Forms.Label datapointPort;
        private System.Windows.Forms.Button ctlCancel;
        private System.Windows.Forms.SaveFileDialog saveTargetFileDialog;
        private System.Windows.Forms.TextBox groupText;
        private System.Windows.Forms.Label datapointGroup;
        private System.Windows.Forms.TextBox definedField;
        private System.Windows.Forms.MenuStrip languageMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deToolStripMenuItem;
    }
}
