/*
 * Finds bright spots (stars) in an 8-bit, row-major grayscale frame, restricted to a target
 * rectangle, and draws markers for them. The caller sets ImageWidth, ImageHeight, the TAOI
 * rectangle and the thresholds, then calls m_StarDetectionInBuffer. That method scans on a coarse
 * grid, copies a square window around each bright pixel and passes it to m_StarDetect, which
 * accepts or rejects the window. Accepted stars go into StarList, which m_PaintStarMap draws and
 * m_PurgeStarList empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace MeldeVo
{
    class StarAnalysis
    {
        /// <summary>
        /// Gray level at or above which a pixel counts as bright, both to start a candidate and
        /// when counting pixels inside a window.
        /// </summary>
        public double PixelThreshold = 50;
        public int ImageWidth;
        public int ImageHeight;
        /// <summary>
        /// The window reaches this many pixels on each side, so it is 2*DetectionHalfSize+1 pixels
        /// square (17 for 8). This value also sets the scan step and the distance used to reject
        /// duplicates.
        /// </summary>
        public int DetectionHalfSize = 8;
        public bool StarMapContructed;
        /// <summary>
        /// Target rectangle for the scan. The loops clip it so that a full window always stays
        /// inside the image.
        /// </summary>
        public int TAOI_Width;
        public int TAOI_Height;
        public int TAOI_X;
        public int TAOI_Y;
        
        public struct Star
        {
            public int X;
            public int Y;
            public int NumberOfPixels;
            public double ReferencePhotometry;
        }

        private List<Star> StarList;
        private Pen pen1 = new Pen(Color.Blue, 2);

        public StarAnalysis()
        {
            StarList = new List<Star>();
        }

        /// <summary>
        /// Removes entries one at a time until none remain, which leaves the same empty list as
        /// Clear.
        /// </summary>
        public void m_PurgeStarList()
        {
            if (StarList != null)
            {
                while (StarList.Count > 0)
                {
                    StarList.RemoveAt(0);
                }
            }
        }

        public int m_StarDetectionInBuffer(byte[] buffer)
        {
            int NumberOfStarDetected = 0;
            StarList.Clear();
            int X = 0;
            int Y = 0;
            Star star = new Star();
            double Astrometry = 0;
            int NumberOfpixels = 0;
            // Grid step of the scan. With 8 it is 4. Math.Round rounds halves to even, so 5 gives
            // 2.
            int SearchPrecision = (int)Math.Round(DetectionHalfSize / 2.0);
            byte[,] localbuffer = new byte[DetectionHalfSize * 2 + 1, DetectionHalfSize * 2 + 1];

            // Scanning starts at least DetectionHalfSize in from the top edge and stops that far
            // from the bottom edge, so the window copy stays within the buffer.
            for (int j = Math.Max(DetectionHalfSize, TAOI_Y);
                     j < Math.Min(ImageHeight - DetectionHalfSize, TAOI_Height + TAOI_Y); )
            {
                for (int i = Math.Max(DetectionHalfSize, TAOI_X);
                         i < Math.Min(ImageWidth - DetectionHalfSize, TAOI_Width + TAOI_X); )
                {
                    NumberOfpixels = 0; Astrometry = 0;

                    if (buffer[j * ImageWidth + i] >= PixelThreshold)
                    {
                        for (int k = -DetectionHalfSize; k <= DetectionHalfSize; k++)
                        {
                            for (int l = -DetectionHalfSize; l <= DetectionHalfSize; l++)
                            {
                                // Row-major read at column i+k and row j+l, so the first index of
                                // localbuffer is the horizontal offset.
                                localbuffer[k + DetectionHalfSize, l + DetectionHalfSize] = buffer[j * ImageWidth + i + ImageWidth
                                    * l + k];
                            }
                        }
                        X = i; Y = j;

                        if (m_StarDetect(localbuffer, ref X, ref Y, ref Astrometry, ref NumberOfpixels))
                        {
                            bool Exist = false;
                            foreach (Star lastdetectedstar in StarList)
                            {
                                // A candidate within DetectionHalfSize of an already listed star
                                // on both axes is treated as the same star and is not added.
                                if (Math.Abs(lastdetectedstar.X - X) < DetectionHalfSize && Math.Abs(lastdetectedstar.Y - Y) < DetectionHalfSize)
                                {
                                    Exist = true;
                                    break;
                                }
                            }
                            if (!Exist)
                            {
                                // Star is a struct, so each Add stores its own copy of star.
                                star.X = X;
                                star.Y = Y;
                                star.ReferencePhotometry = Astrometry;
                                star.NumberOfPixels = NumberOfpixels;
                                StarList.Add(star);
                                NumberOfStarDetected++;
                            }
                        }
                        // After a bright pixel, the scan skips an extra DetectionHalfSize columns
                        // on top of the normal step.
                        i = i + DetectionHalfSize;
                    }
                    i = i + SearchPrecision;
                }
                j = j + SearchPrecision;
            }
            return NumberOfStarDetected;
        }

        public bool m_StarDetect(byte[,] buffer, ref int X, ref int Y, ref double Astrometry,ref int NumberOfpixels)
        {
            double STARdet = 0;
            double Xs = 0; double Ys = 0; int count = 0;
            // With 8 this is 81, so a window is accepted only if it holds 4 to 76 bright pixels
            // out of its 289.
            int Maxpixel = (DetectionHalfSize + 1) * (DetectionHalfSize + 1);
            for (int k = 0; k < DetectionHalfSize * 2 + 1; k++)
            {
                for (int i = 0; i < DetectionHalfSize * 2 + 1; i++)
                {
                    STARdet = STARdet + buffer[k, i];
                    Xs = Xs + buffer[k, i] * k;
                    Ys = Ys + buffer[k, i] * i;

                    if (buffer[k, i] >= PixelThreshold) { count = count + 1; }
                }
            }

            if (count >= 4 && count <= Maxpixel - 5)
            {
                // X gains the intensity-weighted mean of the first index, truncated, minus
                // 2*DetectionHalfSize. With 8 and a mean of 8.6, X becomes X+8-16.
                X = X + (int)(Xs / STARdet) - DetectionHalfSize * 2;
                Y = Y + (int)(Ys / STARdet) - DetectionHalfSize * 2;
                Astrometry = STARdet;
                NumberOfpixels = count;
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
        /// Clears the whole bitmap to transparent, then draws one 16-by-16 ellipse per star with
        /// its bounding box's top-left corner at the star's X,Y.
        /// </summary>
        public void m_PaintStarMap(ref Bitmap StarBitmap)
        {
            Pen pen1 = new Pen(Color.Blue, 2);
            Graphics LocalG;
            LocalG = Graphics.FromImage(StarBitmap);
            LocalG.Clear(Color.Transparent);
            // The list object is locked while it is enumerated.
            lock (StarList)
            {
                foreach (Star tempstar in StarList)
                {
                    LocalG.DrawEllipse(pen1, tempstar.X, tempstar.Y, 16, 16);
                }
            }
        }
    }
}
