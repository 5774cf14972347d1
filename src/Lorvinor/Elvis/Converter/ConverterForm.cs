/*
 * Windows Forms dialog that converts a KNX project file into a CSV file of datapoints. The user
 * browses for an input file, which enables the convert button, then picks address and naming
 * options and chooses an output path on convert. The click handler stores that path and the import
 * options in fields before Convert runs inside a PleaseWaitForm. The language menu items dispose
 * all controls and rebuild them under a new UI culture, which resets every input to its defaults.
 */
using Lorvinor.Elvis.Converter.Properties;
using System;
using System.Windows.Forms;
using System.IO;
using Lorvinor.Elvis.Designer.Model.Knx;
using System.Globalization;
using System.Text;
using System.Threading;
namespace Lorvinor.Elvis.Converter
{
    public partial class ConverterForm : Form
    {
        /// <summary>
        /// Language code, de or en, passed to WriteCsv. It is set from the current culture and by
        /// the language menu.
        /// </summary>
        public string ElvisLanguage;
        private string _outputFileName;
        private KnxProjectData.ImportOptions _options;

        public ConverterForm()
        {
            InitializeComponent();

            // restore saved settings
            groupText.Text = Settings.Default.GroupText;
            portName.Text = Settings.Default.ProcessPortName;

            // init defaults
            nameFormat.SelectedIndex = 0;
            addFormat.SelectedIndex = 0;

            // Any culture whose name begins with de, such as de-AT, selects German; every other
            // culture falls back to English.
            if (CultureInfo.CurrentCulture.Name.StartsWith("de"))
                ElvisLanguage = "de";
            else
                ElvisLanguage = "en";

            // Only the browse handler enables conversion, so a path typed into the box alone does
            // not.
            ctlConverter.Enabled = false;
            definedField.Enabled = false;
        }

        #region Public Field Accessors
        public string ProcessPort
        {
            get { return portName.Text; }
            set { portName.Text = value; }
        }

        public string InputFilePath
        {
            get { return inputFilePath.Text; }
            set { inputFilePath.Text = value; }
        }

        public string DatapointGroup
        {
            get { return groupText.Text; }
            set { groupText.Text = value; }
        }

        /// <summary>
        /// Index 0 maps to AddressAndName and index 1 to AddressAndPath. Any other index, including
        /// -1 for no selection, reads as UserDefined.
        /// </summary>
        public KnxProjectData.GroupAddressNameFormat GroupAddressNameFormat
        {
            get {
                if (nameFormat.SelectedIndex == 0) return KnxProjectData.GroupAddressNameFormat.AddressAndName;
                if (nameFormat.SelectedIndex == 1) return KnxProjectData.GroupAddressNameFormat.AddressAndPath;
                return KnxProjectData.GroupAddressNameFormat.UserDefined;
            }
            set
            {
                if (value == KnxProjectData.GroupAddressNameFormat.AddressAndName) nameFormat.SelectedIndex = 0;
                else if (value == KnxProjectData.GroupAddressNameFormat.AddressAndPath) nameFormat.SelectedIndex = 1;
                else nameFormat.SelectedIndex = 2;
            }
        }

        public string DefinedField
        {
            get { return definedField.Text; }
            set { definedField.Text = value; }
        }

        public KnxProjectData.GroupAddressFormat GroupAddressFormat
        {
            // Only index 0 reads as ThreeLevel; every other index reads as TwoLevel.
            get { return addFormat.SelectedIndex == 0 ? KnxProjectData.GroupAddressFormat.ThreeLevel : KnxProjectData.GroupAddressFormat.TwoLevel; }
            set { addFormat.SelectedIndex = (value == KnxProjectData.GroupAddressFormat.ThreeLevel) ? 0 : 1; }
        }
        #endregion

        private void inputFileBrowse_Click(object sender, EventArgs e)
        {
            openInputFileDialog.Filter = Resources.FileFilter_KnxProj;
            openInputFileDialog.RestoreDirectory = true;

            if (openInputFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.inputFilePath.Text = this.openInputFileDialog.FileName;
                ctlConverter.Enabled = true;
            }
        }

        private void ctlConverter_Click(object sender, EventArgs e)
        {
            // The path is checked again here because the text box stays editable after browsing.
            if (File.Exists(InputFilePath))
            {


                saveTargetFileDialog.Filter = Resources.FileFilter_Csv;
                // Suggests the input name without its extension, e.g. house.knxproj becomes house.
                // Convert adds .csv later.
                saveTargetFileDialog.FileName = Path.ChangeExtension(InputFilePath, null);
                saveTargetFileDialog.RestoreDirectory = true;
                if (saveTargetFileDialog.ShowDialog() == DialogResult.OK)
                {
                    _outputFileName = saveTargetFileDialog.FileName;
                    // The options and output path are kept in fields because Convert is handed to
                    // PleaseWaitForm as a parameterless method.
                    _options = new KnxProjectData.ImportOptions();
                    _options.ImportGroupAddresses = true;
                    _options.GroupAddressFormat = GroupAddressFormat;
                    _options.GroupAddressNameFormat = GroupAddressNameFormat;
                    _options.DefinedField = DefinedField;
                    _options.ImportDevices = false;
                    _options.ProcessPortName = ProcessPort;

                    // With the user-defined format and an empty pattern, nothing is converted and
                    // no message is shown.
                    if (GroupAddressNameFormat == KnxProjectData.GroupAddressNameFormat.UserDefined)
                    {
                        if (!String.IsNullOrEmpty(DefinedField))
                        {
                            // PleaseWaitForm receives Convert and is shown modally over this form,
                            // then disposed when it closes.
                            using (var wait = new PleaseWaitForm(Convert))
                            {
                                wait.ShowDialog(this);
                            }
                        }
                    }
                    else
                    {
                        using (var wait = new PleaseWaitForm(Convert))
                        {
                            wait.ShowDialog(this);
                        }
                    }
                }
            }
            else
            {
                string WarningText = string.Format(Resources.InputFileDoesNotExist, InputFilePath);
                MessageBox.Show(WarningText, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        private void Convert()
        {
            string outputFile = _outputFileName;
            // Appends .csv unless the extension already matches regardless of case, e.g. out
            // becomes out.csv while out.CSV is kept.
            if (String.Compare(Path.GetExtension(outputFile), ".csv", true) != 0) outputFile += ".csv";
            try
            {
                // A null project gives no file and no message.
                KnxProjectData projectData = KnxProjectData.FromEts4ProjectFile(this.InputFilePath);
                if (projectData != null)
                {
                    projectData.ImportKnxDatapoints(_options);
                    // Passing false for append replaces any existing file at that path.
                    using (TextWriter output = new StreamWriter(outputFile, false, Encoding.Default))
                        projectData.WriteCsv(output, DatapointGroup,ElvisLanguage);

                    MessageBox.Show(Resources.ConversionComplete, Resources.ReportSummary, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading, importing or writing is shown as a warning with the
                // exception message.
                MessageBox.Show(ex.Message, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ctlCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void nameFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 2 is the user-defined format, so the field is enabled with a default pattern.
            // Other formats clear and disable it, which leaves DefinedField empty.
            if (nameFormat.SelectedIndex == 2)
            {
                definedField.Enabled = true;
                definedField.Text = "$m_$i_$s";
            }
            else
            {
                definedField.Enabled = false;
                definedField.Text = null;
            }
        }

        #region Language Options
        /// <summary>
        /// Disposing a control removes it from Controls, so the loop ends once all are gone.
        /// InitializeComponent then recreates the controls with resources for the new UI culture.
        /// The chosen input path is lost, and conversion stays disabled until the user browses
        /// again.
        /// </summary>
        private void enToolStripMenuItem_Click(object sender, EventArgs e)
        {
            while (Controls.Count > 0) Controls[0].Dispose();
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            InitializeComponent();
            // restore saved settings
            groupText.Text = Settings.Default.GroupText;
            portName.Text = Settings.Default.ProcessPortName;

            // init defaults
            nameFormat.SelectedIndex = 0;
            addFormat.SelectedIndex = 0;

            ctlConverter.Enabled = false;
            definedField.Enabled = false;

            ElvisLanguage = "en";
        }

        /// <summary>
        /// Same steps as the English handler, using the German culture and language code.
        /// </summary>
        private void deToolStripMenuItem_Click(object sender, EventArgs e)
        {
            while (Controls.Count > 0) Controls[0].Dispose();
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
            InitializeComponent();
            // restore saved settings
            groupText.Text = Settings.Default.GroupText;
            portName.Text = Settings.Default.ProcessPortName;
            // init defaults
            nameFormat.SelectedIndex = 0;
            addFormat.SelectedIndex = 0;

            ctlConverter.Enabled = false;
            definedField.Enabled = false;

            ElvisLanguage = "de";
        }
        #endregion
    }
}
