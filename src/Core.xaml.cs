/*
 * Shows a multiframe image instance in two ways, frame by frame and as one composite of all its
 * frames summed, and derives two per-frame count curves from ROIs the user draws on the composite.
 * UpdatePanel has to run first: it fills the detector, energy and phase choices in the shared
 * SalivaryParams resource and builds the composite through onUpdateDS. Clicking a ROI radio button
 * arms the composite's controller to create annotations, and OnAnnoCompleted tags each new
 * annotation with the chosen ROI name. onDoComputing finds annotations by those tags and picks the
 * pixel type from the instance's sign and bit depth. doStatics then runs analyzeROI, calcIntegral
 * and retrieveCurveInfo to fill the two SalivaryStatics resources and the plot data source.
 */
using NovelAnnoModule;
using NovelGeneralFactoryNS;
using NovelImageControllerNS;
using NovelImageInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SalivaryAnalysisCore
{
    /// <summary>
    /// Core.xaml 的交互逻辑
    /// </summary>
    public partial class Core : UserControl, NovelProtocolInterface.INovelActivityDisplayWidget
        , INovelAnnoControllerEvent
        , INovelDrawingWndContainer
    {
        /// <summary>
        /// Wraps the parameterless lambdas that Show posts to the Dispatcher.
        /// </summary>
        private delegate void ShowDelegate();

        /// <summary>
        /// Window and controller that display the summed image built by doCompositing; ROIs are
        /// drawn and read back on this pair.
        /// </summary>
        INovelGeneralDrawingWnd m_drawingWnd4CompositedImage = null;
        /// <summary>
        /// Window and controller that display the raw multiframe instance set in UpdatePanel.
        /// </summary>
        INovelGeneralDrawingWnd m_drawingWnd4FramePlay = null;

        INovelGeneralDrawingController m_drawingController4CompositedImage = null;
        INovelGeneralDrawingController m_drawingController4FramePlay = null;

        /// <summary>
        /// Virtual view whose drawing windows go into ImageGrid, because the constructor makes this
        /// control its DrawingWndContainer.
        /// </summary>
        INovelGeneralImageView m_imageView4FrameShow = null;

        /// <summary>
        /// Statistics objects for curve A (left ROI) and curve B (right ROI), found as XAML
        /// resources so bound UI shows what doStatics writes.
        /// </summary>
        SalivaryStatics m_staticsRefA = null;
        SalivaryStatics m_staticsRefB = null;
        /// <summary>
        /// Shared parameter resource: selection lists and indices, ROI names, the gland of interest
        /// and control visibility.
        /// </summary>
        SalivaryParams m_paramsRef = null;

        /// <summary>
        /// Plot data source holding frame duration, integration window and curve data; calcIntegral
        /// and retrieveCurveInfo read their time scale from it.
        /// </summary>
        Novel2DPlot.DataSource m_ds4PlotRef = null;

        /// <summary>
        /// ROI name stamped on new annotations; it keeps this initial value until a ROI radio
        /// button is clicked.
        /// </summary>
        string m_strSelectedROIName = "L";

        public Core()
        {
            InitializeComponent();
            // TryFindResource returns null when a key is missing, and later members use these
            // references without a null check.
            m_paramsRef = RootGrid.TryFindResource("salivaryParams") as SalivaryParams;
            m_staticsRefA = Panel4SSA.TryFindResource("ss4CurveA") as SalivaryStatics;
            m_staticsRefB = Panel4SSB.TryFindResource("ss4CurveB") as SalivaryStatics;
            m_ds4PlotRef = Panel4Charts.TryFindResource("ds4Plot") as Novel2DPlot.DataSource;

            m_drawingWnd4CompositedImage = NovelGeneralFactory.Instance().CreateObject("NovelImageWindow") as INovelGeneralDrawingWnd;
            m_drawingWnd4FramePlay = NovelGeneralFactory.Instance().CreateObject("NovelImageWindow") as INovelGeneralDrawingWnd;

            m_drawingController4CompositedImage = NovelGeneralFactory.Instance().CreateObject("NovelImageController") as INovelGeneralDrawingController;
            m_drawingController4FramePlay = NovelGeneralFactory.Instance().CreateObject("NovelImageController") as INovelGeneralDrawingController;

            // Each controller is bound to its own window, so SetDrawingObject on a controller
            // changes what that window draws.
            m_drawingWnd4CompositedImage.SetDrawingController(m_drawingController4CompositedImage, true);
            m_drawingWnd4FramePlay.SetDrawingController(m_drawingController4FramePlay, true);

            CompositedImagePanel.Children.Add(m_drawingWnd4CompositedImage as UserControl);
            FramePlayPanel.Children.Add(m_drawingWnd4FramePlay as UserControl);

            m_imageView4FrameShow = NovelGeneralFactory.Instance().CreateObject("NovelVirtualImageView") as INovelGeneralImageView;
            m_imageView4FrameShow.DrawingWndContainer = this;
            // Must follow setting DrawingWndContainer, so that the windows the split creates are
            // handed to AddDrawingWnd and land in ImageGrid.
            m_imageView4FrameShow.Split(4, 2);
        }

        #region INovelActivityDisplayWidget
        public NovelProtocolInterface.INovelActivity Activity { get; set; }
        public string Title { get; set; }

        public void Show(bool bShow)
        {
            // Off the UI thread, visibility cannot be set directly, so the change is posted with
            // BeginInvoke and happens later, after Show returns.
            if (Thread.CurrentThread != this.Dispatcher.Thread)
            {
                //Note:only this way may make GPU drawing work at MAIN thread
                if (bShow)
                    this.Dispatcher.BeginInvoke(new ShowDelegate(() => { this.Visibility = Visibility.Visible; }));
                else
                    this.Dispatcher.BeginInvoke(new ShowDelegate(() => { this.Visibility = Visibility.Hidden; }));
            }
            else
            {
                // Hidden keeps the control's layout space, unlike Collapsed.
                if (bShow)
                    this.Visibility = Visibility.Visible;
                else
                    this.Visibility = Visibility.Hidden;
            }
        }

        #endregion // INovelActivityDisplayWidget

        #region INovelAnnoControllerEvent
        void INovelAnnoControllerEvent.OnAnnoCompleted(NovelAnnoObject anno)
        {
            // This handler is attached only between a ROI radio-button click and the next
            // gland-label click, so only annotations finished in that span get a name.
            anno.AnnoUserData = m_strSelectedROIName; //very import, we use anno.AnnoUserData as current ROI name
        }

        void INovelAnnoControllerEvent.OnAnnoUpdated(NovelAnnoObject anno)
        {
        }

        void INovelAnnoControllerEvent.OnFinishTextEdit(ref string strEditText)
        {
        }

        void INovelAnnoControllerEvent.OnFreshEdit()
        {
        }

        void INovelAnnoControllerEvent.OnLBntDbClk(NovelAnnoObject annoObject, Point pt)
        {
        }

        void INovelAnnoControllerEvent.OnNewEdit(Point ptVP)
        {
        }
        #endregion //INovelAnnoControllerEvent

        #region Update panel

        /// <summary>
        /// Only CoreActivityDefine.UpdateImage does anything; any other value, including the
        /// default empty string, is ignored.
        /// </summary>
        public void UpdatePanel(string updateContent = "")
        {
            switch (updateContent)
            {
                case CoreActivityDefine.UpdateImage:
                    // The pattern match also yields act, so a non-salivary Activity or a missing
                    // instance leaves the panel untouched.
                    if (Activity is SalivaryAnalysisCoreActivity act && act.SalivaryInstance != null)
                    {
                        int nd = act.SalivaryInstance.nmMultiframeModule.NumberOfDetectors;
                        int ne = act.SalivaryInstance.nmMultiframeModule.NumberOfEnergyWindows;
                        int np = act.SalivaryInstance.nmMultiframeModule.NumberOfPhases;

                        {
                            //fill in params
                            var l = new List<int>();
                            // Choices are 1-based numbers, e.g. nd = 3 gives [1, 2, 3]; the
                            // Selected*Idx fields index into these lists, and the list value is
                            // what GetFrame receives.
                            for (int i = 0; i < nd; ++i) l.Add(i + 1);
                            m_paramsRef.ListDetectors = l;
                        }
                        {
                            //fill in params
                            var l = new List<int>();
                            for (int i = 0; i < ne; ++i) l.Add(i + 1);
                            m_paramsRef.ListEnergy = l;
                        }
                        {
                            //fill in params
                            var l = new List<int>();
                            for (int i = 0; i < np; ++i) l.Add(i + 1);
                            m_paramsRef.ListPhases = l;
                        }
                        // Indices are reset to 0 so they stay valid for the new lists before
                        // onUpdateDS reads them.
                        m_paramsRef.SelectedDectorIdx = 0;
                        m_paramsRef.SelectedEnergyIdx = 0;
                        m_paramsRef.SelectedPhaseIdx = 0;

                        // With 60000 ms, FrameDuration becomes 1 minute; 30 frames then give
                        // DataLengthInMinute = 30.
                        double framedurationinms = 60000.0;
                        // NumberOfFrames is a string here; int.Parse throws if it is not a plain
                        // integer.
                        int nframenum = int.Parse(act.SalivaryInstance.multiframeModule.NumberOfFrames);
                        m_ds4PlotRef.FrameDuration = framedurationinms / 60000.0;
                        m_ds4PlotRef.DataLengthInMinute = m_ds4PlotRef.FrameDuration * nframenum;

                        // Builds and shows the composite for the freshly selected detector, energy
                        // and phase.
                        onUpdateDS(null, null);

                        m_drawingController4FramePlay.SetDrawingObject(act.SalivaryInstance);
                        // The frame view is cleared before the instance is added, so it shows only
                        // the current instance.
                        m_imageView4FrameShow.ImageViewController.SetViewDicomLevel(eDicomLevel.eINSTANCE);
                        m_imageView4FrameShow.ImageViewController.ClearImageContainers();
                        m_imageView4FrameShow.ImageViewController.AddImageContainer(act.SalivaryInstance);

                        m_drawingWnd4FramePlay.InvalidateDrawingWnd();
                    }

                    break;
                default:
                    break;
            }
        }

        #endregion //Update panel

        #region INovelDrawingWndContainer
        /// <summary>
        /// Called by m_imageView4FrameShow when it creates a drawing window; only windows that are
        /// UIElements are placed in ImageGrid.
        /// </summary>
        public void AddDrawingWnd(INovelGeneralDrawingWnd drawingWnd)
        {
            if (drawingWnd is UIElement element)
            {
                ImageGrid.Children.Add(element);
            }
        }

        public void RemoveDrawingWnd(INovelGeneralDrawingWnd drawingWnd)
        {
            if (drawingWnd is UIElement element)
            {
                ImageGrid.Children.Remove(element);
            }
        }
        #endregion //INovelDrawingWndContainer

        #region Event
        /// <summary>
        /// The three size handlers keep each drawing surface filling its panel from the top-left
        /// corner.
        /// </summary>
        private void CompositedImagePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_drawingWnd4CompositedImage.MoveDrawingWnd(0, 0, e.NewSize.Width, e.NewSize.Height);
        }

        private void FramePlayPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_drawingWnd4FramePlay.MoveDrawingWnd(0, 0, e.NewSize.Width, e.NewSize.Height);
        }

        private void ImageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_imageView4FrameShow.MoveView(0, 0, e.NewSize.Width, e.NewSize.Height);
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Content text becomes the ROI name, so it must match the
            // LeftROIName/RightROIName/BK names onDoComputing looks for.
            m_strSelectedROIName = (sender as RadioButton).Content.ToString();
            // Left mouse now draws annotations on the composite, and this control receives their
            // events, so OnAnnoCompleted can tag them.
            m_drawingController4CompositedImage.LButtonTool = eMOUSETOOLTYPE.eCREATEANNO;
            (m_drawingController4CompositedImage as NovelImageController).AnnoController.AnnoControllerEvent = this;
        }

        //this is very strange. If high light BK property, when you click label, RadioButton.Check will be inactive
        //finally, I add new label to signal changing gland selection
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles between the two gland values; any value other than the first one becomes the
            // first one.
            m_paramsRef.InterestedGland = ("唾液腺" == m_paramsRef.InterestedGland) ? "腮腺" : "唾液腺";
            if ("唾液腺" == m_paramsRef.InterestedGland)
            {
                // The first gland uses a single background ROI named "BK" and hides the extra
                // controls; the other uses "L-BK" plus a right background ROI.
                m_paramsRef.LeftBKROIName = "BK";
                m_paramsRef.Visiable = Visibility.Hidden;
            }
            else
            {
                m_paramsRef.LeftBKROIName = "L-BK";
                m_paramsRef.Visiable = Visibility.Visible;
            }
            // Drawing is disarmed and the event sink detached, so the user must pick a ROI button
            // again before drawing for the new gland.
            m_drawingController4CompositedImage.LButtonTool = eMOUSETOOLTYPE.eUNDEF;
            (m_drawingController4CompositedImage as NovelImageController).AnnoController.AnnoControllerEvent = null;
            m_paramsRef.uncheckAllROIButton();
        }

        private void onDoComputing(object sender, RoutedEventArgs e)
        {
            // ROIs are read from the image on the composite controller; any null along the chain
            // makes list null and the method returns silently.
            var list = (m_drawingController4CompositedImage as NovelImageController)?.GetCurrentImage()?.AnnoContainer?.AnnoObjects;

            var ii = (Activity as SalivaryAnalysisCoreActivity)?.SalivaryInstance;
            if (ii == null || list == null)
                return;

            NovelAnnoObject annoL = null;
            NovelAnnoObject annoR = null;
            NovelAnnoObject annoLBK = null;
            NovelAnnoObject annoRBK = null;

            // Each annotation is matched by its AnnoUserData tag; if several share a tag, the last
            // one in the list is kept.
            if ("唾液腺" == m_paramsRef.InterestedGland)
            {
                foreach (var item in list)
                {
                    if (item.AnnoUserData as string == m_paramsRef.LeftROIName)
                        annoL = item;
                    else if (item.AnnoUserData as string == m_paramsRef.RightROIName)
                        annoR = item;
                    else if (item.AnnoUserData as string == m_paramsRef.LeftBKROIName)
                        annoLBK = item;
                }

                // For this gland annoRBK stays null, which makes doStatics use the left background
                // for both sides.
                if (!(annoL != null && annoR != null && annoLBK != null))
                {
                    MessageBox.Show(@"there must be one roi created, at least, for every type of position");
                    return;
                }
            }
            else if ("腮腺" == m_paramsRef.InterestedGland)
            {
                foreach (var item in list)
                {
                    if (item.AnnoUserData as string == m_paramsRef.LeftROIName)
                        annoL = item;
                    else if (item.AnnoUserData as string == m_paramsRef.RightROIName)
                        annoR = item;
                    else if (item.AnnoUserData as string == m_paramsRef.LeftBKROIName)
                        annoLBK = item;
                    else if (item.AnnoUserData as string == m_paramsRef.RightBKROIName)
                        annoRBK = item;
                }

                if (!(annoL != null && annoR != null && annoLBK != null && annoRBK != null))
                {
                    MessageBox.Show(@"there must be one roi created, at least, for every type of position");
                    return;
                }
            }
            else
            {
                MessageBox.Show(@"unsupported gland");
                return;
            }

            // The generic type must match the stored pixel data: signed 8/16 bits map to
            // sbyte/short, unsigned to byte/ushort; other depths throw.
            if (ii.IsSigned())
            {
                if (8 == ii.GetBitsStored())
                    doStatics<sbyte>(annoL, annoR, annoLBK, annoRBK);
                else if (16 == ii.GetBitsStored())
                    doStatics<short>(annoL, annoR, annoLBK, annoRBK);
                else
                    throw new NotImplementedException("Currently supported BitsAllocated&stored: 8&8 16&16");
            }
            else
            {
                if (8 == ii.GetBitsStored())
                    doStatics<byte>(annoL, annoR, annoLBK, annoRBK);
                else if (16 == ii.GetBitsStored())
                    doStatics<ushort>(annoL, annoR, annoLBK, annoRBK);
                else
                    throw new NotImplementedException("Currently supported BitsAllocated&stored: 8&8 16&16");
            }
        }

        /// <summary>
        /// Also called directly from UpdatePanel with null arguments.
        /// </summary>
        private void onUpdateDS(object sender, RoutedEventArgs e)
        {
            var ii = (Activity as SalivaryAnalysisCoreActivity)?.SalivaryInstance;
            NovelImageObjectNS.NovelInstance ResInstance = null;
            if (ii == null || m_paramsRef == null)
                return;

            if (ii.IsSigned())
            {
                // The type's own range is passed as the clamp bounds, e.g. byte gives [0, 255], so
                // sums never overflow T.
                if (8 == ii.GetBitsStored())
                    ResInstance = doCompositing<sbyte>(sbyte.MinValue, sbyte.MaxValue);
                else if (16 == ii.GetBitsStored())
                    ResInstance = doCompositing<short>(short.MinValue, short.MaxValue);
                else
                    throw new NotImplementedException("Currently supported BitsAllocated&stored: 8&8 16&16");
            }
            else
            {
                if (8 == ii.GetBitsStored())
                    ResInstance = doCompositing<byte>(byte.MinValue, byte.MaxValue);
                else if (16 == ii.GetBitsStored())
                    ResInstance = doCompositing<ushort>(ushort.MinValue, ushort.MaxValue);
                else
                    throw new NotImplementedException("Currently supported BitsAllocated&stored: 8&8 16&16");
            }

            // A null ResInstance clears what the composite window shows.
            m_drawingController4CompositedImage?.SetDrawingObject(ResInstance);
            m_drawingWnd4CompositedImage?.InvalidateDrawingWnd();
        }
        #endregion //Event

        /// <summary>
        /// sum all frames of selected detector/energy/phase into one image, clamped to [minVal, maxVal]
        /// </summary>
        /// <param name="minVal"></param>
        /// <param name="maxVal"></param>
        private NovelImageObjectNS.NovelInstance doCompositing<T>(double minVal, double maxVal)
        {
            // Returns null before any work if no instance or parameters are available.
            var ii = (Activity as SalivaryAnalysisCoreActivity)?.SalivaryInstance;
            if (ii == null || m_paramsRef == null)
                return null;

            int nPixelCount = ii.Width * ii.Height;
            // Starts zero-filled, so with no frames the result is an all-zero image.
            T[] compositedData = new T[nPixelCount];
            // Uses the current detector, energy and phase selections with -1 as the last argument;
            // the same call appears in analyzeROI.
            var frames = ii.GetFrame(m_paramsRef.ListDetectors[m_paramsRef.SelectedDectorIdx], m_paramsRef.ListEnergy[m_paramsRef.SelectedEnergyIdx], m_paramsRef.ListPhases[m_paramsRef.SelectedPhaseIdx], -1);

            for (int i = 0; i < frames.Count; ++i)
            {
                T[] framedata = frames[i].GetPixelData<T>();
                if (i == 0)
                {
                    // The first frame is copied as is; later frames are added onto it.
                    Array.Copy(framedata, compositedData, nPixelCount);
                }
                else
                {
                    for (int idx = 0; idx < nPixelCount; ++idx)
                    {
                        // Sums in double and clamps, e.g. byte 200 + 100 = 300 becomes 255, and
                        // the clamped sum is carried into the next frame.
                        double sum = Convert.ToDouble(compositedData[idx]) + Convert.ToDouble(framedata[idx]);
                        if (sum < minVal)
                            sum = minVal;
                        else if (sum > maxVal)
                            sum = maxVal;
                        compositedData[idx] = (T)Convert.ChangeType(sum, typeof(T));
                    }
                }
            }

            // Named by a round-trip ("O") timestamp, with no parent series.
            var instance = new NovelImageObjectNS.NovelInstance(string.Format("{0:O}", DateTime.Now), (NovelImageObjectNS.NovelSeries)null);
            string strHighBit = ii.imagePixelModule.HighBit;
            // Bit layout and sign are copied from the source, so the composite reads with the same
            // T; HighBit is parsed from a string and ushort.Parse throws if it is not numeric.
            instance.CreateImage<T>(ii.Width, ii.Height, ii.GetBitsAllocated(), ii.GetBitsStored(), ushort.Parse(strHighBit), ii.IsSigned(), compositedData, null, null, null, 1, 0);
            return instance;
        }

        /// <summary>
        /// do statics(multi frames of selected slice&bed), compositied, update UI
        /// </summary>
        /// <param name="Left"></param>
        /// <param name="Right"></param>
        /// <param name="LeftBK"></param>
        /// <param name="RightBK"></param>
        private void doStatics<T>(NovelAnnoObject Left, NovelAnnoObject Right, NovelAnnoObject LeftBK, NovelAnnoObject RightBK)
        {
            List<double> listCountsA = new List<double>();
            int nNumOfPixelsA = 0;
            List<double> listCountsB = new List<double>();
            int nNumOfPixelsB = nNumOfPixelsA;
            List<double> listCountsBKL = new List<double>();
            int nNumOfPixelsBKL = nNumOfPixelsA;
            List<double> listDataA = new List<double>();
            List<double> listDataB = new List<double>();


            // A null RightBK selects the single-background path, where the left background
            // corrects both curves.
            if (RightBK == null)
            {
                // && short-circuits: if any ROI fails, the lists stay empty, calcIntegral then
                // returns false and no output is updated.
                if (analyzeROI<T>(Left, ref listCountsA, ref nNumOfPixelsA)
                && analyzeROI<T>(Right, ref listCountsB, ref nNumOfPixelsB)
                && analyzeROI<T>(LeftBK, ref listCountsBKL, ref nNumOfPixelsBKL))
                {
                    for (int i = 0; i < listCountsA.Count; ++i)
                    {
                        // Background counts are scaled to the ROI's pixel area, e.g. ROI 100 px
                        // with 6000 counts and background 50 px with 1200 counts: 1200*100/50 =
                        // 2400, (6000-2400)/60 = 60.
                        listDataA.Add((listCountsA[i] - listCountsBKL[i] * nNumOfPixelsA / nNumOfPixelsBKL) / 60.0); //cpm
                        listDataB.Add((listCountsB[i] - listCountsBKL[i] * nNumOfPixelsB / nNumOfPixelsBKL) / 60.0); //cpm
                    }
                }
            }
            else
            {
                //maybe this is not a best implement method
                //we can add overload 'analyzeROI<T>' for background roi
                List<double> listCountsBKR = new List<double>();
                int nNumOfPixelsBKR = nNumOfPixelsA;

                if (analyzeROI<T>(Left, ref listCountsA, ref nNumOfPixelsA)
                && analyzeROI<T>(Right, ref listCountsB, ref nNumOfPixelsB)
                && analyzeROI<T>(LeftBK, ref listCountsBKL, ref nNumOfPixelsBKL)
                && analyzeROI<T>(RightBK, ref listCountsBKR, ref nNumOfPixelsBKR))
                {
                    // All lists come from the same frame set, so they share one length and index i
                    // lines up across them.
                    for (int i = 0; i < listCountsA.Count; ++i)
                    {
                        listDataA.Add((listCountsA[i] - listCountsBKL[i] * nNumOfPixelsA / nNumOfPixelsBKL) / 60.0); //cpm
                        listDataB.Add((listCountsB[i] - listCountsBKR[i] * nNumOfPixelsB / nNumOfPixelsBKR) / 60.0); //cpm
                    }
                }
            }

            double integralA = 0;
            double integralB = 0;
            // Both integrals must succeed before any shared resource is changed, so a failure
            // leaves the previous results on screen.
            if (calcIntegral(ref integralA, ref listDataA) && calcIntegral(ref integralB, ref listDataB))
            {
                m_ds4PlotRef.Data4CurveA = listDataA;
                m_ds4PlotRef.Data4CurveB = listDataB;

                m_staticsRefA.Integral1_3m = integralA; //kcpm
                m_staticsRefB.Integral1_3m = integralB; //kcpm

                // Each side's share of the total and its ratio to the other side, e.g. A = 3, B =
                // 1 gives 0.75/0.25 and 3/0.333.
                m_staticsRefA.IntegralPercent = integralA / (integralA + integralB);
                m_staticsRefB.IntegralPercent = integralB / (integralA + integralB);

                m_staticsRefA.IntegralRatio = integralA / integralB;
                m_staticsRefB.IntegralRatio = integralB / integralA;

                //refreah the curve data
                retrieveCurveInfo(m_staticsRefA, listDataA);
                // Runs after the integrals, which guarantee non-empty lists for Max and Min.
                retrieveCurveInfo(m_staticsRefB, listDataB);

                // Assigning the source hands the chart the updated curves.
                ChartPlot.DataSource4Plot = m_ds4PlotRef;
            }
        }

        /// <summary>
        /// Fills peak, half-max and half-time fields by linear interpolation between samples; a
        /// position is sample index plus half a FrameDuration, which equals minutes when
        /// FrameDuration is 1.
        /// </summary>
        private void retrieveCurveInfo(SalivaryStatics ss, List<double> list)
        {
            double max = list.Max();
            double min = list.Min();
            // Midpoint between min and max, not half of max, e.g. min 10, max 50 gives 30.
            double halfmax = 0.5 * (min + max);
            // Times that this curve does not reach show -1, not a previous Compute's value.
            ss.Time2HalfMax = -1;
            ss.TimeHalf = -1;
            bool bHalfMaxReached = false;
            bool bPeakReached = false;
            for (int idx = 0; idx < list.Count; ++idx)
            {
                // Only a sample equal to max passes, so the interpolation fraction is 1 and
                // Time2Peak = idx + 0.5*FrameDuration, e.g. idx 3 gives 3.5 minutes.
                if (list[idx] >= max && !bPeakReached)
                {
                    //minute
                    if (idx == 0)
                        ss.Time2Peak = 0 + 0.5 * m_ds4PlotRef.FrameDuration;
                    else
                        ss.Time2Peak = (idx - 1) + (max - list[idx - 1]) / (list[idx] - list[idx - 1]) + 0.5 * m_ds4PlotRef.FrameDuration;
                    bPeakReached = true;
                    // This marks the first sample equal to the maximum. If the first sample at or
                    // above halfmax is also the peak, Time2HalfMax stays -1.
                }

                // Only checked before the peak, e.g. [10, 20, 40, 50] with halfmax 30 crosses at
                // idx 2: 1 + (30-20)/(40-20) + 0.5 = 2.0.
                if (!bPeakReached && !bHalfMaxReached && list[idx] >= halfmax)
                {
                    //minute
                    if (idx == 0)
                        ss.Time2HalfMax = 0 + 0.5 * m_ds4PlotRef.FrameDuration;
                    else
                        ss.Time2HalfMax = (idx - 1) + (halfmax - list[idx - 1]) / (list[idx] - list[idx - 1]) + 0.5 * m_ds4PlotRef.FrameDuration;
                    bHalfMaxReached = true;
                }

                // The first fall to halfmax after the peak. The previous sample is above halfmax
                // here, so the interpolation denominator is never zero.
                if (bPeakReached && idx > 0 && list[idx - 1] > halfmax && halfmax >= list[idx])
                {
                    //minute
                    if (idx == 0)
                        ss.TimeHalf = 0 + 0.5 * m_ds4PlotRef.FrameDuration;
                    else
                        ss.TimeHalf = (idx - 1) + (halfmax - list[idx - 1]) / (list[idx] - list[idx - 1]) + 0.5 * m_ds4PlotRef.FrameDuration;
                    // Stops at the first post-peak crossing, so later dips do not overwrite
                    // TimeHalf.
                    return;
                }
            }
        }

        /// <summary>
        /// Sums ROI pixel values per frame into listCounts, one entry per frame, and reports how
        /// many pixels the ROI covers.
        /// </summary>
        private bool analyzeROI<T>(NovelAnnoObject roi, ref List<double> listCounts, ref int nNumOfPixels)
        {
            if (roi == null || m_paramsRef == null)
                return false;
            var ii = (Activity as SalivaryAnalysisCoreActivity)?.SalivaryInstance;
            if (ii == null)
                return false;

            listCounts.Clear();
            nNumOfPixels = 0;

            //compute roi bounding rect
            int minx = ii.Width;
            int maxx = 0;
            int miny = ii.Height;
            int maxy = 0;

            // Control point coordinates are cast to int, truncating toward zero, before forming
            // the bounding box.
            for (int i = 0; i < roi.AnnoCtrlPointCount; ++i)
            {
                minx = ((int)roi.AnnoCtrlPoints[i].X < minx) ? (int)roi.AnnoCtrlPoints[i].X : minx;
                maxx = ((int)roi.AnnoCtrlPoints[i].X > maxx) ? (int)roi.AnnoCtrlPoints[i].X : maxx;
                miny = ((int)roi.AnnoCtrlPoints[i].Y < miny) ? (int)roi.AnnoCtrlPoints[i].Y : miny;
                maxy = ((int)roi.AnnoCtrlPoints[i].Y > maxy) ? (int)roi.AnnoCtrlPoints[i].Y : maxy;
            }

            // Clamps the box to [0, Width] and [0, Height]; with no control points minx stays
            // Width and maxx 0, so no pixel is scanned.
            minx = (minx > 0) ? minx : 0;
            minx = (minx < ii.Width) ? minx : ii.Width;
            maxx = (maxx > 0) ? maxx : 0;
            maxx = (maxx < ii.Width) ? maxx : ii.Width;
            miny = (miny > 0) ? miny : 0;
            miny = (miny < ii.Height) ? miny : ii.Height;
            maxy = (maxy > 0) ? maxy : 0;
            maxy = (maxy < ii.Height) ? maxy : ii.Height;

            //iterate pixel's counts(range in ROI region) in target frame

            double dPixelCounts = 0;
            T[] framedata = ii.GetFrame(m_paramsRef.ListDetectors[m_paramsRef.SelectedDectorIdx], m_paramsRef.ListEnergy[m_paramsRef.SelectedEnergyIdx], m_paramsRef.ListPhases[m_paramsRef.SelectedPhaseIdx], -1)[0]?.GetPixelData<T>();
            var listPixelIdx = new List<int>();
            // Scans the half-open box [minx, maxx) by [miny, maxy), testing each pixel centre-less
            // integer point with PtInAnno.
            for (int y = miny; y < maxy; ++y)
            {
                for (int x = minx; x < maxx; ++x)
                {
                    if (roi.PtInAnno(new Point(x, y)))
                    {
                        dPixelCounts += Convert.ToDouble(framedata[y * ii.Width + x]);
                        // Linear index y*Width + x, e.g. Width 128 and (5, 3) give 389; later
                        // frames reuse these indices instead of retesting the shape.
                        listPixelIdx.Add(y * ii.Width + x);
                    }
                }
            }
            // The pixel count comes from the first frame's mask and holds for all frames.
            nNumOfPixels = listPixelIdx.Count;
            listCounts.Add(dPixelCounts);

            //itrater multi pixels to get counts of other frames                
            var frames = ii.GetFrame(m_paramsRef.ListDetectors[m_paramsRef.SelectedDectorIdx], m_paramsRef.ListEnergy[m_paramsRef.SelectedEnergyIdx], m_paramsRef.ListPhases[m_paramsRef.SelectedPhaseIdx], -1);
            // Starts at 1 because frame 0 was summed during masking above.
            for (int i = 1; i < frames.Count; ++i)
            {
                dPixelCounts = 0;
                framedata = frames[i].GetPixelData<T>();
                foreach (var pixel in listPixelIdx)
                {
                    dPixelCounts += Convert.ToDouble(framedata[pixel]);
                }
                listCounts.Add(dPixelCounts);
            }
            return true;
        }

        /// <summary>
        /// Integrates listData over the plot's reference window in seconds, one sample per frame,
        /// and divides by 1000.
        /// </summary>
        private bool calcIntegral(ref double dIntegral, ref List<double> listData)
        {
            var ii = (Activity as SalivaryAnalysisCoreActivity)?.SalivaryInstance;
            if (ii == null || listData.Count == 0)
                return false;

            dIntegral = 0;
            //mintue ->second
            double time1 = m_ds4PlotRef.StartRefPos * 60;
            double time2 = m_ds4PlotRef.EndRefPos * 60;

            // Reversed window ends are swapped so time1 is always the earlier one.
            if (time2 < time1)
            {
                //swap
                var xx = time2;
                time2 = time1;
                time1 = xx;
            }

            double timePerFrame = m_ds4PlotRef.FrameDuration * 60; //second             

            for (int i = 0; i < listData.Count; ++i)
            {
                // This is the end time of frame i, since frame i spans [i*t, (i+1)*t).
                double second_start_time_of_cur_frame = (i + 1) * timePerFrame;//start                
                // Frames that end at or before time1, within 1e-6 s, are skipped.
                if (second_start_time_of_cur_frame - time1 < 0.000001)
                {
                    //do nothing when cur leftedge < time1                    
                    continue;
                }
                else
                {
                    //sub=time2-time1
                    //if <duration: add total 
                    //esle add sub , break 
                    var sub = time2 - time1;
                    // A remaining window longer than a frame adds the whole frame and moves time1
                    // to the frame end; otherwise the remainder is added and the loop stops.
                    if (sub - timePerFrame > 0.000001)
                    {
                        dIntegral += listData[i] * timePerFrame;
                        time1 = (i + 1) * timePerFrame;
                    }
                    else
                    {
                        // Trace with start 1, end 3 min, 1-min frames: time1 60, time2 180; i=0
                        // skipped; i=1 adds 60*d1, time1 120; i=2 has sub 60, adds 60*d2 and
                        // stops.
                        dIntegral += sub * listData[i];
                        break;
                    }
                }
            }
            // Returns true even if the window lies past the last frame, leaving dIntegral at 0.
            dIntegral = dIntegral / 1000.0;//convert to kilo mults and kilo cumulates
            return true;
        }

        private void Panel4Charts_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the chart sized to its panel.
            ChartPlot.Width = e.NewSize.Width;
            ChartPlot.Height = e.NewSize.Height;
        }
    }
}
