// Stand-in for the host program's image objects, annotation module and drawing interfaces,
// written from the plug-in's calls only. A study holds real pixel frames; geometry and rescale
// values handed to CreateImage are not kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NovelAnnoModule;
using NovelImageObjectNS;

namespace NovelImageObjectNS
{
    public class NovelSeries
    {
    }

    public class NovelFrame
    {
        private readonly Array m_data;

        public NovelFrame(Array data)
        {
            m_data = data;
        }

        /// <summary>The frame's pixels row by row, converted when T is not the stored type.</summary>
        public T[] GetPixelData<T>()
        {
            return m_data as T[] ?? m_data.Cast<object>().Select(v => (T)Convert.ChangeType(v, typeof(T))).ToArray();
        }
    }

    public class ImagePixelModule
    {
        public string HighBit { get; set; }
    }

    public class NMMultiframeModule
    {
        public int NumberOfDetectors { get; set; }
        public int NumberOfEnergyWindows { get; set; }
        public int NumberOfPhases { get; set; }
    }

    public class MultiframeModule
    {
        public string NumberOfFrames { get; set; }
    }

    public class NovelInstance
    {
        private readonly List<NovelFrame> m_frames = new List<NovelFrame>();
        private ushort m_nBitsAllocated = 0;
        private ushort m_nBitsStored = 0;
        private bool m_bSigned = false;

        public NovelInstance(string strName, NovelSeries series)
        {
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public ImagePixelModule imagePixelModule { get; } = new ImagePixelModule();
        public NMMultiframeModule nmMultiframeModule { get; } = new NMMultiframeModule();
        public MultiframeModule multiframeModule { get; } = new MultiframeModule();
        public NovelAnnoContainer AnnoContainer { get; } = new NovelAnnoContainer();

        public ushort GetBitsAllocated() { return m_nBitsAllocated; }
        public ushort GetBitsStored() { return m_nBitsStored; }
        public bool IsSigned() { return m_bSigned; }

        /// <summary>
        /// Stores data as frames of width x height pixels, in time order, for one detector, energy
        /// window and phase.
        /// </summary>
        public void CreateImage<T>(int nWidth, int nHeight, ushort nBitsAllocated, ushort nBitsStored, ushort nHighBit, bool bSigned, T[] data,
            double[] pixelSpacing, double[] imagePosition, double[] imageOrientation, double dRescaleSlope, double dRescaleIntercept)
        {
            Width = nWidth;
            Height = nHeight;
            m_nBitsAllocated = nBitsAllocated;
            m_nBitsStored = nBitsStored;
            m_bSigned = bSigned;
            m_frames.Clear();
            for (int start = 0; start + nWidth * nHeight <= data.Length; start += nWidth * nHeight)
            {
                var frame = new T[nWidth * nHeight];
                Array.Copy(data, start, frame, 0, frame.Length);
                m_frames.Add(new NovelFrame(frame));
            }
            imagePixelModule.HighBit = nHighBit.ToString();
            nmMultiframeModule.NumberOfDetectors = 1;
            nmMultiframeModule.NumberOfEnergyWindows = 1;
            nmMultiframeModule.NumberOfPhases = 1;
            multiframeModule.NumberOfFrames = m_frames.Count.ToString();
        }

        /// <summary>
        /// The frames of a 1-based detector, energy window and phase in time order: all of them for
        /// frame index -1, else the one at that index.
        /// </summary>
        public List<NovelFrame> GetFrame(int nDetector, int nEnergyWindow, int nPhase, int nFrameIndex)
        {
            var nm = nmMultiframeModule;
            int nPerGroup = m_frames.Count / (nm.NumberOfDetectors * nm.NumberOfEnergyWindows * nm.NumberOfPhases);
            int nGroup = ((nDetector - 1) * nm.NumberOfEnergyWindows + nEnergyWindow - 1) * nm.NumberOfPhases + nPhase - 1;
            var frames = m_frames.GetRange(nGroup * nPerGroup, nPerGroup);
            return nFrameIndex < 0 ? frames : frames.GetRange(nFrameIndex, 1);
        }
    }
}

namespace NovelAnnoModule
{
    public class NovelAnnoObject
    {
        public object AnnoUserData { get; set; }
        /// <summary>The outline's corners, in image pixel coordinates.</summary>
        public List<Point> AnnoCtrlPoints { get; } = new List<Point>();
        public int AnnoCtrlPointCount { get { return AnnoCtrlPoints.Count; } }

        /// <summary>Even-odd test of pt against the polygon of the control points.</summary>
        public bool PtInAnno(Point pt)
        {
            bool bInside = false;
            for (int i = 0, j = AnnoCtrlPointCount - 1; i < AnnoCtrlPointCount; j = i++)
            {
                Point a = AnnoCtrlPoints[i], b = AnnoCtrlPoints[j];
                if ((a.Y > pt.Y) != (b.Y > pt.Y) && pt.X < (b.X - a.X) * (pt.Y - a.Y) / (b.Y - a.Y) + a.X)
                    bInside = !bInside;
            }
            return bInside;
        }
    }

    public class NovelAnnoContainer
    {
        public List<NovelAnnoObject> AnnoObjects { get; } = new List<NovelAnnoObject>();
    }

    public class NovelAnnoController
    {
        public INovelAnnoControllerEvent AnnoControllerEvent { get; set; }
    }

    public interface INovelAnnoControllerEvent
    {
        void OnAnnoCompleted(NovelAnnoObject anno);
        void OnAnnoUpdated(NovelAnnoObject anno);
        void OnFinishTextEdit(ref string strEditText);
        void OnFreshEdit();
        void OnLBntDbClk(NovelAnnoObject annoObject, Point pt);
        void OnNewEdit(Point ptVP);
    }
}

namespace NovelImageInterface
{
    public enum eMOUSETOOLTYPE
    {
        eUNDEF,
        eCREATEANNO
    }

    public enum eDicomLevel
    {
        eINSTANCE
    }

    public interface INovelGeneralDrawingController
    {
        eMOUSETOOLTYPE LButtonTool { get; set; }
        void SetDrawingObject(NovelInstance instance);
    }

    public interface INovelGeneralDrawingWnd
    {
        void SetDrawingController(INovelGeneralDrawingController controller, bool bAttach);
        void InvalidateDrawingWnd();
        void MoveDrawingWnd(double x, double y, double width, double height);
    }

    public interface INovelDrawingWndContainer
    {
        void AddDrawingWnd(INovelGeneralDrawingWnd drawingWnd);
        void RemoveDrawingWnd(INovelGeneralDrawingWnd drawingWnd);
    }

    public interface INovelImageViewController
    {
        void SetViewDicomLevel(eDicomLevel level);
        void ClearImageContainers();
        void AddImageContainer(NovelInstance instance);
    }

    public interface INovelGeneralImageView
    {
        INovelDrawingWndContainer DrawingWndContainer { get; set; }
        INovelImageViewController ImageViewController { get; }
        void Split(int nRows, int nCols);
        void MoveView(double x, double y, double width, double height);
    }
}
