/*
 * Defines a one-step viewing activity and the string keys it uses to drive its display widget.
 * Init builds a custom control panel and a Core widget tied back to the activity. When step 0
 * runs, the first input's data body is kept as the current NovelInstance and the widget is told to
 * refresh its image, after which the activity suspends. Commands from the control panel are passed
 * unchanged to the widget's UpdatePanel.
 */
using NovelGeneralActivity;
using NovelProtocolInterface;
using NovelImageObjectNS;

namespace SalivaryAnalysisCore
{
    /// <summary>
    /// StepName1 names the only step the constructor registers; UpdateImage is the key sent to the
    /// widget when a new instance arrives.
    /// </summary>
    public class CoreActivityDefine
    {
        public const string StepName1 = "Step_ViewImage";
        public const string UpdateImage = "Update_Image";

    }

    /// <summary>
    /// OnCustomPanelCommand forwards any command ID unchanged, so these strings reach the widget's
    /// UpdatePanel as they are.
    /// </summary>
    public class CoreActivityCommandDefine
    {
        public const string Command_EnableROI = "EnableROI";
        public const string Command_CancelDrawing = "CancelDrawing";
        public const string Command_DisableROI = "DisableROI";
    }

    public class SalivaryAnalysisCoreActivity: NovelGeneralActivity.NovelGeneralActivity
    {
        public override string ActivityName { get => "SalivaryAnalysisCoreActivity"; }

        public NovelInstance SalivaryInstance
        {
            get
            { return m_salivaryInstance; }
            set
            {
            }
        }

        private NovelInstance m_salivaryInstance = null;

        public SalivaryAnalysisCoreActivity():base()
        {
            ActivityDisplayName = "唾液腺显影";

            // This step sits at index 0, which is the case DataProcessingStep handles.
            _activityProcessingStep.Add(new ActivityProcessingStep(CoreActivityDefine.StepName1));
        }

        public override int Init()
        {

            int nRetVal = base.Init();

            // The panel and widget are created only when base.Init returns 0; otherwise the error
            // code is returned and both stay unset.
            if (nRetVal == 0)
            {
                // initialize our activity panel.
                _ActivityPanel = new NovelUILib.NovelCustomControlPanel(this, CustomPanelCommands);
                _ActivityDisplayWidget = new Core
                {
                    Activity = this
                };
            }
            return nRetVal;
        }

        protected override int DataProcessingStep()
        {
            int nStepToken = _currentProcessingStepIndex;

            switch (nStepToken)
            {
                case 0:
                    {
                        // An input with no data source, or a body that is not a NovelInstance,
                        // leaves no refresh, but the activity still suspends below.
                        if (Inputers.Count > 0
                            && Inputers[0].DataSource != null )

                        {
                            // 接收的NovelInstance
                            m_salivaryInstance = Inputers[0].DataSource.DataBody as NovelInstance;
                            if (m_salivaryInstance!=null)
                            {
                                // The null-conditional skips the refresh when Init never created
                                // the widget.
                                ActivityDisplayWidget?.UpdatePanel(CoreActivityDefine.UpdateImage);
                            }
                        }
                        // Reset to blocking status.
                        Suspend();
                    }
                    break;
            }
            // The base step runs after the switch for every step index, including ones the switch
            // ignores.
            return base.DataProcessingStep();
        }
        /// <summary>
        /// The value argument is not used, and the result is always 0.
        /// </summary>
        public override int OnCustomPanelCommand(string strCommandID, object value)
        {
            ActivityDisplayWidget.UpdatePanel(strCommandID);

            return 0;
        }

    }

}
