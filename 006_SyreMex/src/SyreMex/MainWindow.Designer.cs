using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SyreMex
{
    partial class MainWindow
    {
        private void CancelAoI_Button_Click(object sender, EventArgs e)
        {
            if (TraceOn)
            {
                m_WriteTracefile("Cancel AOI entry point ");
            }

            if (CameraConnected)
            {
                if (TraceOn)
                {
                    m_WriteTracefile("Cancel AOI, current setting : " + Cameras.a_CameraParameters.AOI_X.ToString() + " " + Cameras.a_CameraParameters.AOI_Y.ToString());
                }

                if (Stream_Preview_Checkbox.Checked)
                {
                    Stop();
                }
                Thread.Sleep(500);
                Cameras.a_CameraParameters.AoI_PosX = 0;
                Cameras.a_CameraParameters.AoI_PosY = 0;
                Cameras.a_CameraParameters.AOI_X = Cameras.a_CameraParameters.WidthMax;
                Cameras.a_CameraParameters.AOI_Y = Cameras.a_CameraParameters.HeightMax;
                Cameras.m_Set_AOI_Rectangle();
                if (TraceOn)
                {
                    m_WriteTracefile("Cancel AOI, rectangle set " + Cameras.a_CameraParameters.AOI_X.ToString() + " " + Cameras.a_CameraParameters.AOI_Y.ToString());
                }

                if (Camera_Supplier == "Basler")
                {
                    Cameras.m_GetCameraParameters(CameraSelectedIndex);
                    Thread.Sleep(500);
                    Cameras.a_CameraParameters.AoI_PosX = 0;
                    Cameras.a_CameraParameters.AoI_PosY = 0;
                    Cameras.a_CameraParameters.AOI_X = Cameras.a_CameraParameters.WidthMax;
                    Cameras.a_CameraParameters.AOI_Y = Cameras.a_CameraParameters.HeightMax;
                    Cameras.m_Set_AOI_Rectangle();
                }

                Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
                Cameras.m_GetCameraParameters(CameraSelectedIndex);
                if (Camera_Supplier == "ZWO")
                {
                    Cameras.a_CameraParameters.AOI_X = Cameras.a_CameraParameters.WidthMax;
                    Cameras.a_CameraParameters.AOI_Y = Cameras.a_CameraParameters.HeightMax;
                }
                this.UIThread(delegate
                {
                    Bandwidth_Label.Text = Math.Round((Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000),2).ToString();
                });
                m_ResizePictureBox();
                if (DirectX)
                {
                    m_SetPictureBoxVisibilityAndSize();
                }
                m_TAOI_Reset();

                Darkexists = false;
                this.UIThread(delegate
                {
                    darkframe_button.Text = "Create dark";
                    DarkFrameCount_Label.Text = "disabled";
                });
                
                Thread.Sleep(500);
                
                if (Stream_Preview_Checkbox.Checked)
                {
                    ContinuousShot();
                }
                this.UIThread(delegate
                {
                    Binning_checkBox.Enabled = true;
                    PresetAoI_comboBox.SelectedIndex = 0;
                });
                m_AoIHasChanged();
                if (TraceOn)
                {
                    m_WriteTracefile("AOI reset size : " + Cameras.a_CameraParameters.AOI_X.ToString() + " " + Cameras.a_CameraParameters.AOI_Y.ToString());
                }
            }
            else
            {
                if (TraceOn)
                {
                    m_WriteTracefile("Cancel AOI Camera not connected ");
                }
            }

        }

        private void m_CancelAoIDirect()
        {
            if (TraceOn)
            {
                m_WriteTracefile("Cancel AOI Silent entry point ");
            }

            if (CameraConnected)
            {
                if (TraceOn)
                {
                    m_WriteTracefile("Cancel AOI Silent, current setting : " + Cameras.a_CameraParameters.AOI_X.ToString() + " " + Cameras.a_CameraParameters.AOI_Y.ToString());
                }

                if (Stream_Preview_Checkbox.Checked)
                {
                    Stop();
                }
                Thread.Sleep(500);
                MarkX = 0;
                MarkY = 0;
                if (Autoguide_checkBox.Checked)
                {
                    Autoguide_checkBox.Checked = false;
                }
                Cameras.a_CameraParameters.AoI_PosX = 0;
                Cameras.a_CameraParameters.AoI_PosY = 0;
                Cameras.a_CameraParameters.AOI_X = Cameras.a_CameraParameters.WidthMax;
                Cameras.a_CameraParameters.AOI_Y = Cameras.a_CameraParameters.HeightMax;
                Cameras.m_Set_AOI_Rectangle();
                if (TraceOn)
                {
                    m_WriteTracefile("Cancel AOI, rectangle set " + Cameras.a_CameraParameters.AOI_X.ToString() + " " + Cameras.a_CameraParameters.AOI_Y.ToString());
                }

                if (Camera_Supplier == "Basler")
                {
                    Cameras.m_GetCameraParameters(CameraSelectedIndex);
                    Thread.Sleep(500);
                    Cameras.a_CameraParameters.AoI_PosX = 0;
                    Cameras.a_CameraParameters.AoI_PosY = 0;
                    Cameras.a_CameraParameters.AOI_X = Cameras.a_CameraParameters.WidthMax;
                    Cameras.a_CameraParameters.AOI_Y = Cameras.a_CameraParameters.HeightMax;
                    Cameras.m_Set_AOI_Rectangle();
                }

                Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
                Cameras.m_GetCameraParameters(CameraSelectedIndex);

                this.UIThread(delegate
                {
                    Bandwidth_Label.Text = Math.Round((Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000), 2).ToString();
                });
                m_ResizePictureBox();
                if (DirectX)
                {
                    m_SetPictureBoxVisibilityAndSize();
                }
                m_TAOI_Reset();

                Darkexists = false;
                this.UIThread(delegate
                {
                    darkframe_button.Text = "Create dark";
                    DarkFrameCount_Label.Text = "disabled";
                });

                Thread.Sleep(500);

                if (Stream_Preview_Checkbox.Checked)
                {
                    ContinuousShot();
                }
                this.UIThread(delegate
                {
                    Binning_checkBox.Enabled = true;
                });
                if (TraceOn)
                {
                    m_WriteTracefile("AOI reset size : " + Cameras.a_CameraParameters.AOI_X.ToString() + " " + Cameras.a_CameraParameters.AOI_Y.ToString());
                }
                m_AoIHasChanged();
            }
            else
            {
                if (TraceOn)
                {
                    m_WriteTracefile("Cancel AOI Camera not connected ");
                }
            }

        }
        private void CancelTAoI_Button_Click(object sender, EventArgs e)
        {
            m_TAOI_Reset();
        }

        private void m_TAOI_Reset()
        {
            {
                TAOIData.TAIOX = 0;
                TAOIData.TAOIY = 0;
                TAOIData.TAOIWidth = Cameras.a_CameraParameters.Width;
                TAOIData.TAOIHeight = Cameras.a_CameraParameters.Height;
                TAOIData.TAOI = false;
                TAOIData.TAOIStride = 0;
                TAOIData.TAOMax = TAOIData.TAOIY * Cameras.a_CameraParameters.Width + TAOIData.TAIOX + TAOIData.TAOIHeight * Cameras.a_CameraParameters.Width;
                Graphics G = Graphics.FromImage(this.GravityBMP);
                G.Clear(Color.Transparent);

                this.UIThread(delegate
                {
                    if (!DirectX)
                    {
                        PictureBox1.Image = this.GravityBMP;
                        if (reticleToolStripMenuItem.Checked)
                        { PictureBox1.Visible = true; m_UpdateReticle(); }
                        else
                        {
                            PictureBox1.Visible = false;
                        }
                    }
                     else
                    {
                        if (reticleToolStripMenuItem.Checked)
                        { PictureBoxDx.DisplayOverlay = true; m_UpdateReticle(); }
                        else
                        {
                            PictureBoxDx.DisplayOverlay = false;
                        }
                            PictureBoxDx.ImageOverlay = this.GravityBMP;


                    }
                });
                if (TraceOn)
                {
                    m_WriteTracefile("TAOI resetted");
                }
            }
        }

        #region ephemeris init and calculation

        private void m_InitEphemerisObjectCombo()
        {
            Ephemeris_Object_Names = new string[10];
            if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
            {
                Ephemeris_Object_Names[0] = "Soleil";
                Ephemeris_Object_Names[1] = "Mercure";
                Ephemeris_Object_Names[2] = "Venus";
                Ephemeris_Object_Names[3] = "Lune";
                Ephemeris_Object_Names[4] = "Mars";
                Ephemeris_Object_Names[5] = "Jupiter";
                Ephemeris_Object_Names[6] = "Saturne";
                Ephemeris_Object_Names[7] = "Uranus";
                Ephemeris_Object_Names[8] = "Neptune";
                Ephemeris_Object_Names[9] = "Pluton";
            }
            else
            {
                Ephemeris_Object_Names[0] = "Sun";
                Ephemeris_Object_Names[1] = "Mercury";
                Ephemeris_Object_Names[2] = "Venus";
                Ephemeris_Object_Names[3] = "Moon";
                Ephemeris_Object_Names[4] = "Mars";
                Ephemeris_Object_Names[5] = "Jupiter";
                Ephemeris_Object_Names[6] = "Saturn";
                Ephemeris_Object_Names[7] = "Uranus";
                Ephemeris_Object_Names[8] = "Neptune";
                Ephemeris_Object_Names[9] = "Pluto";
            }
            Ephemeris_ObjectcomboBox.Items.Clear();
         
            for (int i = 0; i < Ephemeris_Object_Names.Count(); i++)
            {
                Ephemeris_ObjectcomboBox.Items.Add(Ephemeris_Object_Names[i]);
            }
            if (Ephemeris_ObjectcomboBox.SelectedIndex == -1)
            {
                Ephemeris_ObjectcomboBox.SelectedIndex = 0;
            }
            
        }

        private void m_EphemerisInit()
        {
            if (TraceOn)
            {
                m_WriteTracefile("Start Init ephemeris");
            }
            Ephemeris_Object_Names = new string[10];
            if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
            {
                Ephemeris_Object_Names[0] = "Soleil";
                Ephemeris_Object_Names[1] = "Mercure";
                Ephemeris_Object_Names[2] = "Venus";
                Ephemeris_Object_Names[3] = "Lune";
                Ephemeris_Object_Names[4] = "Mars";
                Ephemeris_Object_Names[5] = "Jupiter";
                Ephemeris_Object_Names[6] = "Saturne";
                Ephemeris_Object_Names[7] = "Uranus";
                Ephemeris_Object_Names[8] = "Neptune";
                Ephemeris_Object_Names[9] = "Pluton";
            }
            else
            {
                Ephemeris_Object_Names[0] = "Sun";
                Ephemeris_Object_Names[1] = "Mercury";
                Ephemeris_Object_Names[2] = "Venus";
                Ephemeris_Object_Names[3] = "Moon";
                Ephemeris_Object_Names[4] = "Mars";
                Ephemeris_Object_Names[5] = "Jupiter";
                Ephemeris_Object_Names[6] = "Saturn";
                Ephemeris_Object_Names[7] = "Uranus";
                Ephemeris_Object_Names[8] = "Neptune";
                Ephemeris_Object_Names[9] = "Pluto";
            }
            Ephemeris_ObjectcomboBox.Items.Clear();
            for (int i = 0; i < Ephemeris_Object_Names.Count(); i++)
            {
                Ephemeris_ObjectcomboBox.Items.Add(Ephemeris_Object_Names[i]);
            }
            Ephemeris_ObjectcomboBox.SelectedIndex = 0;
            m_InitBarlowList();
            m_Update_Ephemeris_Calculation();
            if (TraceOn)
            {
                m_WriteTracefile("Init ephemeris done");
            }
        }
        private void m_InitBarlowList()
        {
            try
            {
                string CurrentExecutingObjectPath;
                CurrentExecutingObjectPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                this.FileSemicolumn_Parser = new FileListSemiColimnSeparator_Parser(CurrentExecutingObjectPath + @"\" + "Barlow.txt");
                EphemerisBarlow_comboBox.Items.Clear();
                Ephemeris_Barlow_Values = new float[FileSemicolumn_Parser.Index + 1];
                for (int i = 0; i < FileSemicolumn_Parser.Index; i++)
                {
                    Ephemeris_Barlow_Values[i] = FileSemicolumn_Parser.LineValue[i];
                    EphemerisBarlow_comboBox.Items.Add(FileSemicolumn_Parser.LineName[i]);
                }
            }
            catch (Exception err)
            {
                ShowException(err, "Update ephemeris load barlow file" + Cameras.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// The optics of the Optics combo from Optics.txt beside the program, one "name;aperture
        /// in mm;F/D" line each; the first is selected.
        /// </summary>
        private void m_InitOpticsList()
        {
            try
            {
                string CurrentExecutingObjectPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string[] Lines = System.IO.File.ReadAllLines(CurrentExecutingObjectPath + @"\" + "Optics.txt");
                opticslist = new Optics[Lines.Length];
                OpticsSelection_comboBox.Items.Clear();
                for (int i = 0; i < Lines.Length; i++)
                {
                    string[] Fields = Lines[i].Split(';');
                    opticslist[i].Name = Fields[0];
                    opticslist[i].Aperture = float.Parse(Fields[1], System.Globalization.CultureInfo.InvariantCulture);
                    opticslist[i].FD = float.Parse(Fields[2], System.Globalization.CultureInfo.InvariantCulture);
                    OpticsSelection_comboBox.Items.Add(opticslist[i].Name);
                }
                OpticsSelection_comboBox.SelectedIndex = 0;
            }
            catch (Exception err)
            {
                ShowException(err, "Update ephemeris load optics file" + Cameras.GetLastErrorMessage());
            }
        }

        private void m_UpdateAltAz()
        {
            try
            {
                this.UIThread(delegate
                {
                    if (Ephemeris_ObjectcomboBox.SelectedIndex > -1)
                    {
                        PlanetData.GetAltitudeSolnovoOrder(Ephemeris_ObjectcomboBox.SelectedIndex, ref Azimuth, ref Altitude);
                        Az_label.Text = string.Format("{0:0.00}", Azimuth) + "°";
                        Alt_label.Text = string.Format("{0:0.00}", Altitude) + "°";
                    }
                });

            }
            catch (Exception err)
            {
                ShowException(err, "m_updateAltAz" + Cameras.GetLastErrorMessage());
            }
        }

        private void m_Update_Ephemeris_Calculation()
        {
            if (TraceOn)
            {
                m_WriteTracefile("m_Update_Ephemeris_Calculation : entry point");
            }
            try
            {
                PlanetData = new PlanetsDataCalculation();

                try
                {
                    PlanetData.Latitude = Latitude;
                    PlanetData.Longitude = Longitude;
                    PlanetData.CalculatePlanetPosition();
                }
                catch (Exception err)
                {
                    ShowException(err, "Planet init ephemeris calculation ");
                }
                if (TraceOn)
                {
                    m_WriteTracefile("m_Update_Ephemeris_Calculation : Planetary calculation done");
                }
             
            this.UIThread(delegate
                {
                    float mylamdarad = 0;
                    
                    if (Ephemeris_ObjectcomboBox.SelectedIndex == 6)
                    {
                        mylamdarad = (float)6.02e7;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 5)
                    {
                        mylamdarad = (float)7.1492e7;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 4) // Mars
                    {
                        mylamdarad = (float)3.3895e6;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 1)
                    {
                        mylamdarad = (float)2.44e6;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 2)
                    {
                        mylamdarad = (float)6.052e6;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 7)
                    {
                        mylamdarad = (float)2.5559e7;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 8)
                    {
                        mylamdarad = (float)2.4764e7;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 9)
                    {
                        mylamdarad = (float)1.195e6;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 3)// moon
                    {
                        mylamdarad = (float)1737000;
                    }
                    else if (Ephemeris_ObjectcomboBox.SelectedIndex == 0) // Sun
                    {
                        mylamdarad = (float)6.96E8;
                    }
                    else
                    {
                        mylamdarad = 0;
                    }


                    try 
                    {
                        if (TraceOn)
                        {
                            m_WriteTracefile("m_Update_Ephemeris_Calculation : selected combo index is :"+ Ephemeris_ObjectcomboBox.SelectedIndex.ToString()); 
                        }
                        ephemeris = new Ephemeris(Ephemeris_ObjectcomboBox.SelectedIndex);// solar system object)

                        if (Ephemeris_ObjectcomboBox.SelectedIndex == 3) // moon
                        {
                            ObjectDistance = PlanetData.gDist[Ephemeris_ObjectcomboBox.SelectedIndex] * 6400000;
                            DistanceUnit = " ER";
                        }
                        else if (Ephemeris_ObjectcomboBox.SelectedIndex == 0) // sun
                        {
                            ObjectDistance = PlanetData.gDist[Ephemeris_ObjectcomboBox.SelectedIndex] * 149597871000;
                            DistanceUnit = " AU";
                        }
                        else
                        {
                            ObjectDistance = PlanetData.gDist[Ephemeris_ObjectcomboBox.SelectedIndex] * 149597871000;
                            DistanceUnit = " AU";
                        }

                        OpticalResolution = 1.34f * 100 / (float)Diameter;

                        if ( EphemerisBarlow_comboBox.SelectedIndex == -1) // no barlow used
                        { DigitalSampling = (206f * PixelSize) / (FD * (float)Diameter); }
                        else
                        { DigitalSampling = (206f * PixelSize) / (Ephemeris_Barlow_Values[EphemerisBarlow_comboBox.SelectedIndex] * FD * (float)Diameter); }


                        ApparentDiameter = Math.Atan2(mylamdarad, ObjectDistance) / (2 * Math.PI) * 360 * 3600 * 2;
                        ResolutionOnObject = (float)(mylamdarad) * 2 / 1000 / (ApparentDiameter / OpticalResolution);
                        ObjectDiameterOnSensor = ApparentDiameter / DigitalSampling;
                        PSFSize = 2 * (float)OpticalResolution / (float)DigitalSampling;

                        if (AlignementWindow != null)
                        {
                            AlignementWindow.PSFGreen = PSFSize;
                            AlignementWindow.DigitalSampling = DigitalSampling;
                            AlignementWindow.m_InitPSFGraph();
                        }

                        EphemerisFD_Input.Text = FD.ToString();
                        EphemerisDiameter_Input.Text = Diameter.ToString();

                        Ephemeris_Listview.Items.Clear();
                        if (TraceOn)
                        {
                            m_WriteTracefile("m_Update_Ephemeris_Calculation : calculation done, filling listview");
                        }
                        if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                        {
                            ListViewItem myitem = new ListViewItem("Taille Pixel");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[0].SubItems.Add((PixelSize).ToString());

                            myitem = new ListViewItem("Resolution optique");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[1].SubItems.Add(string.Format("{0:0.00}", OpticalResolution));

                            myitem = new ListViewItem("Echantillonnage");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[2].SubItems.Add(string.Format("{0:0.00}", DigitalSampling));

                            if ((OpticalResolution / DigitalSampling) < 2)
                            {
                                Ephemeris_Listview.Items[2].BackColor = Color.Orange;
                            }
                            if ((OpticalResolution / DigitalSampling) > 3)
                            {
                                Ephemeris_Listview.Items[2].BackColor = Color.Red;
                            }

                            if ((OpticalResolution / DigitalSampling) < 3 && (OpticalResolution / DigitalSampling) > 2)
                            {
                                Ephemeris_Listview.Items[2].BackColor = Color.LightGreen;
                            }

                            myitem = new ListViewItem("Diamètre apparent");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[3].SubItems.Add(string.Format("{0:0.000}", ApparentDiameter));

                            myitem = new ListViewItem("Taille en pixel");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[4].SubItems.Add(string.Format("{0:0}", ApparentDiameter / DigitalSampling));

                            if (Ephemeris_ObjectcomboBox.SelectedIndex == 3) // moon
                            { myitem = new ListViewItem("Distance en rayons terrestres"); }
                            else
                            { myitem = new ListViewItem("Distance en UA"); }
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[5].SubItems.Add(string.Format("{0:0.000}", PlanetData.gDist[Ephemeris_ObjectcomboBox.SelectedIndex]));

                            myitem = new ListViewItem("Resolution sur l'objet en km");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[6].SubItems.Add(string.Format("{0:0}", (mylamdarad) * 2 / 1000 / (ApparentDiameter / OpticalResolution)));
                        }
                        else
                        {
                            ListViewItem myitem = new ListViewItem("Pixel size");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[0].SubItems.Add((PixelSize).ToString());

                            myitem = new ListViewItem("Optical resolution");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[1].SubItems.Add(string.Format("{0:0.00}", OpticalResolution));

                            myitem = new ListViewItem("Digital sampling");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[2].SubItems.Add(string.Format("{0:0.00}", DigitalSampling));

                            if ((OpticalResolution / DigitalSampling) < 2)
                            {
                                Ephemeris_Listview.Items[2].BackColor = Color.Orange;
                            }
                            if ((OpticalResolution / DigitalSampling) > 3)
                            {
                                Ephemeris_Listview.Items[2].BackColor = Color.Red;
                            }

                            if ((OpticalResolution / DigitalSampling) < 3 && (OpticalResolution / DigitalSampling) > 2)
                            {
                                Ephemeris_Listview.Items[2].BackColor = Color.LightGreen;
                            }

                            myitem = new ListViewItem("Apparent object diameter");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[3].SubItems.Add(string.Format("{0:0.000}", ApparentDiameter));

                            myitem = new ListViewItem("Object diameter on sensor in pixels");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[4].SubItems.Add(string.Format("{0:0}", ApparentDiameter / DigitalSampling));

                            if (Ephemeris_ObjectcomboBox.SelectedIndex == 3) // moon
                            { myitem = new ListViewItem("Object distance in earth radii");}
                            else
                            { myitem = new ListViewItem("Object distance in AU"); }

                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[5].SubItems.Add(string.Format("{0:0.000}", PlanetData.gDist[Ephemeris_ObjectcomboBox.SelectedIndex]));

                            myitem = new ListViewItem("Resolution on object in km");
                            Ephemeris_Listview.Items.Add(myitem);
                            Ephemeris_Listview.Items[6].SubItems.Add(string.Format("{0:0}", (mylamdarad) * 2 / 1000 / (ApparentDiameter / OpticalResolution)));
                        }
                        if (TraceOn)
                        {
                            m_WriteTracefile("m_Update_Ephemeris_Calculation : calculation done, listview done");
                        }
                    }

                    catch (Exception err)
                    {
                        ShowException(err, "init ephemeris, update ephemeris data" + Cameras.GetLastErrorMessage());
                    }


                    try 
                {
                    if (reticleToolStripMenuItem.Checked)
                    {
                        m_UpdateReticle();
                        if (TraceOn)
                        {
                            m_WriteTracefile("m_Update_Ephemeris_Calculation : reticle updated");
                        }
                    }
                }
            catch (Exception err)
                {
                    ShowException(err, "init ephemeris, update reticle " + Cameras.GetLastErrorMessage());
                }

            try
            {
                m_UpdateAltAz();
                    if (TraceOn)
                    {
                        m_WriteTracefile("m_Update_Ephemeris_Calculation : AltAz updated");
                    }
                }
                catch (Exception err)
                {
                    ShowException(err, "init ephemeris, update AltAz "+ Cameras.GetLastErrorMessage());
                }
                    if (TraceOn)
                    {
                        m_WriteTracefile("Ephemeris calculation done");
                    }


            });
            }
            
            catch (Exception err)
            {
                ShowException(err, "init ephemeris"+ Cameras.GetLastErrorMessage());
            }
        }

        #endregion 

        #region eventshandlers



        private void EphemerisBarlow_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Ephemeris_Actual_Barlow_Name = EphemerisBarlow_comboBox.Text;
            Ephemeris_Actual_Barlow_Value = Ephemeris_Barlow_Values[EphemerisBarlow_comboBox.SelectedIndex] ;
            m_Update_Ephemeris_Calculation();
        }
        private void Ephemeris_ObjectcomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ConstructorInProgress)
                m_Update_Ephemeris_Calculation();
            ActiveObjectName = Ephemeris_ObjectcomboBox.SelectedItem.ToString();
            if (Camera_Supplier=="TIS" && Cameras.a_CameraParameters.IsColorSensor)
            { CalculateFocal_button.Enabled = false; }

        }
        #endregion
        private void CalculateFocal_button_Click(object sender, EventArgs e)
        {
            if (Cameras.a_CameraParameters.IsColorSensor)
            {
                this.Stop();
                Cameras.m_SetPixelDepthMono8(CameraSelectedIndex);
                this.ContinuousShot();
            }
            CalculateFLInProgress = true;
        }

        #region ASCOM guider

        private void Ephemeris_timer_Tick(object sender, EventArgs e)
        {
           

            m_UpdateAltAz() ;
        }

        #endregion

        #region menu

        private void OpticsSelection_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            FD = opticslist[OpticsSelection_comboBox.SelectedIndex].FD;
            Diameter = (int)opticslist[OpticsSelection_comboBox.SelectedIndex].Aperture; ;
            Telescope_Name = opticslist[OpticsSelection_comboBox.SelectedIndex].Name;
            if (!ConstructorInProgress)
                m_Update_Ephemeris_Calculation();
        }
        #endregion

        #region guiding

        private void m_GuidingThread()
        {
            while (GuidingInProgress)
            {
                GuidingEvent.WaitOne(500);
                if (Needguiding)
                {
                    if (!PhaseCorrelation)
                    {
                        try
                        {
                            Needguiding = false;
                            int dRA_Pix = StartGuidingXCoordinate - LastGuidingXCoordinate;
                            int dDec_Pix = StartGuidingYCoordinate - LastGuidingYCoordinate;
                            double dRA_MSec = dRA_Pix * this.DigitalSampling * 1000 / 15;
                            double dDec_MSec = dDec_Pix * this.DigitalSampling * 1000 / 15;
                            if (MountReverseRA) { dRA_MSec = -dRA_MSec; }
                            if (MountReverseDec) { dDec_MSec = -dDec_MSec; }
                            if (((Math.Abs(dRA_MSec) > 200) || (ASCOMMinimumGuiding == false)))
                            {
                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.Red; });
                                if (TraceOn)
                                {
                                    m_WriteTracefile("Guiding RA : " + dRA_MSec.ToString());
                                }

                                if (dRA_MSec > 0)
                                {
                                    Ascom_Mount.MountMove(4, (int)Math.Min(Math.Abs((dRA_MSec)), 1000));
                                }
                                else
                                {
                                    Ascom_Mount.MountMove(1, (int)Math.Min(Math.Abs((dRA_MSec)), 1000));
                                }
                                bool Guiding_in_progress=true; 
                                while (Guiding_in_progress)
                                {
                                    Thread.Sleep(100);
                                    Guiding_in_progress = Ascom_Mount.IsPulseGuilding(); 
                                }

                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.WhiteSmoke; });
                            }
                            if (((Math.Abs(dDec_MSec) > 200) || (ASCOMMinimumGuiding == false)))
                            {
                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.Red; });
                                if (TraceOn)
                                {
                                    m_WriteTracefile("Guiding Dec : " + dDec_MSec.ToString());
                                }

                                if (dDec_MSec > 0)
                                {
                                    Ascom_Mount.MountMove(3, (int)Math.Min(Math.Abs((dDec_MSec)), 1000));
                                }
                                else
                                {
                                    Ascom_Mount.MountMove(2, (int)Math.Min(Math.Abs((dDec_MSec)), 1000));
                                }

                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.WhiteSmoke; });
                            }
                        }
                        catch (Exception err)
                        {
                            ShowException(err, "Guiding CoG mode " + Cameras.GetLastErrorMessage());
                        }
                    }
                    else
                    {
                        try
                        {

                            Needguiding = false;
                            int dRA_Pix = PhaseCorrX;
                            int dDec_Pix = PhaseCorrY;
                            double dRA_MSec = dRA_Pix * this.DigitalSampling * 1000 / 15;
                            double dDec_MSec = dDec_Pix * this.DigitalSampling * 1000 / 15;
                            if (MountReverseRA) { dRA_MSec = -dRA_MSec; }
                            if (MountReverseDec) { dDec_MSec = -dDec_MSec; }
                            if (((Math.Abs(dRA_MSec) > 200) || (ASCOMMinimumGuiding == false)))
                            {
                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.Red; });
                                if (TraceOn)
                                {
                                    m_WriteTracefile("Guiding RA : " + dRA_MSec.ToString());
                                }

                                if (dRA_MSec > 0)
                                {
                                    Ascom_Mount.MountMove(4, (int)Math.Min(Math.Abs((dRA_MSec)), 1000));
                                }
                                else
                                {
                                    Ascom_Mount.MountMove(1, (int)Math.Min(Math.Abs((dRA_MSec)), 1000));
                                }
                                bool Guiding_in_progress = true;
                                while (Guiding_in_progress)
                                {
                                    Thread.Sleep(100);
                                    Guiding_in_progress = Ascom_Mount.IsPulseGuilding();
                                }

                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.WhiteSmoke; });
                            }
                            if (((Math.Abs(dDec_MSec) > 200) || (ASCOMMinimumGuiding == false)))
                            {
                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.Red; });
                                if (TraceOn)
                                {
                                    m_WriteTracefile("Guiding Dec : " + dDec_MSec.ToString());
                                }

                                if (dDec_MSec > 0)
                                {
                                    Ascom_Mount.MountMove(3, (int)Math.Min(Math.Abs((dDec_MSec)), 1000));
                                }
                                else
                                {
                                    Ascom_Mount.MountMove(2, (int)Math.Min(Math.Abs((dDec_MSec)), 1000));
                                }

                                this.UIThread(delegate() { Autoguide_checkBox.BackColor = Color.WhiteSmoke; });
                            }
                        }
                        catch (Exception err)
                        {
                            ShowException(err, "Guiding phase correlation mode " + Cameras.GetLastErrorMessage());
                        }

                    }
                    
                }
            }
        }
        #endregion

    }
}
