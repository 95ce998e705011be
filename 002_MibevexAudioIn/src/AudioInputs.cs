/*
 * Lists the machine's wave-in capture devices and picks one of them by name. GetAudioInputs walks
 * every wave-in device index, reads its capabilities and pairs it with names found among the
 * active Core Audio capture endpoints, producing AudioInput snapshots. The static selectors then
 * search such a list, either by first position or by a case-insensitive substring of the friendly
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace Mibevex.AudioIn
{
    /// <summary>
    /// Read-only view of one capture device; the number is the wave-in index it was listed under.
    /// </summary>
    public class AudioInput
    {
        NAudio.Wave.WaveInCapabilities inputDevice;
        int inputDeviceNumber;
        string friendlyName;
        string deviceFriendlyName;

        /// <summary>
        /// Lets subclasses override the virtual members without a capabilities record.
        /// </summary>
        protected AudioInput() { }

        internal AudioInput(NAudio.Wave.WaveInCapabilities inputDevice, string friendlyName, string deviceFriendlyName, int inputDeviceNumber)
        {
            this.inputDevice = inputDevice;
            this.inputDeviceNumber = inputDeviceNumber;
            this.friendlyName = friendlyName;
            this.deviceFriendlyName = deviceFriendlyName;
        }

        public virtual int Channels => inputDevice.Channels;
        public virtual Guid ManufacturerGuid => inputDevice.ManufacturerGuid;
        public virtual Guid NameGuid => inputDevice.NameGuid;
        public virtual Guid ProductGuid => inputDevice.ProductGuid;
        public virtual string ProductName => inputDevice.ProductName;
        public virtual string FriendlyName => friendlyName;
        public virtual string DeviceFriendlyName => deviceFriendlyName;
        public virtual int InputDeviceNumber => inputDeviceNumber;
    }


    public class AudioInputs
    {

        public static int DeviceCount()
        {
            return WaveIn.DeviceCount;
        }
        /// <summary>
        /// Device indices run from 0 to DeviceCount-1, so the list order follows the wave-in
        /// numbering; with no devices the list is empty.
        /// </summary>
        public static IEnumerable<AudioInput> GetAudioInputs()
        {
            var inputs = new List<AudioInput>();
            var deviceCount = WaveIn.DeviceCount;
            for (int i = 0; i < deviceCount; i++)
            {
                var capabilities = WaveIn.GetCapabilities(i);
                string friendlyName = GetFriendlyName(capabilities);
                string deviceFriendlyName = GetDeviceFriendlyName(capabilities);

                inputs.Add(new AudioInput(capabilities, friendlyName, deviceFriendlyName, i));
            }

            return inputs;
        }

        /// <summary>
        /// Takes the first active capture endpoint whose friendly name contains the wave-in product
        /// name, so a product name of "Microphone (USB" matches "Microphone (USB Audio)"; with no
        /// match the product name itself is returned.
        /// </summary>
        private static string GetFriendlyName(WaveInCapabilities capability)
        {
            // Each call builds a new enumerator and queries the endpoints again, so one listing
            // queries them twice per device.
            var devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
            foreach (var item in devices)
            {
                if (item.FriendlyName.Contains(capability.ProductName))
                {
                    return item.FriendlyName;
                }
            }

            return capability.ProductName;
        }
        /// <summary>
        /// Same match as GetFriendlyName, but returns the endpoint's device-level name.
        /// </summary>
        private static string GetDeviceFriendlyName(WaveInCapabilities capability)
        {
            var devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
            foreach (var item in devices)
            {
                if (item.FriendlyName.Contains(capability.ProductName))
                {
                    return item.DeviceFriendlyName;
                }
            }

            return capability.ProductName;
        }

        /// <summary>
        /// Get the default audio input, typically the default mic.
        /// </summary>
        public static AudioInput GetDefaultAudioInput(IEnumerable<AudioInput> audioInputs)
        {
            // First throws InvalidOperationException when the list is empty.
            return audioInputs.First();
        }

        /// <summary>
        /// Gets the recommanded audio input. If the recommanded audio input isn't connected,
        /// the method will throw an exception.
        /// Consider using IsRecommandedAudioInputConnected(...) to validate at runtime.
        /// </summary>
        public static AudioInput GetRecommandedAudioInput(IEnumerable<AudioInput> audioInputs, string recommendedMicrophoneName)
        {
            // Both sides are lowercased, so "usb mic" matches a device named "USB Mic (2)"; the
            // first match in list order wins.
            foreach (var input in audioInputs)
            {
                if (input.FriendlyName.ToLower().Contains(recommendedMicrophoneName.ToLower()))
                {
                    return input;
                }
            }

            throw new Exception("The recommanded audio input is not connected. Consider using IsRecommandedAudioInputConnected(...) to validate if the audio input is connected.");
        }
        /// <summary>
        /// Returns a boolean indicating whether the recommanded audio input IS CONNECTED.
        /// </summary>
        public static bool IsRecommandedAudioInputConnected(IEnumerable<AudioInput> audioInputs, string recommendedMicrophoneName)
        {
            // Uses the same test as GetRecommandedAudioInput, so a true result means that method
            // will return rather than throw for the same arguments.
            foreach (var input in audioInputs)
            {
                if (input.FriendlyName.ToLower().Contains(recommendedMicrophoneName.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
