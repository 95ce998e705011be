// Stand-in for the AdapterControlManager coclass of the Grundig DigtaSDK AdapterServer, whose COM
// server can't be had here.
namespace Mibevex.SunWin.Logic.Service;

public class AdapterControlManager
{
}
