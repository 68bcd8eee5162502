/*
 * Holds the selection and display state that bound views read and write: detector, energy and
 * phase lists with their selected indices, the four ROI labels, a visibility flag and four ROI
 * toggle states. Every setter stores its value and then raises PropertyChanged with the property's
 * name. The setters do not compare old and new values, so assigning the same value still notifies.
 * uncheckAllROIButton clears the four toggles through their setters, which gives one notification
 * per toggle.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace SalivaryAnalysisCore
{
    public class SalivaryParams : INotifyPropertyChanged
    {

        /// <summary>
        /// Starts null; views bound to it see no items until a list is assigned.
        /// </summary>
        private List<int> m_listDetectors = null;

        /// <summary>
        /// The setter replaces the reference, so items added to or removed from the current list
        /// raise no PropertyChanged.
        /// </summary>
        public List<int> ListDetectors
        {
            get { return m_listDetectors; }
            set
            {
                m_listDetectors = value;
                // The name is passed explicitly, so it must match the property name exactly or
                // bound views miss the update.
                OnPropertyChanged("ListDetectors");
            }
        }
        /// <summary>
        /// The index is not checked against ListDetectors, so a value of 0 with a null or empty
        /// list points at nothing.
        /// </summary>
        private int m_nSelectedDectorIdx = 0;

        public int SelectedDectorIdx
        {
            get { return m_nSelectedDectorIdx; }
            set
            {
                m_nSelectedDectorIdx = value;
                OnPropertyChanged("SelectedDectorIdx");
            }
        }
        private List<int> m_listEnergy = null;
        public List<int> ListEnergy
        {
            get { return m_listEnergy; }
            set
            {
                m_listEnergy = value;
                OnPropertyChanged("ListEnergy");
            }
        }

        /// <summary>
        /// The same unchecked-index rule holds for the energy list.
        /// </summary>
        private int m_nSelectedEnergyIdx = 0;
        public int SelectedEnergyIdx
        {
            get { return m_nSelectedEnergyIdx; }
            set
            {
                m_nSelectedEnergyIdx = value;
                OnPropertyChanged("SelectedEnergyIdx");
            }
        }
        private List<int> m_listPhases = null;

        public List<int> ListPhases
        {
            get { return m_listPhases; }
            set
            {
                m_listPhases = value;
                OnPropertyChanged("ListPhases");
            }
        }

        /// <summary>
        /// The same unchecked-index rule holds for the phase list.
        /// </summary>
        private int m_nSelectedPhaseIdx = 0;
        public int SelectedPhaseIdx
        {
            get { return m_nSelectedPhaseIdx; }
            set
            {
                m_nSelectedPhaseIdx = value;
                OnPropertyChanged("SelectedPhaseIdx");
            }
        }

        /// <summary>
        /// The default label is the gland name shown before any caller changes it.
        /// </summary>
        private string m_strInterestedGland = "唾液腺";
        public string InterestedGland{
            get { return m_strInterestedGland; }
            set
            {
                m_strInterestedGland = value;
                OnPropertyChanged("InterestedGland");
            }
        }
        /// <summary>
        /// The four ROI names default to "L", "R", "BK" and "R-BK", and any string, including empty
        /// or null, is accepted.
        /// </summary>
        private string m_strLeftROIName = "L";
        public string LeftROIName
        {
            get { return m_strLeftROIName; }
            set
            {
                m_strLeftROIName = value;
                OnPropertyChanged("LeftROIName");
            }
        }
        private string m_strRightROIName = "R";
        public string RightROIName {
            get { return m_strRightROIName; }
            set
            {
                m_strRightROIName = value;
                OnPropertyChanged("RightROIName");
            }
        }

        private string m_strLeftBKROIName = "BK";

        public string LeftBKROIName
        {
            get { return m_strLeftBKROIName; }
            set
            {
                m_strLeftBKROIName = value;
                OnPropertyChanged("LeftBKROIName");
            }
        }

        private string m_strRightBKROIName = "R-BK";

        public string RightBKROIName
        {
            get { return m_strRightBKROIName; }
            set
            {
                m_strRightBKROIName = value;
                OnPropertyChanged("RightBKROIName");
            }
        }
        /// <summary>
        /// Hidden keeps the element's layout space in WPF, unlike Collapsed.
        /// </summary>
        private Visibility m_eVisiable = Visibility.Hidden;
        public Visibility Visiable
        {
            get { return m_eVisiable; }
            set
            {
                m_eVisiable = value;
                OnPropertyChanged("Visiable");
            }
        }

        /// <summary>
        /// Each checked flag starts false; the setter raises its notification even when the flag is
        /// already false.
        /// </summary>
        private bool m_bLChecked = false;
        public bool LChecked
        {
            get { return m_bLChecked; }
            set
            {
                m_bLChecked = value;
                OnPropertyChanged("LChecked");
            }
        }

        private bool m_bRChecked = false;
        public bool RChecked
        {
            get { return m_bRChecked; }
            set
            {
                m_bRChecked = value;
                OnPropertyChanged("RChecked");
            }
        }

        private bool m_bLBKChecked = false;
        public bool LBKChecked
        {
            get { return m_bLBKChecked; }
            set
            {
                m_bLBKChecked = value;
                OnPropertyChanged("LBKChecked");
            }
        }

        private bool m_bRBKChecked = false;
        public bool RBKChecked
        {
            get { return m_bRBKChecked; }
            set
            {
                m_bRBKChecked = value;
                OnPropertyChanged("RBKChecked");
            }
        }

        /// <summary>
        /// The flags are cleared through their setters rather than their fields, so each bound
        /// toggle gets its own change event and four events fire in this order.
        /// </summary>
        public void uncheckAllROIButton()
        {
            RChecked = false;
            LChecked = false;
            LBKChecked = false;
            RBKChecked = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;




        /// <summary>
        /// Handlers are invoked only when at least one is subscribed; the CallerMemberName default
        /// applies only when a setter omits the name.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
