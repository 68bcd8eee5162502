// Stand-in for the host program's 2-D plot assembly: a plain data holder and a plot that draws
// two curves as lines. Written from the plug-in's calls only.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Novel2DPlot
{
    public class DataSource
    {
        /// <summary>Minutes per frame.</summary>
        public double FrameDuration { get; set; }
        public double DataLengthInMinute { get; set; }
        /// <summary>Reference window in minutes.</summary>
        public double StartRefPos { get; set; } = 1;
        public double EndRefPos { get; set; } = 3;
        public List<double> Data4CurveA { get; set; }
        public List<double> Data4CurveB { get; set; }
    }

    public class Plot : FrameworkElement
    {
        private DataSource m_dataSource = null;

        /// <summary>Every assignment redraws, also of the same source with new data.</summary>
        public DataSource DataSource4Plot
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var curves = new[] { m_dataSource?.Data4CurveA, m_dataSource?.Data4CurveB };
            var drawn = curves.Where(c => c != null && c.Count > 1).ToList();
            if (drawn.Count == 0)
                return;
            double min = System.Math.Min(0, drawn.Min(c => c.Min()));
            double range = drawn.Max(c => c.Max()) - min;
            range = range > 0 ? range : 1;
            var pens = new[] { new Pen(Brushes.Red, 1.5), new Pen(Brushes.Blue, 1.5) };
            for (int c = 0; c < curves.Length; ++c)
            {
                var list = curves[c];
                if (!drawn.Contains(list))
                    continue;
                for (int i = 1; i < list.Count; ++i)
                {
                    dc.DrawLine(pens[c],
                        new Point((i - 1) * ActualWidth / (list.Count - 1), ActualHeight * (1 - (list[i - 1] - min) / range)),
                        new Point(i * ActualWidth / (list.Count - 1), ActualHeight * (1 - (list[i] - min) / range)));
                }
            }
        }
    }
}
