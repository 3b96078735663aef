using System;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// One step of the automatic break deduction: from a daily working time of azVon to azBis
    /// hours, pausenabzug hours of break are deducted, valid from gueltigVon. Each value records
    /// when it is changed, so that only changed steps are saved.
    /// </summary>
    public class PausenabzugDefinition
    {
        private double? _azVon;
        private double? _azBis;
        private double _pausenabzug;
        private DateTime _gueltigVon;

        public long id { get; set; }

        public double? azVon
        {
            get { return _azVon; }
            set
            {
                if (_azVon != value)
                {
                    isChanged_azVon = true;
                }
                _azVon = value;
            }
        }

        public double? azBis
        {
            get { return _azBis; }
            set
            {
                if (_azBis != value)
                {
                    isChanged_azBis = true;
                }
                _azBis = value;
            }
        }

        public double pausenabzug
        {
            get { return _pausenabzug; }
            set
            {
                if (_pausenabzug != value)
                {
                    isChanged_pausenabzug = true;
                }
                _pausenabzug = value;
            }
        }

        public DateTime gueltigVon
        {
            get { return _gueltigVon; }
            set
            {
                if (_gueltigVon != value)
                {
                    isChanged_gueltigVon = true;
                }
                _gueltigVon = value;
            }
        }

        /// <summary>
        /// The deduction of the step read before this one (0 for the first).
        /// </summary>
        public double pausenabzugStufeVorher { get; set; }

        public bool isChanged_azVon { get; set; }

        public bool isChanged_azBis { get; set; }

        public bool isChanged_pausenabzug { get; set; }

        public bool isChanged_gueltigVon { get; set; }

        public bool IsChanged
        {
            get { return isChanged_azVon || isChanged_azBis || isChanged_pausenabzug || isChanged_gueltigVon; }
        }
    }
}
