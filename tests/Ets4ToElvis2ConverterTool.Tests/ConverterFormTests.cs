/*
 * Drives ConverterForm and PleaseWaitForm inside the test process. The tests check the default
 * settings, how choosing the user-defined name format enables its field, the Convert click, a
 * failing conversion's warning and the language menu. CloseDialogs makes the modal steps testable
 * by closing, from a UI-thread timer, each other dialog that appears and collecting its texts for
 * the asserts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Lorvinor.Elvis.Converter;
using Xunit;

namespace Ets4ToElvis2ConverterTool.Tests
{
    public class ConverterFormTests
    {
        /// <summary>
        /// The search also covers nested controls and takes the first match; an unknown name throws
        /// IndexOutOfRangeException on the empty result.
        /// </summary>
        private static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void NewFormShowsSettingsAndDefaults()
        {
            using (var form = new ConverterForm())
            {
                Assert.Equal("KNX", form.ProcessPort);
                Assert.Equal("KNX", form.DatapointGroup);
                Assert.Equal(KnxProjectData.GroupAddressNameFormat.AddressAndName, form.GroupAddressNameFormat);
                Assert.Equal(KnxProjectData.GroupAddressFormat.ThreeLevel, form.GroupAddressFormat);
                // Convert starts disabled, and the user-defined pattern field stays disabled until
                // that name format is chosen.
                Assert.False(Find(form, "ctlConverter").Enabled);
                Assert.False(Find(form, "definedField").Enabled);

                form.GroupAddressNameFormat = KnxProjectData.GroupAddressNameFormat.UserDefined;

                Assert.True(Find(form, "definedField").Enabled);
                // Choosing UserDefined shows the default pattern $m_$i_$s.
                Assert.Equal("$m_$i_$s", form.DefinedField);
            }
        }

        /// <summary>Runs the action and closes each dialog that it opens, returning the dialogs' texts and their controls' texts</summary>
        private static List<string> CloseDialogs(Action action)
        {
            var texts = new List<string>();
            // A Forms timer ticks through the UI thread's message loop, which a modal dialog keeps
            // pumping, so it still fires while action is blocked in ShowDialog or a click handler.
            using (var timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The main form and the wait window are left open. ToList copies OpenForms
                    // first because closing a form removes it from that collection while it is
                    // being walked.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => !(f is ConverterForm || f is PleaseWaitForm)).ToList())
                    {
                        texts.Add(dialog.Text);
                        texts.AddRange(AllControls(dialog).Select(c => c.Text));
                        dialog.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            // The walk is depth-first: each control comes first, then all of its descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        [Fact]
        public void ConvertSuggestsTheInputFileWithoutItsExtension()
        {
            // The GUID name has no extension, so the name suggested "without its extension" is the
            // whole file name.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.WriteAllText(file, "");
            try
            {
                using (var form = new ConverterForm())
                {
                    form.Show();
                    form.InputFilePath = file;
                    var convert = (Button)Find(form, "ctlConverter");
                    convert.Enabled = true; // as Browse leaves it

                    List<string> texts = CloseDialogs(convert.PerformClick);
                    Assert.Contains(Path.GetFileName(file), texts);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void WaitWindowWarnsWhenTheConversionFails()
        {
            using (var wait = new PleaseWaitForm(() => { throw new IOException("disk full"); }))
            {
                // The warning box blocks the completion handler, so the wait window closes and
                // ShowDialog returns only after CloseDialogs has dismissed that box and recorded
                // its texts.
                List<string> texts = CloseDialogs(() => wait.ShowDialog());
                Assert.Contains("Warning", texts);
            }
        }

        private static void ClickLanguage(Form form, int index)
        {
            ((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems[index].PerformClick();
        }

        [Fact]
        public void LanguageMenuSwitchesTextsAndCsvLanguage()
        {
            // The culture is saved here and restored in finally, so switching language cannot
            // leave this thread's UI culture changed for later tests.
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                using (var form = new ConverterForm())
                {
                    // Item 1 of the first menu is German: it sets the CSV language to de and
                    // relabels the form and its controls.
                    ClickLanguage(form, 1);

                    Assert.Equal("de", form.ElvisLanguage);
                    Assert.Equal("Konvertieren", Find(form, "ctlConverter").Text);
                    Assert.Equal("Adresse und Name", Find(form, "nameFormat").Text);
                    Assert.Equal("ETS4-zu-Elvis-2-Konverter", form.Text);

                    ClickLanguage(form, 0);

                    Assert.Equal("en", form.ElvisLanguage);
                    Assert.Equal("Convert", Find(form, "ctlConverter").Text);
                    Assert.Equal("Address and name", Find(form, "nameFormat").Text);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
