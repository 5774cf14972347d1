/*
 * Runs a caller-supplied action on a BackgroundWorker while this fixed dialog shows a localized
 * wait message, then closes itself. The worker starts from the Shown event, and DoWork calls the
 * stored action off the UI thread. The completion handler shows any exception as a warning box
 * before closing.
 */
using Lorvinor.Elvis.Converter.Properties;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Lorvinor.Elvis.Converter
{
    /// <summary>
    /// Shows that the conversion is running, runs it in the background and closes when it ends
    /// </summary>
    public partial class PleaseWaitForm : Form
    {
        private readonly Action _action;

        public PleaseWaitForm(Action action)
        {
            InitializeComponent();
            Text = Resources.Title;
            waitText.Text = Resources.ConvertingPleaseWait;
            _action = action;
        }

        private void PleaseWaitForm_Shown(object sender, EventArgs e)
        {
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _action();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // BackgroundWorker catches whatever the action throws and hands it over here in
            // e.Error.
            if (e.Error != null)
                MessageBox.Show(e.Error.Message, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            Close();
        }
    }
}
