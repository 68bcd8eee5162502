/*
 * Checks the salivary analysis activity from the host's side. The plug-in's creator must make it
 * by its class name and give null for other names. Each Run must take a study from the inputer's
 * data source, keep it and ask the display widget for one image update, while input that is not a
 * study changes nothing. A recording widget stands in for the display widget, so each test can
 * compare the exact update strings. A subclass plants that widget in the protected field before
 * any step runs.
 */
using System.Collections.Generic;
using NovelGeneralActivity;
using NovelGeneralFactoryNS;
using NovelImageObjectNS;
using NovelProtocolInterface;
using SalivaryAnalysisCore;
using Xunit;

namespace SalivaryAnalysisCore.Tests
{
    public class ActivityTests
    {
        /// <summary>Records what the activity asks of its display widget, in place of the WPF Core.</summary>
        class RecordingWidget : INovelActivityDisplayWidget
        {
            /// <summary>
            /// Each UpdatePanel argument in call order; the tests compare the whole list, so one
            /// extra or missing update fails them.
            /// </summary>
            public List<string> Updates = new List<string>();
            public INovelActivity Activity { get; set; }
            public string Title { get; set; }
            public void Show(bool bShow) { }
            public void UpdatePanel(string updateContent = "") { Updates.Add(updateContent); }
        }

        class TestActivity : SalivaryAnalysisCoreActivity
        {
            /// <summary>
            /// Sets the protected widget field directly and these tests call no Init, so every
            /// display request lands in Updates instead of on screen.
            /// </summary>
            public TestActivity(INovelActivityDisplayWidget widget) { _ActivityDisplayWidget = widget; }
        }

        [Fact]
        public void LoadingThePluginCreatesTheActivityByItsNameOnly()
        {
            var creator = new DllMain().CreateGFCreator();

            Assert.Contains("SalivaryAnalysisCoreActivity", creator.GFClassList);
            var activity = Assert.IsType<SalivaryAnalysisCoreActivity>(creator.CreateObject("SalivaryAnalysisCoreActivity"));
            Assert.Equal("SalivaryAnalysisCoreActivity", activity.ActivityName);
            // A name outside the class list gives null rather than an exception.
            Assert.Null(creator.CreateObject("OtherActivity"));
        }

        [Fact]
        public void ReceivingAStudyHoldsItAndAsksTheWidgetToShowIt()
        {
            var study = new NovelInstance("study", new NovelSeries());
            // Eight values at 2 x 2 pixels make two frames, 1 to 4 and 5 to 8, in the stub's frame
            // split.
            study.CreateImage<ushort>(2, 2, 16, 16, 15, false, new ushort[] { 1, 2, 3, 4, 5, 6, 7, 8 }, null, null, null, 1, 0);
            var widget = new RecordingWidget();
            var activity = new TestActivity(widget);
            activity.Inputers.Add(new ActivityInputer { DataSource = new ActivityDataSource { DataBody = study } });

            activity.Run();

            Assert.Same(study, activity.SalivaryInstance);
            // Exactly one update, with this string, for one accepted study.
            Assert.Equal(new[] { "Update_Image" }, widget.Updates);
        }

        [Fact]
        public void AnInputThatIsNoStudyIsNotShown()
        {
            var widget = new RecordingWidget();
            var activity = new TestActivity(widget);
            // A string in DataBody is no NovelInstance, so the activity must neither keep it nor
            // ask for a redraw.
            activity.Inputers.Add(new ActivityInputer { DataSource = new ActivityDataSource { DataBody = "not a study" } });

            activity.Run();

            Assert.Null(activity.SalivaryInstance);
            Assert.Empty(widget.Updates);
        }

        [Fact]
        public void AStepWithoutDataKeepsTheEarlierStudy()
        {
            var study = new NovelInstance("study", new NovelSeries());
            // A single 1 x 1 byte frame is enough, because only the identity of the kept study is
            // checked.
            study.CreateImage<byte>(1, 1, 8, 8, 7, false, new byte[] { 1 }, null, null, null, 1, 0);
            var widget = new RecordingWidget();
            var activity = new TestActivity(widget);
            activity.Inputers.Add(new ActivityInputer { DataSource = new ActivityDataSource { DataBody = study } });
            activity.Run();

            // With no data source, the second Run sees no data; the first study must stay and no
            // second update may follow.
            activity.Inputers[0].DataSource = null;
            activity.Run();

            Assert.Same(study, activity.SalivaryInstance);
            Assert.Single(widget.Updates);
        }

        [Fact]
        public void APanelCommandIsHandedToTheWidget()
        {
            var widget = new RecordingWidget();

            // The command returns 0, and its one effect checked here is the single widget update
            // "EnableROI".
            Assert.Equal(0, new TestActivity(widget).OnCustomPanelCommand(CoreActivityCommandDefine.Command_EnableROI, null));
            Assert.Equal(new[] { "EnableROI" }, widget.Updates);
        }
    }
}
