// Stand-in for the host program's activity engine, factory interface and control panel, written
// from the plug-in's calls only. The engine here runs the current processing step when Run() is
// called; it has no scheduler or input queue.
using System.Collections.Generic;

namespace NovelGeneralCreatorNS
{
    public interface INovelGeneralCreator
    {
        string[] GFClassList { get; set; }
        object CreateObject(string strClassName);
    }
}

namespace NovelProtocolInterface
{
    public interface INovelActivity
    {
        string ActivityName { get; }
        int Init();
    }

    public interface INovelActivityDisplayWidget
    {
        INovelActivity Activity { get; set; }
        string Title { get; set; }
        void Show(bool bShow);
        void UpdatePanel(string updateContent = "");
    }
}

namespace NovelUILib
{
    /// <summary>The host's control panel; this stand-in shows nothing.</summary>
    public class NovelCustomControlPanel
    {
        public NovelCustomControlPanel(NovelProtocolInterface.INovelActivity activity, List<string> commands)
        {
        }
    }
}

namespace NovelGeneralActivity
{
    using NovelProtocolInterface;

    public class ActivityProcessingStep
    {
        public ActivityProcessingStep(string strName)
        {
        }
    }

    /// <summary>What the host hands to an activity: DataBody holds the data, a study for instance.</summary>
    public class ActivityDataSource
    {
        public object DataBody { get; set; }
    }

    public class ActivityInputer
    {
        public ActivityDataSource DataSource { get; set; }
    }

    public abstract class NovelGeneralActivity : INovelActivity
    {
        protected List<ActivityProcessingStep> _activityProcessingStep = new List<ActivityProcessingStep>();
        protected int _currentProcessingStepIndex = 0;
        protected NovelUILib.NovelCustomControlPanel _ActivityPanel = null;
        protected INovelActivityDisplayWidget _ActivityDisplayWidget = null;

        public abstract string ActivityName { get; }
        public string ActivityDisplayName { get; set; }
        public List<string> CustomPanelCommands { get; } = new List<string>();
        public List<ActivityInputer> Inputers { get; } = new List<ActivityInputer>();
        public INovelActivityDisplayWidget ActivityDisplayWidget { get { return _ActivityDisplayWidget; } }

        public virtual int Init()
        {
            return 0;
        }

        /// <summary>The host engine's call: runs the current processing step once.</summary>
        public int Run()
        {
            return DataProcessingStep();
        }

        protected virtual int DataProcessingStep()
        {
            return 0;
        }

        /// <summary>Puts the activity back to waiting for input; the stand-in engine just returns.</summary>
        protected void Suspend()
        {
        }

        public virtual int OnCustomPanelCommand(string strCommandID, object value)
        {
            return 0;
        }
    }
}
