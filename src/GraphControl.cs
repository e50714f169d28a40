/*
 * The graph that Form1 fills: each Curve holds datascounter points, drawn left to right with
 * TotalSample points across the width and Ymin to Ymax from bottom to top, each point multiplied
 * by fangda first. zoomInX and zoomOutX halve or double TotalSample and redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GraphControl
{
    public class Curve
    {
        public int datascounter;
        public string description_str;
        public bool show;
        public float[] datas;
        public float fangda;
        public Color linecolor;
        public int linewidth;
    }

    public class GraphControl : UserControl
    {
        public List<Curve> curves = new List<Curve>();
        public float TotalSample { get; set; }
        public float Tsample { get; set; }
        public float Ymax { get; set; }
        public float Ymax_force { get; set; }
        public float Ymin { get; set; }
        public float Ymin_force { get; set; }

        public GraphControl()
        {
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int legendy = 2;
            foreach (Curve tm in curves)
            {
                if (!tm.show || tm.datas == null)
                    continue;
                int n = (int)Math.Min(Math.Min(tm.datascounter, tm.datas.Length), TotalSample);
                using (Pen pen = new Pen(tm.linecolor, tm.linewidth))
                {
                    if (n >= 2)
                    {
                        PointF[] points = new PointF[n];
                        for (int i = 0; i < n; i++)
                        {
                            float y = Height - (tm.datas[i] * tm.fangda - Ymin) * Height / (Ymax - Ymin);
                            // Points far outside the range are held at the edges, where the
                            // renderer can still draw them.
                            points[i] = new PointF(i * Width / TotalSample, Math.Max(-1, Math.Min(Height + 1, y)));
                        }
                        e.Graphics.DrawLines(pen, points);
                    }
                    e.Graphics.DrawLine(pen, 2, legendy + Font.Height / 2, 22, legendy + Font.Height / 2);
                }
                using (Brush brush = new SolidBrush(tm.linecolor))
                {
                    e.Graphics.DrawString(tm.description_str, Font, brush, 24, legendy);
                }
                legendy += Font.Height;
            }
        }

        public void zoomInX()
        {
            TotalSample = Math.Max(2, TotalSample / 2);
            Refresh();
        }

        public void zoomOutX()
        {
            TotalSample *= 2;
            Refresh();
        }
    }
}
