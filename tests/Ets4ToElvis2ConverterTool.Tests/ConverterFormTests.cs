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
    }
}
