/*
 * Holds one diagnostic step's message, status and repair-progress numbers so a view can bind to
 * them. Each setter stores the value and then raises a change notification through the base class
 * under the property's name, even if the value is unchanged.
 */
using HP.SupportFramework.UI.ViewModel;

namespace NorlaFen.Models
{
    public class DiagStep: ViewModelBase
    {
        private string _displayMember;
        private DiagStatus _status;
        private bool _IsRepair;
        private int _RepairDuration;
        private int _CurrentRepairInterval;
        /// <summary>
        /// Message and status go straight into their fields without notifications, while IsRepair
        /// and RepairDuration go through their setters. CurrentRepairInterval is not set here, so
        /// it starts at 0.
        /// </summary>
        public DiagStep(string message,DiagStatus statusType,bool isRepairing = false, int duration = 0)
        {
            _displayMember = message;
            _status = statusType;
            IsRepair = isRepairing;
            RepairDuration = duration;
        }


        public string DisplayMember
        {
            get { return _displayMember; }
            set
            {
                _displayMember = value;
                // The name string must match the property name exactly, or bound views will miss
                // the update.
                base.OnPropertyChanged("DisplayMember");
            }
        }

        public DiagStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                base.OnPropertyChanged("Status");
            }
        }
        public bool IsRepair
        {
            get { return _IsRepair; }
            set
            {
                _IsRepair = value;
                base.OnPropertyChanged("IsRepair");
            }
        }

        public int RepairDuration
        {
            get { return _RepairDuration; }
            set
            {
                _RepairDuration = value;
                base.OnPropertyChanged("RepairDuration");
            }
        }

        public int CurrentRepairInterval
        {
            get { return _CurrentRepairInterval; }
            set
            {
                _CurrentRepairInterval = value;
                base.OnPropertyChanged("CurrentRepairInterval");
            }
        }
    }
}
