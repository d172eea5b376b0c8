/*
 * Lets the user pick which camera vendor's SDK the application uses and stores that choice in an
 * INI file. The constructor first picks which INI file to use, then reads its
 * GeneralConfiguration/Camera_Supplier value to pre-check the matching radio button. The Save
 * button writes the checked vendor's key back to the same file and closes the form.
 */
using System;
using System.Windows.Forms;
using IniParser;
using IniParser.Model;
using System.IO;

namespace WindowsFormsApplication1
{
    public partial class Main : Form
    {
        private FileIniDataParser parser;
        private string Camera_Supplier = "";
        /// <summary>
        /// Name of the settings file both the constructor and Save_Button_Click use; the
        /// constructor may switch it to SyreMex.ini.
        /// </summary>
        private string Mode = "MeldeVo.ini";

        public Main()
        {
            InitializeComponent();
            parser = new FileIniDataParser();

            // The presence of FilterList.txt in the working directory decides the mode, and it
            // also decides whether the TIS, PGR and ZWO choices are enabled.
            if (File.Exists("FilterList.txt"))
            {

                Mode = "SyreMex.ini"; 
                this.Text = "SyreMex camera selector";
                TIS_Radio.Enabled = true;
                PGR_Radio.Enabled = true;
                ZWO_radioButton.Enabled = true;

            }
            else
            {
                TIS_Radio.Enabled = false;
                PGR_Radio.Enabled = false;
                ZWO_radioButton.Enabled = false;
            }


            // Must run after Mode is settled, so the supplier is read from the same file Save will
            // later write.
            if (File.Exists(Mode))
            {
                IniData data = parser.LoadFile(Mode);

                // Comparisons are exact and case-sensitive; a missing or unknown value matches
                // nothing and leaves the designer default, Basler, checked.
                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];
                if (Camera_Supplier == "WelmeLio") { Zallevel_Radio.Checked = true; }

                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];
                if (Camera_Supplier == "Raptor") { Raptor_radioButton.Checked = true; }

                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];
                if (Camera_Supplier == "Basler") { Basler_Radio.Checked = true; }

                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];
                if (Camera_Supplier == "AVT") { AVT_Radio.Checked = true; }

                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];
                if (Camera_Supplier == "IDS") { IDS_Radio.Checked = true; }

                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];
                if (Camera_Supplier == "TIS") { TIS_Radio.Checked = true; }
                
                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];
                if (Camera_Supplier == "PGR") { PGR_Radio.Checked = true; }

                if (Camera_Supplier == "ZWO") { ZWO_radioButton.Checked = true; }

                if (Camera_Supplier == "QHY") { QHY_radioButton.Checked = true; }

                
            }

           
        }


        private void Save_Button_Click(object sender, EventArgs e)
        {
            // Used when no radio button is checked.
            string Cam_supplier = "Basler";
            // Without the settings file, saving starts from an empty configuration holding only
            // the GeneralConfiguration section.
            IniData data;
            if (File.Exists(Mode)) { data = parser.LoadFile(Mode); }
            else { data = new IniData(); data.Sections.AddSection("GeneralConfiguration"); }
            // Each check overwrites Cam_supplier, so if several were checked the last one in this
            // sequence would win.
            if (Basler_Radio.Checked == true) { Cam_supplier = "Basler"; }
            if (AVT_Radio.Checked == true) { Cam_supplier = "AVT"; }
            if (IDS_Radio.Checked == true) { Cam_supplier = "IDS"; }
            if (TIS_Radio.Checked == true) { Cam_supplier = "TIS"; }
            if (Zallevel_Radio.Checked == true) { Cam_supplier = "WelmeLio"; }
            if (PGR_Radio.Checked == true) { Cam_supplier = "PGR"; }
            if (ZWO_radioButton.Checked == true) { Cam_supplier = "ZWO"; }
            if (Raptor_radioButton.Checked == true) { Cam_supplier = "Raptor"; }
            if (QHY_radioButton.Checked == true) { Cam_supplier = "QHY"; }


            // Only this key changes; other keys and sections loaded from an existing file are
            // written back as they were.
            data["GeneralConfiguration"]["Camera_Supplier"] = Cam_supplier;


            // write change to file
            parser.SaveFile(Mode, data);
            // Saving also ends the dialog.
            Close();

        }
    }
}
