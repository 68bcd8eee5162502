/*
 * Holds computed curve results with change notification for bound views: three integral values,
 * three time values, a total duration and a list of counts. Each setter stores its value and
 * raises PropertyChanged under the property's name, with no equality check and no range
 * validation. Nothing in this class computes the values; they hold their defaults until a caller
 * assigns them.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SalivaryAnalysisCore
{
    public class SalivaryStatics : INotifyPropertyChanged
    {
        /// <summary>
        /// The integral values default to 0.
        /// </summary>
        private double m_dIntegral1_3m = 0;
        public double Integral1_3m
        {
            get { return m_dIntegral1_3m; }
            set
            {
                m_dIntegral1_3m = value;
                // The literal must match the property name, or bindings to it miss the change.
                OnPropertyChanged("Integral1_3m");
            }
        }
        private double m_dIntegralPercent = 0;
        public double IntegralPercent
        {
            get { return m_dIntegralPercent; }
            set
            {
                m_dIntegralPercent = value;
                OnPropertyChanged("IntegralPercent");
            }
        }
        private double m_dIntegralRatio = 0;
        public double IntegralRatio
        {
            get { return m_dIntegralRatio; }
            set
            {
                m_dIntegralRatio = value;
                OnPropertyChanged("IntegralRatio");
            }
        }
        /// <summary>
        /// The time values default to -1 rather than 0, and they keep -1 until a caller assigns a
        /// value.
        /// </summary>
        private double m_dTime2HalfMax = -1;
        public double Time2HalfMax
        {
            get { return m_dTime2HalfMax; }
            set
            {
                m_dTime2HalfMax = value;
                OnPropertyChanged("Time2HalfMax");
            }
        }
        private double m_dTime2Peak = -1;
        public double Time2Peak
        {
            get { return m_dTime2Peak; }
            set
            {
                m_dTime2Peak = value;
                OnPropertyChanged("Time2Peak");
            }
        }
        private double m_dTimeHalf = -1;
        public double TimeHalf
        {
            get { return m_dTimeHalf; }
            set
            {
                m_dTimeHalf = value;
                OnPropertyChanged("TimeHalf");
            }
        }
        /// <summary>
        /// The default is 30; zero or negative values are accepted without checks.
        /// </summary>
        private double m_dTotalTimeInMins = 30;
        public double TotalTimeInMins
        {
            get { return m_dTotalTimeInMins; }
            set
            {
                m_dTotalTimeInMins = value;
                OnPropertyChanged("TotalTimeInMins");
            }
        }


        /// <summary>
        /// Starts null; the setter swaps the reference, so editing the current list in place raises
        /// no PropertyChanged.
        /// </summary>
        private List<double> m_listCounts = null;
        public List<double> ListCounts
        {
            get { return m_listCounts; }
            set
            {
                m_listCounts = value;
                OnPropertyChanged("ListCounts");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers are invoked only when at least one is subscribed; the CallerMemberName default
        /// is used only when a caller omits the name.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
