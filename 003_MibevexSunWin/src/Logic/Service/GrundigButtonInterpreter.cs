namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// Turns the events of a Grundig recording device into recognition start and stop commands.
    ///
    /// The record button is a push button in most layouts, so its clicks are interpreted. The
    /// International layout has a slide switch instead: its record position is a latched
    /// state that keeps delivering the same value, so that it cannot toggle recognition.
    /// </summary>
    public sealed class GrundigButtonInterpreter
    {
        // The raw microphone status of the buttons.
        public const int MicStatStop = 128;
        public const int MicStatRewind = 129;
        public const int MicStatForward = 130;
        public const int MicStatPlay = 131;
        public const int MicStatRec = 134;
        public const int MicStatRecPlayStop = 155;

        // The raw click type of the buttons.
        public const int ClickTypeClick = 0;
        public const int ClickTypeButtonDown = 3;
        public const int ClickTypeButtonUp = 4;

        /// <summary>
        /// Null means no position has been seen since construction or Reset. The first record
        /// position then counts as entering it.
        /// </summary>
        private int? lastSlideSwitchPosition;

        /// <summary>
        /// Discards the latched slide switch state, for example after the driver has been
        /// restarted and delivers the current positions again.
        /// </summary>
        public void Reset()
        {
            lastSlideSwitchPosition = null;
        }

        /// <summary>
        /// Determines whether an event takes the recording state between on and off.
        ///
        /// In the International layout the slide switch positions follow the latching logic.
        /// Otherwise the record button toggles on its release, or, with push-to-talk, starts
        /// recognition on button down and stops it on button up.
        /// </summary>
        public bool ShouldToggle(GrundigDeviceLayout layout, int micStat, int clickType, bool isRecognizerRunning, bool pushToTalk)
        {
            // In the International layout this branch comes first. A record position there
            // therefore never reaches the push-button logic, which also excludes it in
            // IsRecordButton.
            if (layout == GrundigDeviceLayout.InternationalSlideSwitch && IsSlideSwitchPosition(micStat))
            {
                return HandleSlideSwitchPosition(micStat, clickType, isRecognizerRunning);
            }

            return IsRecordButton(layout, micStat) && HandleRecordButton(clickType, isRecognizerRunning, pushToTalk);
        }

        private static bool IsSlideSwitchPosition(int micStat) =>
            micStat is MicStatStop or MicStatRewind or MicStatForward or MicStatPlay or MicStatRec;

        private static bool IsRecordButton(GrundigDeviceLayout layout, int micStat) =>
            micStat == MicStatRecPlayStop
            || (micStat == MicStatRec && layout != GrundigDeviceLayout.InternationalSlideSwitch);

        private static bool HandleRecordButton(int clickType, bool isRecognizerRunning, bool pushToTalk)
        {
            if (pushToTalk)
            {
                // Each edge is tied to the running state. A repeated button down cannot stop
                // recognition, and a button up cannot start it.
                return (clickType == ClickTypeButtonDown && !isRecognizerRunning)
                    || (clickType == ClickTypeButtonUp && isRecognizerRunning);
            }

            // Without push-to-talk, only the release toggles. Button down and plain clicks are
            // ignored, so one press toggles exactly once.
            return clickType == ClickTypeButtonUp;
        }

        /// <summary>
        /// The slide switch has no click event, so the transitions of its position decide: the
        /// record position starts recognition and every other position stops it. A position that
        /// is reported again only confirms that state.
        /// </summary>
        private bool HandleSlideSwitchPosition(int position, int clickType, bool isRecognizerRunning)
        {
            switch (clickType)
            {
                case ClickTypeClick:
                case ClickTypeButtonDown:
                    // Read before the position is overwritten, because the decision depends on the
                    // previous position.
                    var wasRecording = lastSlideSwitchPosition == MicStatRec;
                    lastSlideSwitchPosition = position;

                    if (position == MicStatRec)
                    {
                        // Only entering the record position starts recognition, unless it already runs.
                        return !wasRecording && !isRecognizerRunning;
                    }

                    // Left the record position: only a running recording stops, so that another
                    // switch position isn't mistaken for the Stop command.
                    return wasRecording && isRecognizerRunning;

                // Button up and other click types neither change the latched position nor toggle.
                default:
                    return false;
            }
        }
    }
}
