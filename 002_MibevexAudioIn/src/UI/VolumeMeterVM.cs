/*
 * View model for a volume meter fed by a SilenceDetectionFilter's decibel updates. Between Start
 * and Stop, a background thread moves CurrentVolume toward the latest decibel value in timed
 * steps, clamped to 0–100, and copies the filter's silence state. The threshold and auto-adjust
 * properties pass through to the filter and read as 0 and false before a source is set. Without a
 * source, the loop drives the volume toward 0. Stop ends the loop and waits for the thread, which
 * then shows the inactive volume. PropertyChanged is raised on whichever thread sets a property,
 * including the update thread.
 */
using Mibevex.AudioIn.Silence_Detection;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Mibevex.AudioIn.UI
{
    public class VolumeMeterVM : INotifyPropertyChanged
    {
        private float _CurrentVolume;
        public float CurrentVolume
        {
            get { return _CurrentVolume; }
            set
            {
                if (_CurrentVolume != value)
                {
                    _CurrentVolume = value;
                    FirePropertyChangedEvent("CurrentVolume");
                }
            }
        }


        private bool _IsInSilence;
        public bool IsInSilence
        {
            get { return _IsInSilence; }
            set
            {
                if (_IsInSilence != value)
                {
                    _IsInSilence = value;
                    FirePropertyChangedEvent("IsInSilence");
                }
            }
        }


        /// <summary>
        /// The number of milliseconds the update loop sleeps each pass, and also the scale of each
        /// step toward the target.
        /// </summary>
        private int _UpdateSpeed = 80;
        public int UpdateSpeed
        {
            get { return _UpdateSpeed; }
            set
            {
                if (_UpdateSpeed != value)
                {
                    _UpdateSpeed = value;
                    FirePropertyChangedEvent("UpdateSpeed");
                }
            }
        }

        /// <summary>
        /// Set only by Start and Stop. The update loop keeps running as long as this is true.
        /// </summary>
        private bool _IsUpdatingVolume;
        public bool IsUpdatingVolume
        {
            get { return _IsUpdatingVolume; }
            private set
            {
                if (_IsUpdatingVolume != value)
                {
                    _IsUpdatingVolume = value;
                    FirePropertyChangedEvent("IsUpdatingVolume");
                }
            }
        }

        public double SilenceDetectionTreashold
        {
            get
            {
                if (silenceDetectionFilter == null)
                {
                    return 0.0;
                }
                return silenceDetectionFilter.SilenceThreashold;
            }
            set
            {
                // If no filter is set, a new value is silently dropped.
                if (silenceDetectionFilter != null && silenceDetectionFilter.SilenceThreashold != value)
                {
                    silenceDetectionFilter.SetSilenceThreashold(value);
                    FirePropertyChangedEvent("SilenceDetectionTreashold");
                }
            }
        }

        public bool EnableAutoAdjustSilenceThreashold
        {
            get
            {
                if (silenceDetectionFilter == null)
                {
                    return false;
                }
                return silenceDetectionFilter.EnableAutoAdjustSilenceThreashold;
            }
            set
            {
                if (silenceDetectionFilter != null && silenceDetectionFilter.EnableAutoAdjustSilenceThreashold != value)
                {
                    silenceDetectionFilter.EnableAutoAdjustSilenceThreashold = value;
                    FirePropertyChangedEvent("EnableAutoAdjustSilenceThreashold");
                }
            }
        }
        

        private SilenceDetectionFilter silenceDetectionFilter = null;
        private Thread volumeMeterUpdateThread;

        private int inactiveVolume = 0;
        /// <summary>
        /// Written by the filter's DecibelUpdate handler on the thread that raises it. Read by the
        /// update thread on its next pass.
        /// </summary>
        private double currentDecibel = 0;

        public event PropertyChangedEventHandler PropertyChanged;
        public VolumeMeterVM()
        {

        }

        public void SetVolumeMeterSource(IMicrophone audioIn)
        {
            SetVolumeMeterSource(audioIn.SilenceDetection);
        }

        public void SetVolumeMeterSource(SilenceDetectionFilter silenceDetectionFilter)
        {
            // Detaching both handlers from the previous filter stops a replaced filter from still
            // pushing decibels into this view model.
            if (this.silenceDetectionFilter != null)
            {
                this.silenceDetectionFilter.DecibelUpdate -= this.silenceDetectionFilter_DecibelUpdate;
            }
            if (this.silenceDetectionFilter != null)
            {
                this.silenceDetectionFilter.EnableAutoAdjustSilenceThreasholdChanged -= silenceDetectionFilter_EnableAutoAdjustSilenceThreasholdChanged;
            }
            this.silenceDetectionFilter = silenceDetectionFilter;
            silenceDetectionFilter.EnableAutoAdjustSilenceThreasholdChanged += silenceDetectionFilter_EnableAutoAdjustSilenceThreasholdChanged;
            silenceDetectionFilter.DecibelUpdate += this.silenceDetectionFilter_DecibelUpdate;

            // Lets bindings reread the auto-adjust flag from the newly attached filter.
            FirePropertyChangedEvent("EnableAutoAdjustSilenceThreashold");
        }

        private void silenceDetectionFilter_EnableAutoAdjustSilenceThreasholdChanged(object sender, bool e)
        {
            FirePropertyChangedEvent("EnableAutoAdjustSilenceThreashold");
        }

        private void silenceDetectionFilter_DecibelUpdate(object sender, double e)
        {
            this.currentDecibel = e;
        }

        public void SetInactiveVolume(int inactiveVolume)
        {
            this.inactiveVolume = inactiveVolume;

            // While the loop runs, the new value is not shown yet. The loop applies it as it
            // exits.
            if (!IsUpdatingVolume)
            {
                CurrentVolume = this.inactiveVolume;
            }
        }

        public void Start()
        {
            IsUpdatingVolume = true;
            volumeMeterUpdateThread = new Thread(() =>
            {
                // A rise is scaled 2.5 times harder than a fall, so the meter climbs fast and
                // decays slowly.
                float decayFactor = 10;
                float gainFactor = 25;
                while (IsUpdatingVolume)
                {
                    float actualSignalStrength = 0;
                    if (silenceDetectionFilter != null)
                    {
                        actualSignalStrength = (float)this.currentDecibel;
                        IsInSilence = silenceDetectionFilter.IsInSilence();
                        // With auto-adjust on, the filter may move the threshold itself, so
                        // bindings are told to reread it on every pass.
                        if (EnableAutoAdjustSilenceThreashold)
                        {
                            FirePropertyChangedEvent("SilenceDetectionTreashold");
                        }
                    }
                    float volumeDiffrence = actualSignalStrength - CurrentVolume;
                    if (volumeDiffrence != 0)
                    {
                        // Step size is the gap times UpdateSpeed/1000, then times the rise or fall
                        // factor. With UpdateSpeed at 80, a fall from 60 toward 20 moves by -40 ×
                        // 0.08 × 10 = -32, giving 28. A rise from 20 toward 30 moves by 10 × 0.08
                        // × 25 = 20, giving 40.
                        float changeAmmount = volumeDiffrence * ((float)UpdateSpeed / 1000);

                        // Change rate of change, so decay is slow and rise is fast
                        if (actualSignalStrength >= CurrentVolume)
                        {
                            changeAmmount *= gainFactor;
                        }
                        else
                        {
                            changeAmmount *= decayFactor;
                        }

                        // Keeps CurrentVolume within 0 to 100 whatever the step.
                        if (CurrentVolume + changeAmmount > 100)
                        {
                            CurrentVolume = 100;
                        }
                        else if (CurrentVolume + changeAmmount < 0)
                        {
                            CurrentVolume = 0;
                        }
                        else
                        {
                            CurrentVolume += changeAmmount;
                        }
                    }

                    Thread.Sleep(UpdateSpeed);
                }
                // Runs once the loop sees IsUpdatingVolume as false. It puts the meter back to the
                // value given to SetInactiveVolume.
                CurrentVolume = inactiveVolume;
            });
            // A background thread does not keep the process alive if Stop is never called.
            volumeMeterUpdateThread.IsBackground = true;
            volumeMeterUpdateThread.Start();
        }

        public void Stop()
        {
            IsUpdatingVolume = false;
            if (volumeMeterUpdateThread != null)
            {
                // Waits until the loop has exited and applied the inactive volume.
                volumeMeterUpdateThread.Join(); 
            }
        }
        /// <summary>
        /// Handlers run synchronously on the calling thread.
        /// </summary>
        private void FirePropertyChangedEvent(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(property);
                PropertyChanged(this, e);
            }
        }
    }
}
