/*
 * Replaces quiet stretches in a stream of 16-bit mono PCM with zeros while letting sound and its
 * surroundings through. FilterAudio cuts each call's audio into pieces no longer than one buffer
 * and passes them in order to ProcessAudio, which fills a ring of three equal buffers. Whenever a
 * buffer fills, its high-pass filtered energy is compared with levels derived from
 * SilenceThreashold, and the ring decides whether to emit buffered audio or zeros. Output
 * therefore lags input, and its length per call varies, down to zero. Buffers and thresholds
 * persist across calls, so audio must arrive in stream order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.AudioIn.Silence_Detection
{
    public class SilenceDetectionFilter
    {
        public event InSilenceChangedEventHandler InSilenceChanged;
        public event EventHandler<double> DecibelUpdate;
        /// <summary>
        /// Raised from the property setter only when the flag actually changes; the constructor's
        /// assignment happens before anyone can subscribe.
        /// </summary>
        public event EventHandler<bool> EnableAutoAdjustSilenceThreasholdChanged;

        private bool _EnableAutoAdjustSilenceThreashold = false;
        /// <summary>
        /// Bliver sat til true som default. Hvis true vil SilenceThreashold blive sat indentil konversationen i en pause lyder. se <seealso cref="DecibelUpdate"/>
        /// </summary>
        public bool EnableAutoAdjustSilenceThreashold
        {
            get { return _EnableAutoAdjustSilenceThreashold; }
            set
            {
                if (_EnableAutoAdjustSilenceThreashold != value)
                {
                    _EnableAutoAdjustSilenceThreashold = value;
                    if (EnableAutoAdjustSilenceThreasholdChanged != null)
                        EnableAutoAdjustSilenceThreasholdChanged(this, _EnableAutoAdjustSilenceThreashold);
                }
            }
        }
        /// <summary>
        /// Hvis et 16-bit PCM lydklip (lyd samples) har et volumen mindre end SilenceThreashold vil det blive fjernet.
        /// Dette er igennemsnitslydstyrkenoriginal i et lyd klip.
        /// </summary>
        public double SilenceThreashold { get; private set; }
        /// <summary>
        /// The running average that the automatic adjustment updates. SilenceThreashold is copied
        /// from it after each step, while SetSilenceThreashold resets both.
        /// </summary>
        private double AutomatedSilenceThreashold { get; set; }


        /// <summary>
        /// These are hysteresis levels on the same power scale as bufferEffect. A buffer counts as
        /// silent at or below SilenceStartLevel, as sound at or above SilenceEndLevel, and keeps
        /// its previous state in between. For a 30 dB threshold they are round(10^2.7)=501 and
        /// round(10^3.3)=1995.
        /// </summary>
        private double SilenceStartLevel;
        private double SilenceEndLevel;
        /// <summary>
        /// The byte length of each ring buffer, and also the largest piece FilterAudio hands to
        /// ProcessAudio.
        /// </summary>
        private int bufferSize;

        private FilterCoefficients Coefficients;

        private List<SilenceDetectionBuffer> SilenceDetectionBuffers;

        /// <summary>
        /// Index of the ring buffer being filled; NextIndex of it is the oldest buffer.
        /// </summary>
        private int currentBuffer;

        private bool _isInSilence;
        /// <summary>
        /// Raises InSilenceChanged only on an actual change. The flag starts false while every
        /// buffer starts silent, so the first completed buffer that leaves the whole ring silent
        /// raises the event.
        /// </summary>
        private bool isInSilence
        {
            get { return _isInSilence; }
            set
            {
                if (_isInSilence != value)
                {
                    _isInSilence = value;
                    if (InSilenceChanged != null)
                        InSilenceChanged(_isInSilence);
                }
            }
        }
        /// <summary>
        /// Event der bliver Raised når klassen detekter stille. Senderen er erstattet med denne klasse, da Mibevex forventer dette.
        /// </summary>
        /// <param name="InSilence"></param>
        public delegate void InSilenceChangedEventHandler(bool InSilence);

        /// <summary>
        /// Constructor til Silence Detection Filter klasse
        /// </summary>
        /// <param name="Frequency">Er en af følgende: 
        /// 8kHz, 11.025kHz, 16kHz, 22.05kHz, 32kHz, 44.1kHz, 64kHz, 88.2kHz, and 176.4kHz</param>
        /// <param name="trailingSilence">Lydklippene bliver forøget i slutning med stilhed tom angivet antal millisekunder</param>
        /// <param name="silenceThreashold">Et klip med mindre lydstyrke end silenceThreashold vil blive fjernet.
        /// Dette er igennemsnitslydstyrkenoriginal i et lyd clip.</param>
        public SilenceDetectionFilter(int Frequency, int trailingSilence, int silenceThreashold)
            :this(GetFrequency(Frequency), trailingSilence, silenceThreashold)
        {
        }

        /// <summary>
        /// Ring size. The field initializer runs before the constructor body, so the loop below
        /// sees 3.
        /// </summary>
        int numberOfBuffers = 3;
        public SilenceDetectionFilter(SupportedFrequency kHz, int trailingSilence, int silenceThreashold)
        {
            EnableAutoAdjustSilenceThreashold = true;

            SilenceThreashold = silenceThreashold;
            AutomatedSilenceThreashold = silenceThreashold;
            SilenceStartLevel = dB2value(SilenceThreashold - 3);
            SilenceEndLevel = dB2value(SilenceThreashold + 3);
            bufferSize = CalculateBufferSize(kHz, trailingSilence);

            SilenceDetectionBuffers = new List<SilenceDetectionBuffer>();
            // Every buffer starts marked silent and already returned, so no stale content is ever
            // emitted. Only the first buffer to be filled is marked unreturned.
            for (int i = 0; i < numberOfBuffers; i++)
            {
                SilenceDetectionBuffer AsSilence = new SilenceDetectionBuffer();
                AsSilence.Buffer = new byte[bufferSize];
                AsSilence.BufferFillIndex = 0;
                AsSilence.IsBufferInSilence = true;
                AsSilence.HaveBeenReturned = true;
                SilenceDetectionBuffers.Add(AsSilence);
            }
            currentBuffer = 0;
            SilenceDetectionBuffers[currentBuffer].HaveBeenReturned = false;

            Coefficients = GetCoefficients(kHz);
        }

        /// <summary>
        /// Silence threashold kan aendres under brug
        /// </summary>
        /// <param name="silenceThreashold">
        /// Et klip med mindre lydstyrke end silenceThreashold vil blive fjernet.
        /// Dette er igennemsnitslydstyrkenoriginal i et lyd clip.</param>
        public void SetSilenceThreashold(double silenceThreashold)
        {
            // Resetting AutomatedSilenceThreashold as well makes later automatic steps start from
            // the new value instead of pulling back toward the old average.
            UpdateAutomaticSilenceThreashold(silenceThreashold);
            AutomatedSilenceThreashold = silenceThreashold;
        }

        private void UpdateAutomaticSilenceThreashold(double silenceThreashold)
        {
            SilenceThreashold = silenceThreashold;
            SilenceStartLevel = dB2value(SilenceThreashold - 3);
            SilenceEndLevel = dB2value(SilenceThreashold + 3);
        }

        /// <summary>
        /// Indikerer om klassen detekter stille
        /// </summary>
        public bool IsInSilence()
        {
            return isInSilence;
        }

        /// <summary>
        /// Fjerner lav lydstyrke fra a nLyd klipp
        /// </summary>
        /// <param name="InputAudio">Original lyd klipp</param>
        /// <returns>Lyd klip med lav lydstyrke fjernet</returns>
        public byte[] FilterAudio(byte[] InputAudio)
        {
            // The loudness report, and with it the automatic threshold, runs only when
            // DecibelUpdate has a subscriber and the call carries more than 10 bytes.
            if (DecibelUpdate != null && InputAudio.Count() > 10)
            {
                double sum = 0;
                // Reads one sample per two bytes, so the input is expected to have an even length.
                for (int i = 0; i < InputAudio.Length; i += 2)
                {
                    double sample = BitConverter.ToInt16(InputAudio, i) / 32768.0;
                    sum += sample * sample;
                }
                // The floor keeps Log10 away from zero for silent input.
                if (sum < 0.0000000010)
                    sum = 0.0000000010;
                // The mean divides by the byte count, not the sample count. A full-scale constant
                // signal therefore gives an rms of sqrt(0.5)≈0.707 and 92.8+20·log10(0.707)≈89.8
                // dB, while 2000 zero bytes give sqrt(1e-9/2000)≈7.1e-7 and about -30.2 dB.
                double rms = Math.Sqrt(sum / InputAudio.Length);
                double db = 92.8 + 20 * Math.Log10(rms);
                DecibelUpdate(this, db);
                
                if (EnableAutoAdjustSilenceThreashold)
                {
                    // An exponential moving average with weight 1/35: each call keeps 34/35 of the
                    // old value and adds 1/35 of the new dB. Starting from 30 with db=65 it
                    // becomes 30-0.857+1.857=31.0, so the threshold needs dozens of calls to
                    // follow a change.
                    double length = 35;
                    AutomatedSilenceThreashold -= AutomatedSilenceThreashold / length;
                    AutomatedSilenceThreashold += db / length;

                    // Moves SilenceThreashold and both hysteresis levels to the new average.
                    UpdateAutomaticSilenceThreashold(AutomatedSilenceThreashold);
                }
            }

            //split audio in bufferSize
            List<byte[]> temp = new List<byte[]>();
            int tempIndex = 0;
            
            
            // Longer input is cut into bufferSize pieces so that ProcessAudio never crosses more
            // than one buffer boundary per piece. With bufferSize 11520 and 30000 input bytes, the
            // pieces are 11520, 11520 and 6960.
            if (InputAudio.Length > bufferSize)
            {
                byte[] buf = new byte[bufferSize];
                temp.Add(buf);
                for (int i = 0; i < InputAudio.Length; i++)
                {
                    if (i >= bufferSize * temp.Count)
                    {
                        buf = new byte[bufferSize];
                        tempIndex = 0;
                        temp.Add(buf);
                    }
                    buf[tempIndex] = InputAudio[i];
                    tempIndex++;
                }
                
                //make sure the buffer doesn't contain padding 0's.
                if (tempIndex != 0)
                {
                    // tempIndex is the number of bytes written into the last piece. Copying that
                    // many into a right-sized array drops the unused tail.
                    buf = new byte[tempIndex];
                    for (int i = 0; i < tempIndex; i++)
                    {
                        buf[i] = (temp[temp.Count - 1])[i];
                    }
                    temp[temp.Count - 1] = buf;
                }
            }
            else
            {
                temp.Add(InputAudio);
            }
            //process each buffer
            for (int i = 0; i < temp.Count; i++)
            {
                temp[i] = ProcessAudio(temp[i]);
            }

            // Pieces returned by ProcessAudio may be empty or longer than their inputs, so the
            // result size is summed before they are concatenated in order.
            int totalLength = 0;
            for (int i = 0; i < temp.Count; i++)
            {
                totalLength += temp[i].Length;
            }

            tempIndex = 0;
            byte[] returnValue = new byte[totalLength];
            //build return byte[]
            for (int i = 0; i < temp.Count; i++)
            {
                for (int k = 0; k < temp[i].Length; k++)
                {
                    returnValue[tempIndex] = temp[i][k];
                    tempIndex++;
                }
            }

            return returnValue;
        }

        private byte[] ProcessAudio(byte[] audio)
        {
            // Relies on this invariant: audio is at most bufferSize bytes and buf is never full on
            // entry, so one fill cycle is enough and the leftover fits into the next buffer.
            SilenceDetectionBuffer buf = SilenceDetectionBuffers[currentBuffer];

            byte[] returnValue;

            // The comparison is strictly less-than, so a piece that exactly fills the buffer takes
            // the else branch and is classified immediately.
            if (buf.BufferFillIndex +audio.Length < buf.Buffer.Length)
            {
                //if buffer can contain the audio, fill audio into buffer and return empty byte[]
                for (int i = 0; i < audio.Length; i++)
                {
                    buf.Buffer[buf.BufferFillIndex + i] = audio[i];
                }

                buf.BufferFillIndex += audio.Length;

                returnValue = new byte[0];
            }
            else
            {
                //add audio to current buffer
                int placesUsed = 0;
                // placesUsed counts how many bytes of the piece fit into the current buffer; the
                // rest is carried into the next buffer further down.
                for (int i = 0; i < audio.Length; i++)
                {
                    if (buf.BufferFillIndex + i >= buf.Buffer.Length)
                    {
                        break;
                    }
                    buf.Buffer[buf.BufferFillIndex + i] = audio[i];
                    placesUsed++;
                }

                buf.BufferFillIndex = buf.Buffer.Length;

                //calculate db
                double db = bufferEffect(buf.Buffer, Coefficients);

                //classify buffer as silence or not
                if (db <= SilenceStartLevel)
                {
                    // Between the two levels the buffer keeps its previous classification, which
                    // damps flicker around the threshold.
                    buf.IsBufferInSilence = true;
                }
                else if (db >= SilenceEndLevel)
                {
                    buf.IsBufferInSilence = false;
                }

                //set is in silence
                bool newIsInSilence = true;

                // The filter counts as silent only when all three buffers are silent. A single
                // loud buffer therefore keeps audio flowing for the two buffers filled after it.
                foreach (var item in SilenceDetectionBuffers)
                {
                    if (!item.IsBufferInSilence)
                        newIsInSilence = false;
                }

                isInSilence = newIsInSilence;

                //return as many buffers as possible
                List<byte> temp = new List<byte>();
                // startIndex is the oldest buffer in the ring, the one that will be reused next.
                int startIndex = NextIndex(currentBuffer, SilenceDetectionBuffers);

                if (isInSilence)
                {
                    // In silence, only the oldest buffer is settled, as zeros of its length, so
                    // timing is kept while its content is dropped. The buffer just filled stays
                    // unreturned and can still come out as real audio if sound arrives within the
                    // next two fills.
                    if (!SilenceDetectionBuffers[startIndex].HaveBeenReturned)
                    {
                        for (int i = 0; i < SilenceDetectionBuffers[startIndex].Buffer.Length; i++)
                        {
                            temp.Add(0);
                        }
                        SilenceDetectionBuffers[startIndex].HaveBeenReturned = true;
                    }
                }
                else
                {
                    //return all when not in silence
                    for (int i = 0; i < SilenceDetectionBuffers.Count; i++)
                    {
                        if (!SilenceDetectionBuffers[startIndex].HaveBeenReturned)
                        {
                            for (int j = 0; j < SilenceDetectionBuffers[startIndex].Buffer.Length; j++)
                            {
                                temp.Add(SilenceDetectionBuffers[startIndex].Buffer[j]);
                            }
                            SilenceDetectionBuffers[startIndex].HaveBeenReturned = true;
                        }
                        startIndex = NextIndex(startIndex, SilenceDetectionBuffers);
                    }
                }

                //setup the next buffer to place data in
                currentBuffer = NextIndex(currentBuffer, SilenceDetectionBuffers);
                // The next buffer is the oldest one, which both branches have marked as returned
                // by now, so recycling it with a fresh array loses no unreturned audio.
                buf = SilenceDetectionBuffers[currentBuffer];
                buf.BufferFillIndex = 0;
                buf.HaveBeenReturned = false;
                buf.Buffer = new byte[bufferSize];

                //copy the remaining audio in to the new buffer
                for (int i = placesUsed; i < audio.Length; i++)
                {
                    buf.Buffer[i - placesUsed] = audio[i];
                }
                // The leftover is always shorter than bufferSize, per the invariant above.
                buf.BufferFillIndex = audio.Length - placesUsed;

                returnValue = temp.ToArray();
            }

            return returnValue;
        }

        private int NextIndex(int index, List<SilenceDetectionBuffer> SilenceDetectionBuffers)
        {
            int temp = index + 1;
            if (temp >= SilenceDetectionBuffers.Count)
            {
                temp = 0;
            }

            return temp;
        }

        private int PreviousIndex(int index, List<SilenceDetectionBuffer> SilenceDetectionBuffers)
        {
            int temp = index - 1;
            if (temp < 0)
            {
                temp = SilenceDetectionBuffers.Count - 1;
            }

            return temp;
        }

        private double bufferEffect(byte[] Buffer, FilterCoefficients Coefficients)
        {
            // Mean filtered energy per byte, rounded to a whole number so it compares directly
            // with the rounded levels from dB2value.
            return Math.Round(sumSquareHighPassFilter(Buffer, Coefficients) / Buffer.Length);
        }

        /// <summary>
        /// Runs a second-order recursive filter over the buffer, starting from zero state on every
        /// call, and sums the squared output of a 1, -2, 1 difference stage.
        /// </summary>
        private double sumSquareHighPassFilter(byte[] Buffer, FilterCoefficients Coefficients)
        {
            double sumSquare = 0.0;

            double prevOut1 = 0.0;
            double prevOut2 = 0.0;
            double squareOut = 0.0;
            double output = 0.0;

            //2 bytes pr sample, at 16bits pr sample
            for (int x = 0; x < Buffer.Length / 2; x++)
            {
                // prevOut2 holds the previous filter output and prevOut1 the one before it. The
                // input is divided by gain, and the past outputs are fed back through b1 and b0.
                output = ((BitConverter.ToInt16(Buffer, x * 2)) / Coefficients.gain) + (Coefficients.b1 * prevOut2) + (Coefficients.b0 * prevOut1);
        	    // The second difference y[n-2] - 2·y[n-1] + y[n] of the recursive output, squared
        	    // before summing.
        	    squareOut = prevOut1 + (-2 * prevOut2) + output;
                squareOut = squareOut * squareOut;
                prevOut1 = prevOut2;
                prevOut2 = output;

                sumSquare += squareOut;
            }

            return sumSquare;
        }

        public FilterCoefficients GetCoefficients(SupportedFrequency kHz)
        {
            // A SupportedFrequency without a case leaves all three values at zero.
            double gain = 0.0;
            double b0 = 0.0;
            double b1 = 0.0;

            switch (kHz)
            {
                case SupportedFrequency.Pcm_8000_Hz:
                    gain = 1.061872079;
                    b0 = -0.8894073594;
                    b1 = 1.8775247223;
                    break;
                case SupportedFrequency.Pcm_11000_Hz:
                    gain = 1.044347089;
                    b0 = -0.9182638918;
                    b1 = 1.9118803611;
                    break;
                case SupportedFrequency.Pcm_11025_Hz:
                    gain = 1.044242631;
                    b0 = -0.9184413029;
                    b1 = 1.9120860893;
                    break;
                case SupportedFrequency.Pcm_16000_Hz:
                    gain = 1.030120574;
                    b0 = -0.9430487496;
                    b1 = 1.9399918388;
                    break;
                case SupportedFrequency.Pcm_22000_Hz:
                    gain = 1.021746704;
                    b0 = -0.9582471421;
                    b1 = 1.9566174564;
                    break;
                case SupportedFrequency.Pcm_22050_Hz:
                    gain = 1.021696435;
                    b0 = -0.9583397990;
                    b1 = 1.9567174182;
                    break;
                case SupportedFrequency.Pcm_32000_Hz:
                    gain = 1.014860209;
                    b0 = -0.9711024583;
                    b1 = 1.9703270754;
                    break;
                case SupportedFrequency.Pcm_44000_Hz:
                    gain = 1.010768034;
                    b0 = -0.9788992381;
                    b1 = 1.9784874859;
                    break;
                case SupportedFrequency.Pcm_44100_Hz:
                    gain = 1.010743380;
                    b0 = -0.9789465757;
                    b1 = 1.9785366789;
                    break;
                case SupportedFrequency.Pcm_48000_Hz:
                    gain = 1.009862689;
                    b0 = -0.9806404127;
                    b1 = 1.9802941205;
                    break;
                case SupportedFrequency.Pcm_64000_Hz:
                    gain = 1.007380520;
                    b0 = -0.9854447378;
                    b1 = 1.9852494740;

                    break;
                case SupportedFrequency.Pcm_88200_Hz:
                    gain = 1.005345643;
                    b0 = -0.9894170717;
                    b1 = 1.9893140532;
                    break;
                case SupportedFrequency.Pcm_176400_Hz:
                    gain = 1.002666329;
                    b0 = -0.9946944339;
                    b1 = 1.9946686108;
                    break;
                
            }

            return new FilterCoefficients(gain, b0, b1);
        }

        private double vorLevel2dB(double vor)
        {
            return (0.5 * vor + 30);
        }

        private double dB2value(double db)
        {
            // Converts dB to a power ratio, 10^(dB/10), rounded to an integer; 27 dB gives 501 and
            // 33 dB gives 1995.
            return Math.Round(Math.Pow(10, db / 10));
        }

        private int CalculateBufferSize(SupportedFrequency kHz, int frameMs)
        {
            // Integer arithmetic runs left to right, so the per-millisecond rate is truncated
            // first. An underlying value of 44100 gives 44, and with frameMs 360 the size is
            // 44·360/3·2 = 10560 bytes.
            int bufferSize = ((int)kHz / 1000 * frameMs / 3 * 2); //3ms pr buffer, 2 bytes pr sample
            if (bufferSize % 2 != 0) bufferSize++;
            return bufferSize;
        }

        /// <summary>
        /// Statisk method som konvetere fra fx: 48000 til <see cref="SupportedFrequency.Pcm_48000_Hz"/> 
        /// </summary>
        /// <param name="frequency">Format 16 bit PCM Mono</param>
        /// <returns>SupportedFrequency hvilket er et Enum med lydfrekvenser som usikkerhedfiltret kan arbejde med.
        /// Man kan angive i constructor metoden direkte eller via 3 bogstavs aktionsevne på enum typen</returns>
        public static SupportedFrequency GetFrequency(int frequency)
        {
            // Throws System.Exception for any rate not listed, which makes the int constructor
            // fail for such rates.
            switch (frequency)
            {
                case 8000: return SupportedFrequency.Pcm_8000_Hz;
                case 11000: return SupportedFrequency.Pcm_11000_Hz;
                case 11025: return SupportedFrequency.Pcm_11025_Hz;
                case 16000: return SupportedFrequency.Pcm_16000_Hz;
                case 22000: return SupportedFrequency.Pcm_22000_Hz;
                case 22050: return SupportedFrequency.Pcm_22050_Hz;
                case 32000: return SupportedFrequency.Pcm_32000_Hz;
                case 44000: return SupportedFrequency.Pcm_44000_Hz;
                case 44100: return SupportedFrequency.Pcm_44100_Hz;
                case 48000: return SupportedFrequency.Pcm_48000_Hz;
                case 64000: return SupportedFrequency.Pcm_64000_Hz;
                case 88200: return SupportedFrequency.Pcm_88200_Hz;
                case 176400: return SupportedFrequency.Pcm_176400_Hz;
                default:
                    throw new Exception("Silence Detection Filter does not support a frequency at  " + frequency + " hz.");
            }
        }

        public bool IsSupportingFrequency(int frequency)
        {
            // Accepts fewer rates than GetFrequency: 11000, 22000, 44000 and 48000 return false
            // here, although GetFrequency maps them.
            switch (frequency)
            {
                case 8000: return true;
                case 11025: return true;
                case 16000: return true;
                case 22050: return true;
                case 32000: return true;
                case 44100: return true;
                case 64000: return true;
                case 88200: return true;
                case 176400: return true;
                default:
                    return false;
            }
        }
    }
}
