/*
 * Recolors a Windows Forms form and the controls inside it according to a named palette. UseTheme
 * first copies one palette's six colors into the instance fields. It then passes the form and each
 * of its direct children to the ApplyThemeBlack overload that matches the child's exact runtime
 * type name. The Panel, GroupBox and TabControl overloads visit their own children the same way
 * (the last through UseThemeTab), so nested containers are styled recursively. Every overload
 * reads the shared color fields, so results are only meaningful after UseTheme has set them.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using System.Drawing;
using ImageProcessor;
using System.Management;
using ImageProcessor.Imaging.Formats;
namespace SyreMex
{
    public class Theme
    {
        /// <summary>
        /// Back and Front are the default background and text colors for the form, labels and
        /// containers, and for any child a container visits before its type-specific overload runs.
        /// </summary>
        Color Back;
        Color Front;

        /// <summary>
        /// TextFront and TextBack style the editable controls, TextBox and ComboBox, so input areas
        /// stand apart from the surrounding Back color.
        /// </summary>
        Color TextFront;
        Color TextBack;

        /// <summary>
        /// Read only by the Button overload, where it sets the one-pixel flat border color.
        /// </summary>
        Color BorderColor;

        /// <summary>
        /// Background for buttons only; under Black it is (80,80,80), lighter than the (40,40,40)
        /// form background.
        /// </summary>
        Color ControlBack;

        /// <summary>
        /// Each call builds a new 8-point Microsoft Sans Serif font, and the fixed single border
        /// matches the flat style given to buttons and combo boxes.
        /// </summary>
        void ApplyThemeBlack(System.Windows.Forms.TextBox c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = TextBack;
            c.ForeColor = TextFront;
            c.BorderStyle = BorderStyle.FixedSingle;
        }

        void ApplyThemeBlack(System.Windows.Forms.ComboBox c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = TextBack;
            c.ForeColor = TextFront;
            c.FlatStyle = FlatStyle.Flat;
        }

        void ApplyThemeBlack(System.Windows.Forms.Label c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = Back;
            c.ForeColor = Front;
        }

        void ApplyThemeBlack(System.Windows.Forms.Form c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = Back;
            c.ForeColor = Front;
        }

        /// <summary>
        /// The font is left unchanged here, unlike most overloads; only the two colors are applied.
        /// </summary>
        void ApplyThemeBlack(System.Windows.Forms.TrackBar c)
        {
            c.BackColor = Back;
            c.ForeColor = Front;
        }

        /// <summary>
        /// Buttons keep their font and take ControlBack rather than Back; the flat style is needed
        /// for the FlatAppearance border color and size to show.
        /// </summary>
        void ApplyThemeBlack(System.Windows.Forms.Button c)
        {
            c.BackColor = ControlBack;
            c.ForeColor = Front;
            c.FlatStyle = FlatStyle.Flat;
            c.FlatAppearance.BorderColor = BorderColor;
            c.FlatAppearance.BorderSize = 1;
        }

        /// <summary>
        /// Styles the panel, then each direct child. The loop first gives every child Back and
        /// Front, then a matching type-specific overload overwrites those where it has its own
        /// colors. For a Button in a Panel under Black, BackColor becomes (40,40,40) and then
        /// (80,80,80), with a (100,100,100) border. Labels and other unlisted types keep only the
        /// generic Back and Front.
        /// </summary>
        void ApplyThemeBlack(System.Windows.Forms.Panel c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = Back;
            c.ForeColor = Front;

            foreach (Control contr in c.Controls)
            {
                contr.BackColor = Back;
                contr.ForeColor = Front;

                // The match compares the full name of the exact runtime type, so a subclass of
                // Button or TextBox matches nothing and keeps only the generic colors. Because the
                // name matches exactly, the as casts below never yield null.
                string ControlType = contr.GetType().ToString();
                if (ControlType == "System.Windows.Forms.GroupBox")
                {
                    ApplyThemeBlack(contr as GroupBox);
                }
                if (ControlType == "System.Windows.Forms.Button")
                {
                    ApplyThemeBlack(contr as Button);
                }
                if (ControlType == "System.Windows.Forms.TextBox")
                {
                    ApplyThemeBlack(contr as TextBox);
                }
                if (ControlType == "System.Windows.Forms.TabControl")
                {
                    ApplyThemeBlack(contr as TabControl);
                }
                if (ControlType == "System.Windows.Forms.ComboBox")
                {
                    ApplyThemeBlack(contr as ComboBox);
                }
                // Nested panels and group boxes recurse, so the whole subtree under this panel is
                // reached.
                if (ControlType == "System.Windows.Forms.Panel")
                {
                    ApplyThemeBlack(contr as Panel);
                }
                if (ControlType == "System.Windows.Forms.TrackBar")
                {
                    ApplyThemeBlack(contr as TrackBar);
                }
            }
        }

        void ApplyThemeBlack(System.Windows.Forms.MenuStrip c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = Back;
            c.ForeColor = Front;
        }


        /// <summary>
        /// Runs the same child walk as the Panel overload, applied to a group box's children.
        /// </summary>
        void ApplyThemeBlack(System.Windows.Forms.GroupBox c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = Back;
            c.ForeColor = Front;
            c.FlatStyle = FlatStyle.Flat;
            foreach (Control contr in c.Controls)
            {
                contr.BackColor = Back;
                contr.ForeColor = Front;

                string ControlType = contr.GetType().ToString();
                if (ControlType == "System.Windows.Forms.GroupBox")
                {
                    ApplyThemeBlack(contr as GroupBox);
                }
                if (ControlType == "System.Windows.Forms.Button")
                {
                    ApplyThemeBlack(contr as Button);
                }
                if (ControlType == "System.Windows.Forms.TextBox")
                {
                    ApplyThemeBlack(contr as TextBox);
                }
                if (ControlType == "System.Windows.Forms.TabControl")
                {
                    ApplyThemeBlack(contr as TabControl);
                }
                if (ControlType == "System.Windows.Forms.ComboBox")
                {
                    ApplyThemeBlack(contr as ComboBox);
                }
                if (ControlType == "System.Windows.Forms.Panel")
                {
                    ApplyThemeBlack(contr as Panel);
                }
                if (ControlType == "System.Windows.Forms.TrackBar")
                {
                    ApplyThemeBlack(contr as TrackBar);
                }
            }
        }

        /// <summary>
        /// Each tab page gets Back and Front and is then handed to UseThemeTab. The "Black"
        /// argument only passes that method's name check; the colors come from whatever the fields
        /// hold, so a DarkRed palette still reaches tab pages.
        /// </summary>
        void ApplyThemeBlack(System.Windows.Forms.TabControl c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = Back;
            c.ForeColor = Front;
            foreach (TabPage p in c.TabPages)
            {
                p.BackColor = Back;
                p.ForeColor = Front;

                UseThemeTab(p, "Black");
            }
        }

        /// <summary>
        /// UseThemeTab calls this for the page itself before visiting its children.
        /// </summary>
        void ApplyThemeBlack(System.Windows.Forms.TabPage c)
        {
            c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            c.BackColor = Back;
            c.ForeColor = Front;
        }

        /// <summary>
        /// Entry point: picks the palette, then applies it to the form and to each direct child.
        /// Exceptions thrown while styling are caught and shown in a message box rather than passed
        /// to the caller.
        /// </summary>
        public  void UseTheme(Form form, string theme)
        {
            try
            {
                // The theme name is compared case-sensitively and the five branches are
                // independent. An unrecognised name sets nothing, so the fields keep the previous
                // palette or, on a fresh instance, Color.Empty.
                if (theme == "Black")
                {
                    Color col_Font = System.Drawing.Color.FromArgb(40,40,40);
                    Color col_ButtonBack = System.Drawing.Color.FromArgb(80, 80, 80);
                    Color col_Border = System.Drawing.Color.FromArgb(100, 100, 100);
                    Color col_TextBox = System.Drawing.Color.FromArgb(60, 60, 100);

                    this.Back = col_Font;
                     this.Front = System.Drawing.Color.White;
                     this.TextFront = System.Drawing.Color.White;
                     this.TextBack = col_TextBox;
                     this.BorderColor = col_Border;
                     this.ControlBack = col_ButtonBack;
                }

                if (theme == "White")
                {

                    Color col_Font = System.Drawing.Color.FromArgb(40, 40, 40);
                    Color col_ButtonBack = System.Drawing.Color.FromArgb(240, 240, 240);
                    Color col_Border = System.Drawing.Color.FromArgb(100, 100, 100);
                    Color col_TextBox = System.Drawing.Color.FromArgb(250, 250, 250);

                    // Light palette: white background with black text, near-white text boxes at
                    // (250,250,250) and light grey buttons at (240,240,240).
                    this.Back = System.Drawing.Color.White;
                    this.Front = System.Drawing.Color.Black;
                    this.TextFront = System.Drawing.Color.Black;
                    this.TextBack = col_TextBox;
                    this.BorderColor = col_Border;
                    this.ControlBack = col_ButtonBack;

                }

                if (theme == "DarkRed")
                {
                    Color col_Font = System.Drawing.Color.FromArgb(40, 40, 40);
                    Color col_ButtonBack = System.Drawing.Color.FromArgb(100, 20, 20);
                    Color col_Border = System.Drawing.Color.FromArgb(100, 100, 100);
                    Color col_TextBox = System.Drawing.Color.FromArgb(120, 80, 80);


                    // DarkRed and DarkBlue use the named framework colors for Back and darker
                    // tinted buttons, (100,20,20) and (20,20,100) respectively.
                    this.Back = System.Drawing.Color.DarkRed;
                    this.Front = System.Drawing.Color.White;
                    this.TextFront = System.Drawing.Color.White;
                    this.TextBack = col_TextBox;
                    this.BorderColor = col_Border;
                    this.ControlBack = col_ButtonBack;
                }

                if (theme == "DarkBlue")
                {
                    Color col_Font = System.Drawing.Color.FromArgb(40, 40, 40);
                    Color col_ButtonBack = System.Drawing.Color.FromArgb(20, 20, 100);
                    Color col_Border = System.Drawing.Color.FromArgb(100, 100, 100);
                    Color col_TextBox = System.Drawing.Color.FromArgb(80, 80, 120);


                    this.Back = System.Drawing.Color.DarkBlue;
                    this.Front = System.Drawing.Color.White;
                    this.TextFront = System.Drawing.Color.White;
                    this.TextBack = col_TextBox;
                    this.BorderColor = col_Border;
                    this.ControlBack = col_ButtonBack;
                }

                if (theme == "Grey")
                {
                    Color col_Font = System.Drawing.Color.FromArgb(40, 40, 40);
                    Color col_ButtonBack = System.Drawing.Color.FromArgb(100, 100, 100);
                    Color col_Border = System.Drawing.Color.FromArgb(100, 100, 100);
                    Color col_TextBox = System.Drawing.Color.FromArgb(200, 200, 200);

                    this.Back =  System.Drawing.Color.LightGray;
                      this.Front = System.Drawing.Color.Black;
                      this.TextFront = System.Drawing.Color.Black;
                      this.TextBack = col_TextBox;
                      this.BorderColor = col_Border;
                      this.ControlBack = col_ButtonBack;
                }
        





                // The form itself is styled first, then its direct children; deeper controls are
                // reached only through the container overloads.
                ApplyThemeBlack(form);

                // Unlike the container loops, this loop sets no generic colors, so a direct child
                // of an unlisted type is left as it was. ComboBox and TrackBar have no case here.
                // ComboBox is styled only inside panels, group boxes and tab pages, and TrackBar
                // only inside panels and group boxes.
                foreach (Control h in form.Controls)
                {
                    string ControlType = h.GetType().ToString();

                    if (ControlType == "System.Windows.Forms.TextBox")
                    {
                        ApplyThemeBlack(h as TextBox);
                    }
                    if (ControlType == "System.Windows.Forms.Label")
                    {
                        ApplyThemeBlack(h as Label);
                    }
                    if (ControlType == "System.Windows.Forms.Button")
                    {
                        ApplyThemeBlack(h as Button);
                    }
                    if (ControlType == "System.Windows.Forms.TabControl")
                    {
                        ApplyThemeBlack(h as TabControl);
                    }
                    if (ControlType == "System.Windows.Forms.Panel")
                    {
                        ApplyThemeBlack(h as Panel);
                    }
                    if (ControlType == "System.Windows.Forms.GroupBox")
                    {
                        ApplyThemeBlack(h as GroupBox);
                    }
                    if (ControlType == "System.Windows.Forms.MenuStrip")
                    {
                        ApplyThemeBlack(h as MenuStrip);
                    }
                }


            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }



        /// <summary>
        /// Styles a tab page and its direct children, but only when the theme name is "Black"; any
        /// other name does nothing. The colors come from the fields UseTheme has already set.
        /// </summary>
        public void UseThemeTab(TabPage form, string theme)
        {
            try
            {
                if (theme == "Black")
                {
                    ApplyThemeBlack(form);

                    foreach (Control h in form.Controls)
                    {
                        string ControlType = h.GetType().ToString();
                        // The switch runs at most one overload per child. As in UseTheme, unlisted
                        // types and subclasses are not recolored, and no generic Back/Front is
                        // applied first.
                        switch (ControlType)
                        {
                            case "System.Windows.Forms.TextBox":
                                ApplyThemeBlack(h as TextBox);
                                break;
                            case "System.Windows.Forms.Label":
                                ApplyThemeBlack(h as Label);
                                break;
                            case "System.Windows.Forms.Button":
                                ApplyThemeBlack(h as Button);
                                break;
                            case "System.Windows.Forms.TabControl":
                                ApplyThemeBlack(h as TabControl);
                                break;
                            case "System.Windows.Forms.Panel":
                                ApplyThemeBlack(h as Panel);
                                break;
                            case "System.Windows.Forms.GroupBox":
                                ApplyThemeBlack(h as GroupBox);
                                break;
                            case "System.Windows.Forms.ComboBox":
                                ApplyThemeBlack(h as ComboBox);
                                break;
                        }
                    }
                }

               
            }
            catch (Exception Ex)
            {
                // Errors are reported the same way as in UseTheme. A failure partway leaves the
                // children styled before it as they are and the rest unchanged.
                MessageBox.Show(Ex.Message);
            }
        }

        



    }
}
