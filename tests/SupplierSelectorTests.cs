/*
 * Checks the supplier selector form: it opens with the supplier named in the settings file ticked,
 * and Save writes the ticked supplier back. When FilterList.txt is present it works on SyreMex.ini
 * and enables PGR; otherwise it works on MeldeVo.ini with PGR disabled. Saved lines have the form
 * "key = value", and other keys are kept.
 */
using System.IO;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

namespace Tests
{
    public class SupplierSelectorTests
    {
        [Theory]
        [InlineData(true, "SyreMex.ini", "PGR", "PGR_Radio", "Raptor_radioButton", "Raptor")]
        [InlineData(false, "MeldeVo.ini", "IDS", "IDS_Radio", "AVT_Radio", "AVT")]
        public void OpensOnTheFileSupplierAndSaveWritesTheTickedOneBack(bool astro, string ini, string supplier, string radio, string other, string otherName)
        {
            using (var dir = new Ui.TempFolder())
            {
                // An empty FilterList.txt is enough to choose the SyreMex case.
                if (astro) File.WriteAllText(dir.File("FilterList.txt"), "");
                File.WriteAllText(dir.File(ini), "[GeneralConfiguration]\nCamera_Supplier=" + supplier + "\nOther=kept\n");
                using (var form = new Main())
                {
                    Assert.True(Ui.Find<RadioButton>(form, radio).Checked);
                    Assert.Equal(astro, Ui.Find<RadioButton>(form, "PGR_Radio").Enabled);
                    Ui.Find<RadioButton>(form, other).Checked = true;
                    Ui.Click(form, "Save_Button");
                }
                string saved = File.ReadAllText(dir.File(ini));
                Assert.Contains("Camera_Supplier = " + otherName, saved);
                Assert.Contains("Other = kept", saved);
            }
        }

        [Fact]
        public void SaveWithoutTheSettingsFileWritesIt()
        {
            using (var dir = new Ui.TempFolder())
            {
                using (var form = new Main())
                {
                    // With no settings file, Basler is ticked, and Save creates MeldeVo.ini.
                    Assert.True(Ui.Find<RadioButton>(form, "Basler_Radio").Checked);
                    Ui.Click(form, "Save_Button");
                }
                Assert.Contains("Camera_Supplier = Basler", File.ReadAllText(dir.File("MeldeVo.ini")));
            }
        }
    }
}
