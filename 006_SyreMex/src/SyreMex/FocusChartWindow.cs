using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Autofocus chart: focus score against focuser position (blue points) and the fitted
    /// Gaussian (red curve).
    /// </summary>
    public partial class FocusChartWindow : Form
    {
        private readonly List<PointF> m_Scores = new List<PointF>();
        private readonly List<PointF> m_Gaussian = new List<PointF>();

        public FocusChartWindow()
        {
            InitializeComponent();
        }

        public void ChartWindow_Resize(object sender, EventArgs e)
        {
            m_Updategraphic();
        }

        public void m_AddPoint(int position, double score)
        {
            lock (m_Scores)
                m_Scores.Add(new PointF(position, (float)score));
        }

        public void m_AddPointGaussian(int position, double value)
        {
            lock (m_Scores)
                m_Gaussian.Add(new PointF(position, (float)value));
        }

        /// <summary>Redraws the chart at the window's size.</summary>
        public void m_Updategraphic()
        {
            int w = Chart_pictureBox.ClientSize.Width, h = Chart_pictureBox.ClientSize.Height;
            if (w < 100 || h < 80)
                return;
            Bitmap chart = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(chart))
            {
                g.Clear(Color.White);
                Rectangle plot = new Rectangle(60, 10, w - 75, h - 40);
                g.DrawRectangle(Pens.Black, plot);
                lock (m_Scores)
                {
                    List<PointF> all = new List<PointF>(m_Scores);
                    all.AddRange(m_Gaussian);
                    if (all.Count > 0)
                    {
                        float x0 = float.MaxValue, x1 = float.MinValue, y0 = float.MaxValue, y1 = float.MinValue;
                        foreach (PointF p in all)
                        {
                            x0 = Math.Min(x0, p.X); x1 = Math.Max(x1, p.X);
                            y0 = Math.Min(y0, p.Y); y1 = Math.Max(y1, p.Y);
                        }
                        if (x1 == x0) { x0 -= 1; x1 += 1; }
                        if (y1 == y0) { y0 -= 1; y1 += 1; }
                        for (int i = 1; i < m_Gaussian.Count; i++)
                            g.DrawLine(Pens.Red, m_ToPlot(m_Gaussian[i - 1], plot, x0, x1, y0, y1), m_ToPlot(m_Gaussian[i], plot, x0, x1, y0, y1));
                        foreach (PointF p in m_Scores)
                        {
                            PointF q = m_ToPlot(p, plot, x0, x1, y0, y1);
                            g.FillEllipse(Brushes.Blue, q.X - 3, q.Y - 3, 6, 6);
                        }
                        g.DrawString(x0.ToString("0"), Font, Brushes.Black, plot.Left, plot.Bottom + 4);
                        string right = x1.ToString("0");
                        g.DrawString(right, Font, Brushes.Black, plot.Right - g.MeasureString(right, Font).Width, plot.Bottom + 4);
                        g.DrawString(y1.ToString("0"), Font, Brushes.Black, 2, plot.Top);
                        g.DrawString(y0.ToString("0"), Font, Brushes.Black, 2, plot.Bottom - 12);
                    }
                }
            }
            Image old = Chart_pictureBox.Image;
            Chart_pictureBox.Image = chart;
            if (old != null)
                old.Dispose();
            Chart_pictureBox.Refresh();
        }

        /// <summary>A chart point (position, value) to its pixel in the plot rectangle.</summary>
        private static PointF m_ToPlot(PointF p, Rectangle plot, float x0, float x1, float y0, float y1)
        {
            return new PointF(plot.Left + (p.X - x0) / (x1 - x0) * plot.Width,
                              plot.Bottom - (p.Y - y0) / (y1 - y0) * plot.Height);
        }
    }
}
