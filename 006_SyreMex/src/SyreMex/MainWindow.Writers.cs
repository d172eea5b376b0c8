/*
 * Writes acquired camera frames in the output formats the user has checked (TIFF, AVI, GNK, SER,
 * ADV) and starts the background thread that does the writing. A writer's initializer prepares its
 * writer object and sets RunInProgress. It then starts one of two loops: the direct save loop,
 * when a sequence is running or no FIFO is wanted, or else the buffered loop, after m_InitFIFO has
 * sized a queue from available memory. The direct loop waits on SaveEvent, locks the shared image
 * and passes its buffer and time-stamp strings to m_SaveImage. m_SaveImage branches on the camera
 * pixel format and feeds each checked writer that the format supports. Counters, save rate and
 * FIFO widgets are updated through BeginInvoke or UIThread when the caller is not on the UI
 * thread.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SyreMex
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Writes one frame to the writers that are checked and allowed for the current pixel
        /// format, all from the same buffer array. The date and time strings become part of TIFF
        /// file names and are handed to the GNK and SER frame writers. Ticks is a decimal tick
        /// count: it resets the lapse timer and stamps ADV frames.
        /// </summary>
        private void m_SaveImage(byte[] buffer, 
                                          int Width, 
                                          int Height,
                                          string Day, 
                                          string Month, 
                                          string Year,
                                          string Hour,
                                          string Minute, 
                                          string Second, 
                                          string Millisecond,  
                                          string Ticks)
        {
            if (TraceOn)
            { m_WriteTracefile("m_SaveImage : entry point"); }
            // Int64.Parse throws on a non-numeric Ticks before anything is written. In
            // m_SaveImageLoop that exception is caught and shown, and the frame stays marked
            // ready. The lapse delay is therefore measured from this frame's capture ticks, not
            // from the moment of saving.
            Lapse_Last_Acquisition_Time = Int64.Parse(Ticks);

            // A pixel format outside the listed cases writes nothing and leaves ImageSaved
            // unchanged. The writers fed differ by case: Mono8 goes to AVI, TIFF, GNK, SER and
            // ADV; 8-bit Bayer to TIFF, SER and AVI; Mono12/14/16 to TIFF, GNK, SER and ADV;
            // 12-bit Bayer to TIFF and SER; 16-bit Bayer to SER only.
            switch (Cameras.a_CameraParameters.PixelFormat)
            {
                case "Mono8":
                    if (TraceOn)
                    { m_WriteTracefile("Saving image Mono8, image ticks : " + Ticks + " Lapse delay reset to : " + Lapse_Last_Acquisition_Time.ToString()); }
                    // The AVI frame is built from the saved buffer in a bitmap of its own (the
                    // display thread draws m_bitmap at its own pace); the writer disposes it.
                    if (FormatAVI_Radio.Checked == true)
                    {
                        Bitmap AviFrame = null;
                        // CreateBitmap fills the local AviFrame through ref, with the colour flag
                        // false and the current palette. UpdateBitmap then copies the 8-bit buffer
                        // into it at the given size.
                        BitmapFactory.CreateBitmap(ref AviFrame, Width, Height, false, Palette);
                        BitmapFactory.UpdateBitmap(AviFrame, buffer, Width, Height, false);
                        // Mono8 frames go to the AVI writer through AddFrameY800 on this fresh
                        // bitmap. The Bayer cases instead use AddFrame on a clone of m_bitmap.
                        FichierAvi.AddFrameY800(AviFrame);
                    }
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        // The TIFF directory is created only at the moment a TIFF frame is about
                        // to be written and the flag says it does not exist yet.
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        // The name follows
                        // Prefix_TIFF_Image_Year-Month-Day_time_Hour-Minute-Second-Millisecond.TIFF.
                        // Two frames carrying identical time strings therefore map to the same
                        // path.
                        FichierTiff.Sauvegarde_Image_Tiff8Indexed(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                    if (GNK_radio.Checked == true)
                        {
                            // A writer's *_InProgress flag is raised on every frame routed to it,
                            // just before the write call.
                            GNK_InProgress = true;
                            // GNKacquisitionSource is reset to 0 by m_SaveImageLoop while
                            // FrameCount is 0. The three trailing empty strings are passed through
                            // unchanged, here and in every SER call.
                            GNK.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                        }

                    if (SER_Radio.Checked == true)
                        {
                            SER_InProgress = true;
                            ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                         if (TraceOn)
                         { m_WriteTracefile("SER Mono8 write image Image first bytes : "); 
                           // This trace reads bytes 0 to 10, so with tracing on the buffer must
                           // hold at least 11 bytes or indexing throws.
                           m_WriteTracefile( buffer[0] + " " + buffer[1] + " " + buffer[2] + " " + buffer[3] + " " + buffer[4] + " " + buffer[5] + " " + buffer[6] + " " + buffer[7] + " " + buffer[8] + " " + buffer[9] + " " + buffer[10]);
   }
                     }

                    if (FormatADV_radio.Checked == true)
                    {
                        ADV_InProgress = true;
                        // ADV frames are stamped with a DateTime built from the same (UTC) tick count
                        // used for the lapse delay.
                        DateTime Ticktime2 = new DateTime(Int64.Parse(Ticks), DateTimeKind.Utc);
                        ADVwriter.m_AddFrame(buffer, Ticktime2);
                    }

                    // Counted once per call however many writers received the frame, including
                    // when no output is checked.
                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerBG8":
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        FichierTiff.Sauvegarde_Image_Tiff8Indexed(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                    if (SER_Radio.Checked == true)
                        {
                        SER_InProgress = true;
                            ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                        }

                    if (FormatAVI_Radio.Checked == true)
                        {
                            // Bayer AVI frames are not built from buffer: m_CreateBitmaps is
                            // called with the shared image field and palette. m_bitmap is then
                            // cloned, so the writer holds its own copy that later changes to
                            // m_bitmap cannot alter.
                            m_CreateBitmaps(image, Palette);
                            FichierAvi.AddFrame((Bitmap)m_bitmap.Clone());
                        }

                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerGB8":
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        FichierTiff.Sauvegarde_Image_Tiff8Indexed(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                    if (SER_Radio.Checked == true)
                    { 
                            SER_InProgress = true;
                            ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                        }
                   
                    if (FormatAVI_Radio.Checked == true)
                        {
                            m_CreateBitmaps(image, Palette);
                            FichierAvi.AddFrame((Bitmap)m_bitmap.Clone());
                        }

                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerRG8":

                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        FichierTiff.Sauvegarde_Image_Tiff8Indexed(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }
                   
                     if (SER_Radio.Checked == true)
                     {
                        SER_InProgress = true;
                        ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                     }
                    if (FormatAVI_Radio.Checked == true)
                        {
                            m_CreateBitmaps(image, Palette);
                            FichierAvi.AddFrame((Bitmap)m_bitmap.Clone());
                        }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "Mono12":
                    if (TraceOn)
                    { m_WriteTracefile("Saving image Mono12"); }
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        // 12-bit mono and 12-bit Bayer frames go through the 12-bit TIFF writer
                        // with the same name pattern as the 8-bit cases.
                        FichierTiff.Sauvegarde_Image_Tiff12(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                    if (GNK_radio.Checked == true)
                    {
                        GNK_InProgress = true;
                        GNK.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                     if (SER_Radio.Checked == true)
                     {
                        SER_InProgress = true;
                        ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                        }
                    if (FormatADV_radio.Checked == true)
                    {
                        ADV_InProgress = true;
                        DateTime Ticktime2 = new DateTime(Int64.Parse(Ticks), DateTimeKind.Utc);
                        ADVwriter.m_AddFrame(buffer, Ticktime2);
                    }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerBG12":
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        FichierTiff.Sauvegarde_Image_Tiff12(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                    if (SER_Radio.Checked == true)
                    {
                        SER_InProgress = true; ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerGB12":
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        FichierTiff.Sauvegarde_Image_Tiff12(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                    if (SER_Radio.Checked == true)
                    {
                        SER_InProgress = true;
                        ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerRG12":
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        FichierTiff.Sauvegarde_Image_Tiff12(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Image_" + Year + "-" + Month + "-" + Day + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                    if (SER_Radio.Checked == true)
                   {
                        SER_InProgress = true;
                         ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                       }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "Mono14":
                    if (TraceOn)
                    { m_WriteTracefile("Saving image Mono14"); }
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        // Mono14 frames use the 14-bit TIFF writer.
                        FichierTiff.Sauvegarde_Image_Tiff14(Tiff_Directory + "\\TIFF_Image_" + Day + "-" + Month + "-" + Year + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
                    }

                     if (GNK_radio.Checked == true)
                     {
                         GNK_InProgress = true;
                         GNK.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                        }
                        
                    if (SER_Radio.Checked == true)
                    {
                        SER_InProgress = true; ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                    if (FormatADV_radio.Checked == true)
                    {
                        ADV_InProgress = true;
                        DateTime Ticktime2 = new DateTime(Int64.Parse(Ticks), DateTimeKind.Utc);
                        ADVwriter.m_AddFrame(buffer, Ticktime2);
                    }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "Mono16":
                    if (TraceOn)
                    { m_WriteTracefile("Saving image Mono16"); }
                    if (FormatTIFF_Radio.Checked == true)
                    {
                        if (Tiff_Directory_Exists == false)
                        { m_TiffDirectoryCreate(); }
                        // For AVT cameras, Mono16 data with AVTDepth 14 goes through the 14-bit
                        // writer. All other Mono16 frames use the 16-bit writer, including AVT at
                        // any other depth.
                        if ((Camera_Supplier == "AVT")&&(Cameras.a_CameraParameters.AVTDepth == 14))
                           
                        { FichierTiff.Sauvegarde_Image_Tiff14(Tiff_Directory + "\\TIFF_Image_" + Day + "-" + Month + "-" + Year + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height); }
                        else
                        { FichierTiff.Sauvegarde_Image_Tiff16(Tiff_Directory + "\\TIFF_Image_" + Day + "-" + Month + "-" + Year + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height); }
                         
                    }

                    if (GNK_radio.Checked == true)
                    {
                        GNK_InProgress = true;
                        GNK.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }

                    if (SER_Radio.Checked == true)
                    {
                        SER_InProgress = true;
                        ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                    if (FormatADV_radio.Checked == true)
                    {
                        ADV_InProgress = true;
                        DateTime Ticktime2 = new DateTime(Int64.Parse(Ticks), DateTimeKind.Utc);
                        ADVwriter.m_AddFrame(buffer, Ticktime2);
                    }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerBG16":
                    // 16-bit Bayer frames only reach SER. With SER unchecked, the only effect of
                    // the case is the counter increment.
                    if (SER_Radio.Checked == true)
                    {
                        SER_InProgress = true; ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerGB16":
                    if (SER_Radio.Checked == true)
                    {
                        SER_InProgress = true; ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                    ImageSaved = ImageSaved + 1;
                    break;

                case "BayerRG16":
                    if (SER_Radio.Checked == true)
                    {
                        SER_InProgress = true; ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, "", "", "");
                    }
                    ImageSaved = ImageSaved + 1;
                    break;
            }

            // The saved-count label is refreshed only while a trigger run is active. BeginInvoke
            // posts asynchronously, and the lambda reads ImageSaved when it runs on the UI thread,
            // so it may show a later count than this frame's.
            if (TriggerInProgress == true)
            {
                if (FreerunImagesSaved_Label.InvokeRequired)
                { FreerunImagesSaved_Label.BeginInvoke(new MethodInvoker(() => FreerunImagesSaved_Label.Text = ImageSaved.ToString())); }
                else
                { FreerunImagesSaved_Label.Text = ImageSaved.ToString(); }
            }

           // The save rate comes from the gap since the previous save. A gap of 40 gives
           // Math.Round(1000 / 40) = 25 on the label.
           double Delai_inter_frame = ConverSysTimeSave() - T0Save;
            if (SaveFPS_Label.InvokeRequired)
            { SaveFPS_Label.BeginInvoke(new MethodInvoker(() => SaveFPS_Label.Text = ((Math.Round(1000 / Delai_inter_frame))).ToString())); }
            else { SaveFPS_Label.Text = ((Math.Round(1000 / Delai_inter_frame))).ToString(); }

            // T0Save is taken after all writes, so the next gap covers the wait for the next frame
            // plus that frame's own save time.
            T0Save = ConverSysTime();
            if (TraceOn)
            { m_WriteTracefile("m_SaveImage : Done"); }
        }

        /// <summary>
        /// Builds the GNK writer's parameters. Size and format come from the Cameras field; from
        /// the cameras argument only BinningX is read.
        /// </summary>
        private void m_SetGNKParameters(gnk GNK, GenCamera cameras)
        {
            string PixelFormat = Cameras.a_CameraParameters.PixelFormat;
            long Width = Cameras.a_CameraParameters.Width;
            long Height = Cameras.a_CameraParameters.Height;
            // For AVT cameras, the size given to GNK is the AOI extent rather than Width and
            // Height.
            if ( Camera_Supplier == "AVT") {
                Width = Cameras.a_CameraParameters.AOI_X;
                Height = Cameras.a_CameraParameters.AOI_Y;
            }
            // An AVT Mono16 stream is relabelled Mono12 or Mono14 from AVTDepth, so the GNK
            // parameters carry that depth. At any other depth it stays Mono16.
            if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16") && (Cameras.a_CameraParameters.AVTDepth == 12))
            { PixelFormat = "Mono12"; }
            if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16") && (Cameras.a_CameraParameters.AVTDepth == 14))
            { PixelFormat = "Mono14"; }
            // The pixel size is scaled by horizontal binning: PixelSize 3.75 with BinningX 2 gives
            // 7.5. The false and 0 arguments are passed as-is.
            GNK.m_SetParameters(Width, Height, PixelFormat, directory, false, 0, FocalizationDistance, PixelSize * cameras.a_CameraParameters.BinningX, FocalLength);
        }



        /// <summary>
        /// Sizes the output queue from available memory and frame size and shows RAM and buffer
        /// count. It also replaces ImageCollection with a new empty queue and shows the FIFO
        /// widgets with a bar ranging 0 to MaxOutputFIFO.
        /// </summary>
        private void m_InitFIFO()
        {
            // The m_getMemory result is divided by 1000 and rounded; every threshold below is
            // compared against this value.
            RAM = (Math.Round(m_getMemory() / 1000.0));
            if (TraceOn)
            { m_WriteTracefile("m_InitFIFO : FIFO init, memory is : " + RAM.ToString()); }
            
            this.UIThread(delegate
            {
                RAM_label.Text = (RAM).ToString();
            });

            // One frame is estimated as Width*Height*3 bytes, expressed in KiB. For example,
            // 1920*1080*3 = 6,220,800, and 6,220,800 / 1024 ≈ 6075.
            double BufferImageSize = (Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height * 3)/(1024); //payload image en KiB
     
                // In a 64-bit process, less than 512000 gives a fixed 20 buffers. Above that, the
                // buffer count is memory minus a reserve that grows by band (512000, 1536000, then
                // 3000000), divided by frame size and truncated. For example, with RAM 6,000,000
                // and a frame of 6075: (6,000,000 − 1,536,000) / 6075 = 734.8, giving 734.
                if (JCS.OSVersionInfo.ProgramBits == JCS.OSVersionInfo.SoftwareArchitecture.Bit64)
            {
                if (RAM < 512000)
                { MaxOutputFIFO = 20;
                    if (TraceOn)
                    {m_WriteTracefile("m_InitFIFO : <512 Buffer number and payload size : " + MaxOutputFIFO.ToString() + " " + BufferImageSize.ToString()); }
                }
                if ((RAM > 512000) && (RAM < 4096000)) { 
                    MaxOutputFIFO = Convert.ToInt32(Math.Truncate((RAM - 512000) / BufferImageSize));
                    if (TraceOn)
                    { m_WriteTracefile("m_InitFIFO : 512-4096 Buffer number and payload size : " + MaxOutputFIFO.ToString() + " " + BufferImageSize.ToString()); }

                }
                if ((RAM > 4096000) && (RAM < 8192000))
                {                   
                    MaxOutputFIFO = Convert.ToInt32(Math.Truncate((RAM - 1536000) / BufferImageSize));
                    if (TraceOn)
                    { m_WriteTracefile("m_InitFIFO : 4000-8000 Buffer number and payload size : " + MaxOutputFIFO.ToString() + " " + BufferImageSize.ToString()); }
                }
                if ((RAM > (8192000)) && (RAM < (12000000)))
                {                   
                    MaxOutputFIFO = Convert.ToInt32(Math.Truncate((RAM - 3000000) / BufferImageSize));
                    if (TraceOn)
                    { m_WriteTracefile("m_InitFIFO : 8000-12000 Buffer number and payload size : " + MaxOutputFIFO.ToString() + " " + BufferImageSize.ToString()); }
                }
                if ((RAM > (12000000)))
                {
                    MaxOutputFIFO = Convert.ToInt32(Math.Truncate((RAM - 3000000) /  BufferImageSize));
                    if (TraceOn)
                    {m_WriteTracefile("m_InitFIFO : >120000 Buffer number and payload size : " + MaxOutputFIFO.ToString() + " " + BufferImageSize.ToString()); }
                }
            }
                else
                {
                    // In a 32-bit process the budget is a fixed 500000 above the 512000 threshold,
                    // whatever the memory size. For example, 500000 / 6075 = 82.3, giving 82
                    // buffers.
                    if (RAM < 512000)
                    { MaxOutputFIFO = 20; }
                    if ((RAM > 512000) ) { MaxOutputFIFO = Convert.ToInt32(Math.Truncate((500000) / BufferImageSize)); }            
                }
            
      
            this.UIThread(delegate
            {
                BufferSize_label.Text = (MaxOutputFIFO).ToString();
            });
            // A ConcurrentQueue lets one thread enqueue while another dequeues without an explicit
            // lock. Creating it here discards any frames left from an earlier run.
            ImageCollection = new ConcurrentQueue<ImageCam>();
            // The progress bar's maximum equals the computed buffer count, so a full bar
            // corresponds to MaxOutputFIFO queued items.
            FIFO_progressBar.Minimum = 0;
            FIFO_progressBar.Maximum = MaxOutputFIFO;
            FIFO_progressBar.Visible = true;
            FIFO_label.Visible = true;
            RAM_label.Visible = true;
            RAMlabel_label.Visible = true;
            BufferSize_label.Visible = true;

            if (TraceOn)
            { m_WriteTracefile("m_InitFIFO done"); }
        }

        /// <summary>
        /// Hides the five FIFO widgets that m_InitFIFO makes visible. The initializers call it
        /// through UIThread when no FIFO is used.
        /// </summary>
        private void m_HideFIFOProgress()
        {
            FIFO_progressBar.Visible = false;
            FIFO_label.Visible = false;
            RAM_label.Visible = false;
            RAMlabel_label.Visible = false;
            BufferSize_label.Visible = false;
        }

        /// <summary>
        /// TIFF output needs no writer object, because each frame is written to its own file by
        /// FichierTiff. This method only resets the flags and starts a save thread.
        /// </summary>
        private void m_InitializeTIFF()
        {
            // RunInProgress must be true before Start, because m_SaveImageLoop leaves its while
            // loop as soon as it reads false.
            SavingInProgress = false;
            RunInProgress = true;
            // A running sequence or a disabled FIFO selects the direct loop. Otherwise the queue
            // is sized and the buffered loop runs.
            if ((SequenceInProgress == true)||(UseOutputFIFO == false))
            {
                this.UIThread(delegate
                {
                    m_HideFIFOProgress();
                });
                // A new thread object replaces the one held in ImageSaveThread on each
                // initialization.
                ImageSaveThread = new Thread(this.m_SaveImageLoop);
                ImageSaveThread.Start();
            }
            else
            {
                m_InitFIFO();
                ImageSaveThread = new Thread(this.m_SaveBufferedImageLoop);
                ImageSaveThread.Start();
            }
        }

        /// <summary>
        /// The AVI file is created first. If AVI_File_Create returns false, the method leaves the
        /// flags unchanged and starts no thread.
        /// </summary>
        private void m_InitializeAVI()
        {
            AVI_File_Opened = AVI_File_Create();
            if (AVI_File_Opened == true)
            {
                SavingInProgress = false;
                RunInProgress = true;
                if ((SequenceInProgress == true)|| (UseOutputFIFO == false))
                {
                    this.UIThread(delegate
                    {
                        m_HideFIFOProgress();
                    });
                    ImageSaveThread = new Thread(this.m_SaveImageLoop);
                    ImageSaveThread.Start();
                }
                else
                {
                    m_InitFIFO();
                    ImageSaveThread = new Thread(this.m_SaveBufferedImageLoop);
                    ImageSaveThread.Start();
                }
            }
        }

        /// <summary>
        /// Creates a new GNK writer for each run and sets its parameters before the save thread
        /// starts. If anything throws first, no thread is started and the error is shown with the
        /// camera's last error message.
        /// </summary>
        private void m_InitializeGNK()
        {
            try
            {
                GNK = new gnk();

                m_SetGNKParameters(GNK, Cameras);

                SavingInProgress = false; RunInProgress = true;
                if ((SequenceInProgress == true) || (UseOutputFIFO == false))
                {
                    this.UIThread(delegate
                    {
                        m_HideFIFOProgress();
                    });
                    ImageSaveThread = new Thread(this.m_SaveImageLoop);
                    ImageSaveThread.Start();
                }
                else
                {
                    m_InitFIFO();
                    ImageSaveThread = new Thread(this.m_SaveBufferedImageLoop);
                    ImageSaveThread.Start();
                }
            }
            catch (Exception ex) { ShowException(ex, "init GNK " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// Creates a new SER writer and fills its header from camera and user settings, then starts
        /// the save thread the same way as the other formats. Any exception is shown together with
        /// the camera's last error message.
        /// </summary>
        private void m_InitializeSER()
        {
            try
            {
                if (TraceOn)
                { m_WriteTracefile("m_InitializeSER : entry point"); }
                ser = new SER();
                string PixelFormat = Cameras.a_CameraParameters.PixelFormat;
               
                // Any AVT Mono16 stream is labelled Mono12 for SER, whatever AVTDepth says, unlike
                // the GNK setup, which distinguishes depths 12 and 14.
                if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16"))
                { PixelFormat = "Mono12"; }
                // Each Bayer order gets one ColorID for all three bit depths (BG 11, GB 10, GR 9,
                // RG 8). Mono formats leave ColorID untouched.
                if ((PixelFormat == "BayerBG8") || (PixelFormat == "BayerBG12") || (PixelFormat == "BayerBG16"))
                { ser.Header.ColorID = 11; }

                if ((PixelFormat == "BayerGB8") || (PixelFormat == "BayerGB12") || (PixelFormat == "BayerGB16"))
                { ser.Header.ColorID = 10; }

                if ((PixelFormat == "BayerGR8") || (PixelFormat == "BayerGR12") || (PixelFormat == "BayerGR16"))
                { ser.Header.ColorID = 9; }

                if ((PixelFormat == "BayerRG8") || (PixelFormat == "BayerRG12") || (PixelFormat == "BayerRG16"))
                { ser.Header.ColorID = 8; }

            // The flat, offset and UTC options are copied from the checkboxes and settings before
            // m_SetParameters is called.
            ser.Is_Flat = SEROptionsIsFlat_Checkbox.Checked;
            ser.Is_Offset = SEROptionsIsOffset_checkBox.Checked;
                ser.IsUTC = IsUTC;

               
            ser.m_SetParameters(Cameras.a_CameraParameters.Width, Cameras.a_CameraParameters.Height, PixelFormat, directory);
            

            ser.Header.Telescope = Telescope_Name;
            ser.Header.Instrument = Camera_Model;
            ser.Header.Observer = Observer;
            ser.UseWin32 = Win32Save;
            SavingInProgress = false; RunInProgress = true;
                if (TraceOn)
                { m_WriteTracefile("m_InitializeSER : SER object created"); }
                if ((SequenceInProgress == true) || (UseOutputFIFO == false))
                {
                    this.UIThread(delegate
                    {
                        m_HideFIFOProgress();
                    });

                    ImageSaveThread = new Thread(this.m_SaveImageLoop);
                    ImageSaveThread.Start();
                    if (TraceOn)
                    { m_WriteTracefile("m_InitializeSER : Thread started, no FIFO"); }
                }
                else 
                { 
                    m_InitFIFO();
                    ImageSaveThread = new Thread(this.m_SaveBufferedImageLoop);
                    ImageSaveThread.Start();
                    if (TraceOn)
                    { m_WriteTracefile("m_InitializeSER : Thread started, FIFO"); }
                }
                // StartTimeDT is local time, taken only after the save thread has been started.
                StartTimeDT = System.DateTime.Now;

            }
            catch (Exception e) { ShowException(e, "Init SER " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// Creates a new ADV writer, fills its metadata from settings and camera parameters, and
        /// creates the file before starting the save thread. Errors are reported with the camera's
        /// last error message.
        /// </summary>
        private void m_InitializeADV()
        {
            try
            {
                ADVwriter = new ADVWriter();
                ADVwriter.TelescopeName = Telescope_Name;
                ADVwriter.CameraModel = Camera_Model;
                ADVwriter.FilterName = MainFilter_comboBox.Text;
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                ADVwriter.RecorderVersion = info.FileVersion;
                ADVwriter.RecorderTimerFirmwareVersion = "none";
                ADVwriter.CameraSerialNumber = SerialNumber;
                ADVwriter.CameraVendorNumber = Camera_Supplier;
                ADVwriter.CameraSensorInfo = "Unknown";
                // The sensor size is stored as the text "Width*Height", for example "1936*1216".
                ADVwriter.CameraSensorResolution = Cameras.a_CameraParameters.SensorWidth.ToString() + "*" + Cameras.a_CameraParameters.SensorHeight.ToString();
                ADVwriter.CameraFirmwareVersion = "Unknown";
                ADVwriter.CameraFirmwareBuildTime = "Unknown";
                ADVwriter.CameraDriverVersion = "Unknown";
                // FL is FD times Diameter as text. For example, FD 10 and Diameter 200 give
                // "2000".
                ADVwriter.FL = (FD * Diameter).ToString();
                ADVwriter.FD = (FD).ToString();
                ADVwriter.DigitalSampling = DigitalSampling.ToString();
                ADVwriter.HDR = Cameras.a_CameraParameters.LogMode_Enabled.ToString();
                ADVwriter.OpticalResolution = OpticalResolution.ToString();
                // Mono10, 12, 14 and 16 set both depths to their bit count. Every other format,
                // Bayer included, keeps 8 for both.
                int PixelDepth = 8; int OffsetDepth = 8;
                if (Cameras.a_CameraParameters.PixelFormat == "Mono10") { OffsetDepth = 10; }
                if (Cameras.a_CameraParameters.PixelFormat == "Mono12") { OffsetDepth = 12; }
                if (Cameras.a_CameraParameters.PixelFormat == "Mono14") { OffsetDepth = 14; }
                if (Cameras.a_CameraParameters.PixelFormat == "Mono16") { OffsetDepth = 16; }
                if (Cameras.a_CameraParameters.PixelFormat == "Mono10") { PixelDepth = 10; }
                if (Cameras.a_CameraParameters.PixelFormat == "Mono12") { PixelDepth = 12; }
                if (Cameras.a_CameraParameters.PixelFormat == "Mono14") { PixelDepth = 14; }
                if (Cameras.a_CameraParameters.PixelFormat == "Mono16") { PixelDepth = 16; }
                ADVwriter.Gain = Cameras.a_CameraParameters.Gain;
                ADVwriter.Gamma = (float)Cameras.a_CameraParameters.Gamma;
                // ExposureTimeAbs is divided by 1000 and stored as a float. For example, 20000
                // becomes 20.
                ADVwriter.Exposure = (float)Cameras.a_CameraParameters.ExposureTimeAbs / 1000;
                ADVwriter.Black = Cameras.a_CameraParameters.Black;
                // The file name is initialized from the directory before m_CreateADV creates the
                // file with the frame size and both depths. The final 0 is passed as-is.
                ADVwriter.m_InitFileName(directory);
                ADVwriter.m_CreateADV((int)Cameras.a_CameraParameters.Width, (int)Cameras.a_CameraParameters.Height, OffsetDepth, PixelDepth, 0);

                SavingInProgress = false; RunInProgress = true;
                if ((SequenceInProgress == true) || (UseOutputFIFO==false))
                {
                    this.UIThread(delegate
                    {
                        m_HideFIFOProgress();
                    });
                    ImageSaveThread = new Thread(this.m_SaveImageLoop);
                    ImageSaveThread.Start();
                }
                else
                {                
                    m_InitFIFO();
                    // Fonction plus approriée pour gérer le pipeline quand l'acquisition est presque aussi rapide que la sauvegarde
                    // on rassemble les images en mémoire
                    ImageSaveThread = new Thread(this.m_SaveBufferedImageLoop);
                    ImageSaveThread.Start();
                }
                StartTimeDT = System.DateTime.Now;

            }
            catch (Exception e) { ShowException(e, "Init ADV " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// Fills m_bitmap from a raw buffer. Any failure is shown with the camera's last error
        /// message instead of being thrown.
        /// </summary>
        private void m_CreateBitmapFromBuffer(byte[] buffer, int Width, int Height, bool Color, int Palette)
        {
            try {
                // When the existing bitmap already matches size and colour mode it is refilled in
                // place, avoiding an allocation per frame. Otherwise CreateBitmap replaces
                // m_bitmap through ref before the fill.
                if (BitmapFactory.IsCompatible(m_bitmap, Width, Height, Color))
                {
                    BitmapFactory.UpdateBitmap(m_bitmap, buffer, Width, Height, Color);
                    if (TraceOn)
                    { m_WriteTracefile("Bitmap updated"); }
                }
                else
                {
                    BitmapFactory.CreateBitmap(ref m_bitmap, Width, Height, Color, Palette);
                    BitmapFactory.UpdateBitmap(m_bitmap, buffer, Width, Height, Color);
                    if (TraceOn)
                    { m_WriteTracefile("Bitmap created and updated"); }
            }
            }
            catch (Exception e) { ShowException(e, "Create bitmap from buffer " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// Direct save loop: writes at most one frame per wake-up from the shared image. It runs
        /// until RunInProgress becomes false.
        /// </summary>
        private void m_SaveImageLoop()
        {
            if (TraceOn)
            { m_WriteTracefile("m_SaveImageLoop : Thread started"); }
           
            while (RunInProgress == true)
            {
                if (TraceOn){ m_WriteTracefile("m_SaveImageLoop : Waiting save event"); }
                // The one-second timeout lets the loop re-read RunInProgress even when no save
                // event arrives. A timeout while Image_Ready is still true still saves the frame.
                SaveEvent.WaitOne(1000);
                if (TraceOn)
                { m_WriteTracefile("m_SaveImageLoop : Got save event"); }
                
               // A frame is written only when it is flagged ready and the shared image exists.
               if ((Image_Ready == true) && (image != null))
                {
                    try
                    {
                        // Any SpecialFunction1 value other than "FireBall" takes the normal path.
                        // That path writes the raw buffer when one exists, or the display buffer
                        // otherwise.
                        if (SpecialFunction1 != "FireBall") {
                            // Locking the image object keeps any other thread that locks the same
                            // object from changing it while it is written.
                            lock (image)
                            {
                                if (image.Rawbuffer != null)
                                {
                                    m_SaveImage(image.Rawbuffer, image.Width, image.Height, image.Day, image.Month, image.Year, image.Hour, image.Minute, image.Second, image.Millisecond, image.Ticks);
                                } else { m_SaveImage(image.Buffer, image.Width, image.Height, image.Day, image.Month, image.Year, image.Hour, image.Minute, image.Second, image.Millisecond, image.Ticks); }

                            }
                        }
                        else
                        {//SpecialFunction1 = FireBall
                            lock (image)
                            { 
                                // A Mono8 frame has no raw buffer (its 8-bit buffer became the
                                // map): only the map is saved then.
                                if (image.Rawbuffer != null)
                                    m_SaveImage(image.Rawbuffer, image.Width, image.Height, image.Day, image.Month, image.Year, image.Hour, image.Minute, image.Second, image.Millisecond, image.Ticks);
                                else if (Tiff_Directory_Exists == false)
                                    m_TiffDirectoryCreate();
  
                                // The map is written at half the frame's width and height from
                                // image.Buffer. For example, a 1920x1080 frame gives a 960x540
                                // indexed TIFF.
                                FichierTiff.Sauvegarde_Image_Tiff8Indexed(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Map_" + image.Year + "-" + image.Month + "-" + image.Day + "_time_" + image.Hour + "-" + image.Minute + "-"  +  image.Second + "-" + image.Millisecond  + ".TIFF", image.Buffer, image.Width / 2, image.Height / 2);
                            }
                        }
                        // Cleared only after a successful save. An exception skips this line, so
                        // the next pass tries the same frame again.
                        Image_Ready = false;
     

                        if (TraceOn)
                        { m_WriteTracefile("Image saved from the m_SaveImageLoop"); }

                            // While FrameCount is 0, GNKacquisitionSource is set to 0 before the
                            // next frame reaches the GNK or SER writers.
                            if (FrameCount == 0)
                                GNKacquisitionSource = 0;

                        // The camera's purge counter is zeroed after every saved frame.
                        Cameras.BufferPurgeCounter = 0;
                        // Builds a histogram of frame intervals, with bin = truncate(elapsed /
                        // 1000); for example, 33,500 falls in bin 33. The 10,000,000 limit keeps
                        // the index between 0 and 9999.
                        if (FreeRun_ElapsedTime < 10000000)
                        { SERFrameTimRepartition[(int)Math.Truncate(FreeRun_ElapsedTime / 1000.0)] = SERFrameTimRepartition[(int)Math.Truncate(FreeRun_ElapsedTime / 1000.0)] + 1; }

                    }
                    catch (Exception ex) { ShowException(ex, "Save image loop "  + Cameras.GetLastErrorMessage()); }
                }
        }
        }
    }
}
