/*
 * Holds the microphone and silence-detection settings and exposes three of them to a bound view
 * through a wrapping view model. Each MicrophoneSettings setter stores the value and raises
 * PropertyChanged only when the value differs, so assigning the current value notifies nobody. The
 * view model reads and writes straight through to the wrapped settings object. It re-raises every
 * change that object reports, so edits made directly on the settings also refresh the view.
 */
using System.ComponentModel;

namespace Mibevex.AudioIn.Settings
{
    public class MicrophoneSettings : INotifyPropertyChanged
    {
        private int _TrailingSilence;
        public int TrailingSilence
        {
            get { return _TrailingSilence; }
            set
            {
                if (_TrailingSilence != value)
                {
                    _TrailingSilence = value;
                    FirePropertyChangedEvent("TrailingSilence");
                }
            }
        }
        private int _SilenceThreashold;
        public int SilenceThreashold
        {
            get { return _SilenceThreashold; }
            set
            {
                if (_SilenceThreashold != value)
                {
                    _SilenceThreashold = value;
                    FirePropertyChangedEvent("SilenceThreashold");
                }
            }
        }
        private bool _EnableSilenceDetection;
        public bool EnableSilenceDetection
        {
            get { return _EnableSilenceDetection; }
            set
            {
                if (_EnableSilenceDetection != value)
                {
                    _EnableSilenceDetection = value;
                    FirePropertyChangedEvent("EnableSilenceDetection");
                }
            }
        }
        private bool _SaveAllAudio;
        public bool SaveAllAudio
        {
            get { return _SaveAllAudio; }
            set
            {
                if (_SaveAllAudio != value)
                {
                    _SaveAllAudio = value;
                    FirePropertyChangedEvent("SaveAllAudio");
                }
            }
        }
        private string _SaveAudioPath;
        public string SaveAudioPath
        {
            get { return _SaveAudioPath; }
            set
            {
                // Strings compare by value here, so assigning an equal but separate string raises
                // no event.
                if (_SaveAudioPath != value)
                {
                    _SaveAudioPath = value;
                    FirePropertyChangedEvent("SaveAudioPath");
                }
            }
        }
        private string _SaveAudioFile;
        public string SaveAudioFile
        {
            get { return _SaveAudioFile; }
            set
            {
                if (_SaveAudioFile != value)
                {
                    _SaveAudioFile = value;
                    FirePropertyChangedEvent("SaveAudioFile");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when no handler is attached.
        /// </summary>
        private void FirePropertyChangedEvent(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs eventarg = new PropertyChangedEventArgs(property);
                PropertyChanged(this, eventarg);
            }
        }
    }

    public class MicrophoneSettingsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped settings object. The view model keeps no copies of its values, so every read
        /// and write goes to this object.
        /// </summary>
        private MicrophoneSettings settings;

        public bool EnableSilenceDetection
        {
            get { return settings.EnableSilenceDetection; }
            set
            {
                // The change goes to the settings object first, and its PropertyChanged is
                // forwarded by settings_PropertyChanged. This setter then raises the same name
                // again, so listeners see two notifications for one edit.
                if (settings.EnableSilenceDetection != value)
                {
                    settings.EnableSilenceDetection = value;
                    FirePropertyChangedEvent("EnableSilenceDetection");
                }
            }
        }
        public int TrailingSilence
        {
            get { return settings.TrailingSilence; }
            set
            {
                if (settings.TrailingSilence != value)
                {
                    settings.TrailingSilence = value;
                    FirePropertyChangedEvent("TrailingSilence");
                }
            }
        }
        public int SilenceThreashold
        {
            get { return settings.SilenceThreashold; }
            set
            {
                if (settings.SilenceThreashold != value)
                {
                    settings.SilenceThreashold = value;
                    FirePropertyChangedEvent("SilenceThreashold");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void FirePropertyChangedEvent(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs eventarg = new PropertyChangedEventArgs(property);
                PropertyChanged(this, eventarg);
            }
        }

        public MicrophoneSettingsVM(MicrophoneSettings settings)
        {
            this.settings = settings;

            // This subscription gives the settings object a reference to this view model for as
            // long as the settings live.
            settings.PropertyChanged += new PropertyChangedEventHandler(settings_PropertyChanged);
        }

        void settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the property name unchanged, which works because both classes use the same
            // names for the shared properties. Names such as SaveAudioPath are forwarded too,
            // although the view model has no matching property.
            FirePropertyChangedEvent(e.PropertyName);
        }

        /// <summary>
        /// Goes through the view-model setters, so the new values reach the settings object and
        /// raise notifications. A value that already matches raises nothing, and
        /// EnableSilenceDetection is left as it is.
        /// </summary>
        internal void Reset()
        {
            SilenceThreashold = 30;

            TrailingSilence = 360;
        }
    }
}
