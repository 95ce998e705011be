/*
 * The sources an adapter server can come from, and the button layouts a device can have.
 */
namespace Mibevex.SunWin.Logic.Service;

public enum GrundigAdapterServerSource
{
  None,
  SystemInstallation,
  UserInstallation,
  Bundled
}

public enum GrundigDeviceLayout
{
  PushButtons,
  GrundigSlideSwitch,
  InternationalSlideSwitch
}
