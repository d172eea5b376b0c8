/*
 * Recolors a Windows Forms form and its nested controls from one of five named palettes. UseTheme
 * first copies the chosen palette into six private color fields. It then restyles the form and
 * passes each direct child to a type-specific ApplyThemeBlack overload, chosen by comparing the
 * child's runtime type name as a string. The Panel and GroupBox overloads recurse into their own
 * children, and the TabControl overload sends each page through UseThemeTab. The overloads only
 * read the color fields, so UseTheme must set them before any styling runs.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

namespace File_converter
{
    /// <summary>
    /// Holds one palette at a time in its fields. The same instance can be reused to switch themes
    /// by calling UseTheme again, which overwrites the fields and repaints.
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Back and Front color the form, labels, panels, group boxes, tab controls, tab pages,
        /// track bars and menu strips. They are also the blanket colors given to every direct child
        /// of a panel or group box.
        /// </summary>
        private Color Back;
        private Color Front;
        /// <summary>
        /// TextFront and TextBack are read only by the text box, combo box and list view overloads,
        /// so input areas can stand out from the surrounding background.
        /// </summary>
        private Color TextFront;
        private Color TextBack;
        /// <summary>
        /// BorderColor is used only for a button's flat border, and ControlBack only for a button's
        /// background.
        /// </summary>
        private Color BorderColor;
        private Color ControlBack;
        void ApplyThemeBlack(TextBox c)
        {
            // Each call builds a new 8-point regular font, so every control that receives a font
            // ends up with the same face and size regardless of what the designer set.
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = TextBack;
            c.ForeColor = TextFront;
            c.BorderStyle = BorderStyle.FixedSingle;
        }
        void ApplyThemeBlack(ComboBox c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = TextBack;
            c.ForeColor = TextFront;
            c.FlatStyle = FlatStyle.Flat;
        }
        void ApplyThemeBlack(Label c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = Back;
            c.ForeColor = Front;
        }
        void ApplyThemeBlack(Form c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = Back;
            c.ForeColor = Front;
        }
        void ApplyThemeBlack(TrackBar c)
        {
            c.BackColor = Back;
            c.ForeColor = Front;
        }
        void ApplyThemeBlack(Button c)
        {
            c.BackColor = ControlBack;
            c.ForeColor = Front;
            c.FlatStyle = FlatStyle.Flat;
            c.FlatAppearance.BorderColor = BorderColor;
            c.FlatAppearance.BorderSize = 1;
        }
        void ApplyThemeBlack(ListView c)
        {
            c.BackColor = TextBack;
            c.ForeColor = TextFront;
        }
        void ApplyThemeBlack(Panel c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = Back;
            c.ForeColor = Front;
            // Every direct child is given Back and Front before dispatch. Types with their own
            // overload then overwrite these, so a text box ends with TextBack. Labels and other
            // types not listed below keep just these two colors and their own font.
            foreach (var cp in c.Controls)
            {
                ((Control)cp).BackColor = Back;
                ((Control)cp).ForeColor = Front;
                // The match is on the exact full type name. A control whose runtime type is a
                // subclass of, for example, Button has a different name, so it gets only the
                // blanket colors above.
                var type = cp.GetType().ToString();
                if (type == "System.Windows.Forms.GroupBox")
                {
                    ApplyThemeBlack((GroupBox)cp);
                }
                if (type == "System.Windows.Forms.Button")
                {
                    ApplyThemeBlack((Button)cp);
                }
                if (type == "System.Windows.Forms.TextBox")
                {
                    ApplyThemeBlack((TextBox)cp);
                }
                if (type == "System.Windows.Forms.TabControl")
                {
                    ApplyThemeBlack((TabControl)cp);
                }
                if (type == "System.Windows.Forms.ComboBox")
                {
                    ApplyThemeBlack((ComboBox)cp);
                }
                if (type == "System.Windows.Forms.Panel")
                {
                    ApplyThemeBlack((Panel)cp);
                }
                if (type == "System.Windows.Forms.TrackBar")
                {
                    ApplyThemeBlack((TrackBar)cp);
                }
            }
        }
        void ApplyThemeBlack(MenuStrip c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = Back;
            c.ForeColor = Front;
        }
        void ApplyThemeBlack(GroupBox c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = Back;
            c.ForeColor = Front;
            c.FlatStyle = FlatStyle.Flat;
            // The loop mirrors the Panel overload. Because each overload calls the other, panels
            // and group boxes nested inside one another are walked to any depth.
            foreach (var cp in c.Controls)
            {
                ((Control)cp).BackColor = Back;
                ((Control)cp).ForeColor = Front;
                var type = cp.GetType().ToString();
                if (type == "System.Windows.Forms.GroupBox")
                {
                    ApplyThemeBlack((GroupBox)cp);
                }
                if (type == "System.Windows.Forms.Button")
                {
                    ApplyThemeBlack((Button)cp);
                }
                if (type == "System.Windows.Forms.TextBox")
                {
                    ApplyThemeBlack((TextBox)cp);
                }
                if (type == "System.Windows.Forms.TabControl")
                {
                    ApplyThemeBlack((TabControl)cp);
                }
                if (type == "System.Windows.Forms.ComboBox")
                {
                    ApplyThemeBlack((ComboBox)cp);
                }
                if (type == "System.Windows.Forms.Panel")
                {
                    ApplyThemeBlack((Panel)cp);
                }
                if (type == "System.Windows.Forms.TrackBar")
                {
                    ApplyThemeBlack((TrackBar)cp);
                }
            }
        }
        void ApplyThemeBlack(TabControl c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = Back;
            c.ForeColor = Front;
            // Each page passes through UseThemeTab with "Black" fixed. That branch reads whatever
            // palette the fields currently hold, so pages follow the theme picked in UseTheme, not
            // just a dark one.
            foreach (TabPage cp in c.TabPages)
            {
                cp.BackColor = Back;
                cp.ForeColor = Front;
                UseThemeTab(cp, "Black");
            }
        }
        void ApplyThemeBlack(TabPage c)
        {
            c.Font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            c.BackColor = Back;
            c.ForeColor = Front;
        }
        public void UseTheme(Form form, string theme)
        {
            try
            {
                // The checks are independent ifs, and only exact, case-sensitive names match. For
                // an unrecognized name the fields keep their previous palette, or the default
                // Color value on a fresh instance, and the repaint still runs with those.
                if (theme == "Black")
                {//dark
                    // With "Black", the background is (40,40,40), buttons are (80,80,80) with a
                    // (100,100,100) border, and text inputs are (60,60,100) with white text.
                    var DarkBack = Color.FromArgb(40, 40, 40);
                    var lightgrey = Color.FromArgb(80, 80, 80);
                    var grey = Color.FromArgb(100, 100, 100);
                    var lightgrey2 = Color.FromArgb(60, 60, 100);
                    Back = DarkBack;
                    Front = Color.White;
                    TextFront = Color.White;
                    TextBack = lightgrey2;
                    BorderColor = grey;
                    ControlBack = lightgrey;
                }
                if (theme == "White")
                {//white
                    var DarkBack = Color.FromArgb(40, 40, 40);
                    var lightgrey = Color.FromArgb(240, 240, 240);
                    var grey = Color.FromArgb(100, 100, 100);
                    var lightgrey2 = Color.FromArgb(250, 250, 250);
                    // With "White", the background is pure white with black text, buttons are
                    // (240,240,240) and text inputs are (250,250,250).
                    Back = Color.White;
                    Front = Color.Black;
                    TextFront = Color.Black;
                    TextBack = lightgrey2;
                    BorderColor = grey;
                    ControlBack = lightgrey;
                }
                if (theme == "DarkRed")
                {//dark
                    var DarkBack = Color.FromArgb(40, 40, 40);
                    var lightgrey = Color.FromArgb(100, 20, 20);
                    var grey = Color.FromArgb(100, 100, 100);
                    var lightgrey2 = Color.FromArgb(120, 80, 80);
                    // With "DarkRed", the named DarkRed color is the background, buttons are
                    // (100,20,20) and text inputs are (120,80,80).
                    Back = Color.DarkRed;
                    Front = Color.White;
                    TextFront = Color.White;
                    TextBack = lightgrey2;
                    BorderColor = grey;
                    ControlBack = lightgrey;
                }
                if (theme == "DarkBlue")
                {//dark
                    var DarkBack = Color.FromArgb(40, 40, 40);
                    var lightgrey = Color.FromArgb(20, 20, 100);
                    var grey = Color.FromArgb(100, 100, 100);
                    var lightgrey2 = Color.FromArgb(80, 80, 120);
                    Back = Color.DarkBlue;
                    Front = Color.White;
                    TextFront = Color.White;
                    TextBack = lightgrey2;
                    BorderColor = grey;
                    ControlBack = lightgrey;
                }
                if (theme == "Grey")
                {
                    var DarkBack = Color.FromArgb(40, 40, 40);
                    var lightgrey = Color.FromArgb(100, 100, 100);
                    var grey = Color.FromArgb(100, 100, 100);
                    var lightgrey2 = Color.FromArgb(200, 200, 200);
                    // With "Grey", the background is the named LightGray. Buttons and their border
                    // share (100,100,100), so the border blends into the button face.
                    Back = Color.LightGray;
                    Front = Color.Black;
                    TextFront = Color.Black;
                    TextBack = lightgrey2;
                    BorderColor = grey;
                    ControlBack = lightgrey;
                }

                // Only the form's direct children are dispatched here; deeper controls are reached
                // through the Panel, GroupBox and TabControl overloads. A top-level TrackBar has
                // no case, so it keeps its own colors.
                ApplyThemeBlack(form);
                foreach (var c in form.Controls)
                {
                    switch (c.GetType().ToString())
                    {
                        case "System.Windows.Forms.TextBox": ApplyThemeBlack((TextBox)c); break;
                        case "System.Windows.Forms.Label": ApplyThemeBlack((Label)c); break;
                        case "System.Windows.Forms.Button": ApplyThemeBlack((Button)c); break;
                        case "System.Windows.Forms.TabControl": ApplyThemeBlack((TabControl)c); break;
                        case "System.Windows.Forms.Panel": ApplyThemeBlack((Panel)c); break;
                        case "System.Windows.Forms.GroupBox": ApplyThemeBlack((GroupBox)c); break;
                        case "System.Windows.Forms.MenuStrip": ApplyThemeBlack((MenuStrip)c); break;
                        case "System.Windows.Forms.ComboBox": ApplyThemeBlack((ComboBox)c); break;
                        case "System.Windows.Forms.ListView": ApplyThemeBlack((ListView)c); break;
                    }
                }
            }
            catch (Exception er)
            {
                // An exception stops the walk, so controls visited before it keep the new theme
                // and later ones keep their old look. The message is shown and the exception is
                // not rethrown.
                MessageBox.Show(er.Message);
            }

        }
        public void UseThemeTab(TabPage form, string theme)
        {
            try
            {
                // Only "Black" does anything here; any other string returns with the page
                // untouched. Unlike UseTheme, this switch has no MenuStrip or ListView case, so
                // those controls on a page are left as they are.
                if (theme == "Black")
                {
                    ApplyThemeBlack(form);
                    foreach (var c in form.Controls)
                    {
                        switch (c.GetType().ToString())
                        {
                            case "System.Windows.Forms.TextBox": ApplyThemeBlack((TextBox)c); break;
                            case "System.Windows.Forms.Label": ApplyThemeBlack((Label)c); break;
                            case "System.Windows.Forms.Button": ApplyThemeBlack((Button)c); break;
                            case "System.Windows.Forms.TabControl": ApplyThemeBlack((TabControl)c); break;
                            case "System.Windows.Forms.Panel": ApplyThemeBlack((Panel)c); break;
                            case "System.Windows.Forms.GroupBox": ApplyThemeBlack((GroupBox)c); break;
                            case "System.Windows.Forms.ComboBox": ApplyThemeBlack((ComboBox)c); break;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message);
            }

        }
    }
}
