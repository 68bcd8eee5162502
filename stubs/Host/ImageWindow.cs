// Stand-in for the host program's drawing windows, image controller, image view and object
// factory, written from the plug-in's calls only. A window shows the first frame of its image as a
// grey picture and turns a left-button drag into a rectangle annotation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NovelAnnoModule;
using NovelImageInterface;
using NovelImageObjectNS;

namespace NovelImageControllerNS
{
    public class NovelImageController : INovelGeneralDrawingController
    {
        private NovelInstance m_image = null;

        public eMOUSETOOLTYPE LButtonTool { get; set; } = eMOUSETOOLTYPE.eUNDEF;
        public NovelAnnoController AnnoController { get; } = new NovelAnnoController();

        public void SetDrawingObject(NovelInstance instance)
        {
            m_image = instance;
        }

        public NovelInstance GetCurrentImage()
        {
            return m_image;
        }
    }

    public class NovelImageWindow : UserControl, INovelGeneralDrawingWnd
    {
        private NovelImageController m_controller = null;
        private BitmapSource m_bitmap = null;
        private Point? m_ptDragStart = null;
        private Point m_ptDragNow;

        public NovelImageWindow()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        public void SetDrawingController(INovelGeneralDrawingController controller, bool bAttach)
        {
            m_controller = controller as NovelImageController;
        }

        /// <summary>Rebuilds the grey picture from the controller's current image and redraws.</summary>
        public void InvalidateDrawingWnd()
        {
            m_bitmap = null;
            var image = m_controller?.GetCurrentImage();
            var frames = image?.GetFrame(1, 1, 1, -1);
            if (frames != null && frames.Count > 0)
            {
                double[] data = frames[0].GetPixelData<double>();
                double min = data.Min();
                double range = Math.Max(data.Max() - min, 1);
                byte[] grey = data.Select(v => (byte)(255 * (v - min) / range)).ToArray();
                m_bitmap = BitmapSource.Create(image.Width, image.Height, 96, 96, PixelFormats.Gray8, null, grey, image.Width);
            }
            InvalidateVisual();
        }

        public void MoveDrawingWnd(double x, double y, double width, double height)
        {
            Margin = new Thickness(x, y, 0, 0);
            Width = width;
            Height = height;
        }

        private Point toImage(Point pt)
        {
            return new Point(pt.X * m_bitmap.PixelWidth / ActualWidth, pt.Y * m_bitmap.PixelHeight / ActualHeight);
        }

        private Point toView(Point pt)
        {
            return new Point(pt.X * ActualWidth / m_bitmap.PixelWidth, pt.Y * ActualHeight / m_bitmap.PixelHeight);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (m_bitmap != null && m_controller.LButtonTool == eMOUSETOOLTYPE.eCREATEANNO)
            {
                m_ptDragStart = m_ptDragNow = e.GetPosition(this);
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_ptDragStart != null)
            {
                m_ptDragNow = e.GetPosition(this);
                InvalidateVisual();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (m_ptDragStart == null)
                return;
            Point a = toImage(m_ptDragStart.Value);
            Point b = toImage(e.GetPosition(this));
            m_ptDragStart = null;
            ReleaseMouseCapture();
            // A click without a drag makes no annotation.
            if (a.X != b.X && a.Y != b.Y)
            {
                var anno = new NovelAnnoObject();
                anno.AnnoCtrlPoints.AddRange(new[] { a, new Point(b.X, a.Y), b, new Point(a.X, b.Y) });
                m_controller.GetCurrentImage().AnnoContainer.AnnoObjects.Add(anno);
                m_controller.AnnoController.AnnoControllerEvent?.OnAnnoCompleted(anno);
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The black ground also makes the whole window take mouse input.
            dc.DrawRectangle(Brushes.Black, null, new Rect(RenderSize));
            if (m_bitmap == null)
                return;
            dc.DrawImage(m_bitmap, new Rect(RenderSize));
            var pen = new Pen(Brushes.Yellow, 1);
            foreach (var anno in m_controller.GetCurrentImage().AnnoContainer.AnnoObjects.Where(a => a.AnnoCtrlPointCount > 0))
            {
                for (int i = 0; i < anno.AnnoCtrlPointCount; ++i)
                    dc.DrawLine(pen, toView(anno.AnnoCtrlPoints[i]), toView(anno.AnnoCtrlPoints[(i + 1) % anno.AnnoCtrlPointCount]));
                dc.DrawText(new FormattedText(Convert.ToString(anno.AnnoUserData), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 12, Brushes.Yellow, VisualTreeHelper.GetDpi(this).PixelsPerDip), toView(anno.AnnoCtrlPoints[0]));
            }
            if (m_ptDragStart != null)
                dc.DrawRectangle(null, pen, new Rect(m_ptDragStart.Value, m_ptDragNow));
        }
    }

    /// <summary>A grid of drawing windows, each showing one image container.</summary>
    public class NovelVirtualImageView : INovelGeneralImageView, INovelImageViewController
    {
        private readonly List<NovelImageWindow> m_windows = new List<NovelImageWindow>();
        private readonly List<NovelImageController> m_controllers = new List<NovelImageController>();
        private int m_nRows = 1;
        private int m_nCols = 1;
        private int m_nContainers = 0;

        public INovelDrawingWndContainer DrawingWndContainer { get; set; }
        public INovelImageViewController ImageViewController { get { return this; } }

        /// <summary>Replaces the windows by rows x cols new ones, each handed to DrawingWndContainer.</summary>
        public void Split(int nRows, int nCols)
        {
            m_windows.ForEach(wnd => DrawingWndContainer?.RemoveDrawingWnd(wnd));
            m_windows.Clear();
            m_controllers.Clear();
            m_nRows = nRows;
            m_nCols = nCols;
            for (int i = 0; i < nRows * nCols; ++i)
            {
                var wnd = new NovelImageWindow();
                m_controllers.Add(new NovelImageController());
                wnd.SetDrawingController(m_controllers[i], true);
                m_windows.Add(wnd);
                DrawingWndContainer?.AddDrawingWnd(wnd);
            }
        }

        public void MoveView(double x, double y, double width, double height)
        {
            for (int i = 0; i < m_windows.Count; ++i)
                m_windows[i].MoveDrawingWnd(x + i % m_nCols * width / m_nCols, y + i / m_nCols * height / m_nRows, width / m_nCols, height / m_nRows);
        }

        /// <summary>This stand-in shows every container as a whole instance.</summary>
        public void SetViewDicomLevel(eDicomLevel level)
        {
        }

        public void ClearImageContainers()
        {
            m_nContainers = 0;
            for (int i = 0; i < m_windows.Count; ++i)
                show(i, null);
        }

        /// <summary>Shows the instance in the next free window; with none free it is not shown.</summary>
        public void AddImageContainer(NovelInstance instance)
        {
            if (m_nContainers < m_windows.Count)
                show(m_nContainers, instance);
            ++m_nContainers;
        }

        private void show(int nWindow, NovelInstance instance)
        {
            m_controllers[nWindow].SetDrawingObject(instance);
            m_windows[nWindow].InvalidateDrawingWnd();
        }
    }
}

namespace NovelGeneralFactoryNS
{
    using NovelImageControllerNS;

    public class NovelGeneralFactory
    {
        private static readonly NovelGeneralFactory s_instance = new NovelGeneralFactory();

        public static NovelGeneralFactory Instance()
        {
            return s_instance;
        }

        /// <summary>Makes the host objects that the plug-in asks for by name; null for any other.</summary>
        public object CreateObject(string strClassName)
        {
            switch (strClassName)
            {
                case "NovelImageWindow":
                    return new NovelImageWindow();
                case "NovelImageController":
                    return new NovelImageController();
                case "NovelVirtualImageView":
                    return new NovelVirtualImageView();
                default:
                    return null;
            }
        }
    }
}
