using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Lorvinor.Elvis.Converter;
using Xunit;

namespace Ets4ToElvis2ConverterTool.Tests
{
    public class ConverterFormTests
    {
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
                Assert.False(Find(form, "ctlConverter").Enabled);
                Assert.False(Find(form, "definedField").Enabled);

                form.GroupAddressNameFormat = KnxProjectData.GroupAddressNameFormat.UserDefined;

                Assert.True(Find(form, "definedField").Enabled);
                Assert.Equal("$m_$i_$s", form.DefinedField);
            }
        }

        private static void ClickLanguage(Form form, int index)
        {
            ((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems[index].PerformClick();
        }

        [Fact]
        public void LanguageMenuSwitchesTextsAndCsvLanguage()
        {
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                using (var form = new ConverterForm())
                {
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
