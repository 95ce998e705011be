/*
 * An AudioInput whose names and GUIDs are fixed when it is built. It has the same six identity
 * fields that UserMicrophone stores, so a device can be represented from stored values alone.
 */
using Mibevex.AudioIn;

namespace Mibevex.SunWin.Model
{
    public class DummyAudioInput : AudioInput
    {
        public DummyAudioInput(string friendlyName, string deviceFriendlyName, string productName, Guid productGuid, Guid nameGuid, Guid manufacturerGuid)
        {
            FriendlyName = friendlyName;
            DeviceFriendlyName = deviceFriendlyName;
            ProductName = productName;
            ProductGuid = productGuid;
            NameGuid = nameGuid;
            ManufacturerGuid = manufacturerGuid;
        }

        /// <summary>
        /// Every override is get-only and is set only by the constructor.
        /// </summary>
        public override Guid ManufacturerGuid { get; }

        public override Guid NameGuid { get; }

        public override Guid ProductGuid { get; }

        public override string ProductName { get; }

        public override string FriendlyName { get; }
        public override string DeviceFriendlyName { get; }
    }
}
