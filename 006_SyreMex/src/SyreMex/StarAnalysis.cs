/*
 * Finds stars in an 8-bit grayscale image held as a flat row-major byte buffer.
 * m_StarDetectionInBuffer walks a coarse grid inside the TAOI rectangle. At each grid pixel that
 * reaches PixelThreshold, it copies the surrounding (2*DetectionHalfSize+1)-pixel square into a 2D
 * array and passes it to m_StarDetect, which computes an intensity-weighted centroid and a
 * bright-pixel count. Accepted detections that do not fall near one already found are added to
 * StarList and filled in on GraphFS. m_PaintStarMap later draws StarList onto a bitmap.
 * ImageWidth, ImageHeight and the TAOI fields must be set before scanning.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace SyreMex
{
    class StarAnalysis


    {
        #region Variables

        /// <summary>
        /// One accepted detection: X and Y are the box corner computed by m_StarDetect,
        /// ReferencePhotometry is the summed intensity of its window, and NumberOfPixels is its
        /// count of pixels at or above PixelThreshold.
        /// </summary>
        public struct Star
        {
            public int X;
            public int Y;
            public int NumberOfPixels;
            public double ReferencePhotometry;
        }

        List <Star> StarList;

        // Image

        public int ImageWidth;
        /// <summary>
        /// ImageWidth is also the row stride used to index the flat buffer, so both sizes must
        /// match the buffer that is passed in.
        /// </summary>
        public int ImageHeight;

        public bool StarMapContructed;

        public int TAOI_Width;
        public int TAOI_Height;
        public int TAOI_X;
        public int TAOI_Y;

        // Star detection

        public double PixelThreshold = 50;

        /// <summary>
        /// The window is 2*16+1 = 33 pixels square, and the grid step is half of this value.
        /// </summary>
        public int DetectionHalfSize = 16; // 32x32 area so I don't want to miss anything

        /// <summary>
        /// This is the lower bound on bright pixels; the upper bound in m_StarDetect is
        /// (DetectionHalfSize+1)^2 - 5, which is 284 for 16.
        /// </summary>
        public int Threshold = 4; // Number of pixels required for detection

        Pen pen1 = new Pen(Color.Blue, 2);
        Pen pen2 = new Pen(Color.LightGreen, 2);
        Brush brush1 = new SolidBrush(Color.White);

        #endregion


        #region Constructor

        public StarAnalysis()
        {
            StarList = new List<Star>();
        }


        #endregion

        #region Public functions

        public void m_PurgeStarList()
        {
            if (StarList != null)
            {
                while (StarList.Count > 0)
                {
                    StarList.RemoveAt(0);
                };
            }

        }

        /// <summary>
        /// Returns how many stars were added by this call. Graph is only locked, never drawn on.
        /// RatioX and RatioY scale image coordinates onto GraphFS, which may be null to skip
        /// drawing.
        /// </summary>
        public int m_StarDetectionInBuffer(byte[] buffer, ref Graphics Graph, ref Graphics GraphFS, double RatioX, double RatioY)
          {

            StarList.Clear();

            int NumberOfStarDetected = 0;
            int X = 0;
            int Y = 0;

            int NumberOfpixels = 0;

            Star star;

            double Astrometry = 0;

            // With DetectionHalfSize 16 this is 8, so candidates are sampled every 8 pixels on
            // both axes.
            int SearchPrecision = (int)Math.Round((float)DetectionHalfSize / 2);

            byte [,] localbuffer = new byte[DetectionHalfSize * 2 + 1, DetectionHalfSize * 2 + 1];

            lock (Graph)
            {

                // Example: a 640x480 image with a full-frame TAOI scans rows 16 to 463 and columns
                // 16 to 623, which keeps the ±16 window inside the buffer.
                for (int j = Math.Max(DetectionHalfSize,TAOI_Y); j < Math.Min(ImageHeight - DetectionHalfSize, TAOI_Height+ TAOI_Y) ; j += SearchPrecision)
                { 
                    for (int i = Math.Max(DetectionHalfSize, TAOI_X); i < Math.Min(ImageWidth - DetectionHalfSize, TAOI_Width+ TAOI_X); i += SearchPrecision)
                    {
                        NumberOfpixels = 0;

                        Astrometry = 0;

                        
                        // Only the grid pixel itself is tested, so a star is found only if some
                        // grid point on it reaches the threshold. After any such candidate, the
                        // column also jumps by DetectionHalfSize.
                        if (buffer[j * ImageWidth + i] >= PixelThreshold)
                        {
                            for (int k = -DetectionHalfSize; k <= DetectionHalfSize; k++)

                                for (int l = -DetectionHalfSize; l <= DetectionHalfSize; l++)

                                {

                                    // The first index is the horizontal offset k and the second is
                                    // the vertical offset l, which is the order m_StarDetect
                                    // relies on.
                                    localbuffer[k + DetectionHalfSize, l + DetectionHalfSize] = buffer[j * ImageWidth + i + ImageWidth *l+ k  ];

                                }

                            X = i;

                            Y = j;


                            // Yes ! The central pixel lies above the threshold ! Let's do some astrometry

                            if (m_StarDetect(localbuffer, ref X, ref Y, ref Astrometry, ref NumberOfpixels))
                            {
                                // Check if this star was detected before
                                bool NewStar;

                                NewStar = false;
                                foreach (Star lastdetectedstar in StarList)
                                {
                                    

                                    // A detection within DetectionHalfSize on both axes of any
                                    // listed star sets NewStar to true, and that detection is then
                                    // not stored.
                                    if (Math.Abs(lastdetectedstar.X - X) < DetectionHalfSize && Math.Abs(lastdetectedstar.Y - Y) < DetectionHalfSize)
                                    {
                                        NewStar = true;
                                    };


                                }
                                
                                if (NewStar == false)
                                {
                                    // Store it

                                    star.X = X;
                                    star.Y = Y;
                                    star.ReferencePhotometry = Astrometry;
                                    star.NumberOfPixels = NumberOfpixels;
                                    StarList.Add(star);

                                    // Draw it

                                    NumberOfStarDetected++;

                                    if (GraphFS != null)
                                    {

                                        // Example: X 86 with RatioX 0.5 fills from 43 with a width
                                        // of 16 on GraphFS.
                                        GraphFS.FillRectangle(brush1, (int)(X * RatioX), (int)(Y * RatioY), (int)(DetectionHalfSize * 2 * RatioX), (int)(DetectionHalfSize * 2 * RatioY));
                                    }
                                    
                                }

                            }

                            // Next 

                            i += DetectionHalfSize;

                        }
                        

                    }

                }
            }



            
            return NumberOfStarDetected;
        }

        /// <summary>
        /// Computes the intensity-weighted mean index on each axis and counts pixels at or above
        /// PixelThreshold. If it accepts the window, it rewrites X, Y, Astrometry and
        /// NumberOfpixels and returns true; otherwise it leaves them unchanged.
        /// </summary>
        public bool m_StarDetect(byte[,] buffer, ref int X, ref int Y, ref double Astrometry, ref int NumberOfpixels)
        {

            double Total;
            double Total_X;
            double Total_Y;

            int Np;
            int PixelCount;

            // For DetectionHalfSize 16, Np is 289, while the window holds 1089 pixels.
            Np = (DetectionHalfSize + 1) * (DetectionHalfSize + 1);

            Total = 0;
            Total_X = 0;
            Total_Y = 0;

            // Get center of mass

            PixelCount = 0;

            for (int k = 0; k < (DetectionHalfSize * 2 + 1);k++)

                for (int l = 0; l < (DetectionHalfSize * 2 + 1); l++ )

            {

                // Every pixel, background included, adds to the totals, so Astrometry is the sum
                // over the whole window.
                Total += buffer[k, l];
                Total_X += (buffer[k, l] * k) ;
                Total_Y += (buffer[k, l] * l);

                if (buffer[k, l] >= PixelThreshold)
                {
                    PixelCount++;
                };

            }

            // Check the number of pixel above all the threshold

            if (PixelCount >= Threshold && PixelCount <= (Np-5))
            {
            // Subtracting 2*DetectionHalfSize yields the centroid minus DetectionHalfSize, the
            // top-left corner of a box around the star. Example: grid point 100 with a weighted
            // mean index of 18 gives 86; the centroid is 102, the middle of a 32-pixel box
            // starting at 86.
            X = X + (int)(Total_X / Total) - DetectionHalfSize*2;
            Y = Y + (int)(Total_Y / Total) - DetectionHalfSize*2;

            Astrometry = Total;
            NumberOfpixels = PixelCount;

            return true;

            }
            else
            {
                return false;
            }

            
        }

        public bool m_GetAstromotry(byte[] buffer, Star star, int ModificationThreshold)
        {
            return false;
        }


        /// <summary>
        /// Clears the bitmap to transparent and draws a 16-pixel circle whose bounding box starts
        /// at each star's X and Y, in unscaled image coordinates.
        /// </summary>
        public void m_PaintStarMap( ref Bitmap StarBitmap)
        {
            Pen pen1 = new Pen(Color.Blue, 2);

            Graphics Graph;
            Graph = Graphics.FromImage(StarBitmap);

            Graph.Clear(Color.Transparent);

            lock(StarList)
            { 
            foreach (Star star in StarList)
            {
                Graph.DrawEllipse(pen1, star.X, star.Y, 16, 16);

            }
            }

        }

        

        #endregion

    }

}
