// Stand-in for the IUsbAdapter interface of the Grundig DigtaSDK AdapterServer: the USB properties
// of the connected device.
namespace Mibevex.SunWin.Logic.Service;

public interface IUsbAdapter
{
	/// <summary>
	/// A <see cref="tagDEVICEPROPERTIES"/> value.
	/// </summary>
	int DeviceProperties { get; }

	string ProductString { get; }

	int VendorID { get; }

	int ProductID { get; }
}
