using System;
using System.Windows;
using NovelGeneralActivity;
using NovelImageObjectNS;

namespace Example
{
    /// <summary>
    /// Does the host program's part: creates the activity through the plug-in's entry class, hands it
    /// a synthetic study, runs its processing step and shows its display widget.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var app = new Application();
            var activity = (NovelGeneralActivity.NovelGeneralActivity)new NovelGeneralFactoryNS.DllMain().CreateGFCreator().CreateObject("SalivaryAnalysisCoreActivity");
            activity.Init();

            activity.Inputers.Add(new ActivityInputer { DataSource = new ActivityDataSource { DataBody = makeStudy() } });
            activity.Run();

            app.Run(new Window { Title = activity.ActivityDisplayName, Content = activity.ActivityDisplayWidget, Width = 1200, Height = 800 });
        }

        /// <summary>
        /// 20 one-minute frames of 64 x 64 unsigned 16-bit counts: a left gland spot peaking at minute
        /// 5 and a weaker right one peaking at minute 7, on a low background.
        /// </summary>
        static NovelInstance makeStudy()
        {
            const int nSize = 64, nFrames = 20;
            var data = new ushort[nSize * nSize * nFrames];
            for (int f = 0; f < nFrames; ++f)
            {
                for (int y = 0; y < nSize; ++y)
                {
                    for (int x = 0; x < nSize; ++x)
                    {
                        double left = uptake(f, 5) * Math.Exp(-((x - 20) * (x - 20) + (y - 32) * (y - 32)) / 40.0);
                        double right = 0.8 * uptake(f, 7) * Math.Exp(-((x - 44) * (x - 44) + (y - 32) * (y - 32)) / 40.0);
                        data[(f * nSize + y) * nSize + x] = (ushort)(10 + 500 * (left + right));
                    }
                }
            }
            var study = new NovelInstance("Synthetic salivary study", new NovelSeries());
            study.CreateImage(nSize, nSize, 16, 16, 15, false, data, null, null, null, 1, 0);
            return study;
        }

        /// <summary>Rises linearly to 1 at the peak minute, then washes out.</summary>
        static double uptake(int nMinute, int nPeak)
        {
            return nMinute < nPeak ? (nMinute + 1.0) / (nPeak + 1) : Math.Exp((nPeak - nMinute) / 6.0);
        }
    }
}
