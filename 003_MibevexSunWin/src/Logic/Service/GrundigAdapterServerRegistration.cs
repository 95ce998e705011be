/*
 * Decides which Grundig AdapterServer COM registration SunWin relies on. When no other
 * registration is found, it writes per-user registry entries that point at the copy in
 * ServerDirectory. EnsureRegistered reads the LocalServer32 value under the AdapterControlManager
 * CLSID in HKCU, and through an injectable reader in HKLM, and uses the OwnerValueName marker to
 * tell its own registration from one the user installed. Register and Unregister rely on two
 * matching descriptions: RegistryEntries lists every value written and RegisteredRootKeys every
 * tree deleted, both applied in the 64-bit and the 32-bit view. StopRunningServer and
 * AddRunningServerTo act only on bundled AdapterServer processes in the current session, found by
 * their executable path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Mibevex.SunWin.Logic.LocalInference;

namespace Mibevex.SunWin.Logic.Service
{
    public sealed class GrundigAdapterServerRegistration
    {
        /// <summary>
        /// The CLSID whose LocalServer32 value is read to detect existing registrations and whose
        /// key carries the OwnerValueName marker.
        /// </summary>
        public const string AdapterControlManagerClsid = "{98FFF453-B75E-4BB6-8499-BAA7055DEE52}";
        private const string AdapterControlClsid = "{AC45AA32-6D6D-4E0A-9EE0-689E824395D1}";
        private const string HidMicClsid = "{C29BA4DF-A7FB-4190-BF18-02D6404F7021}";
        private const string AdapterServerAppId = "{AE96A4FA-712E-45D4-8DF1-FF19B52BB027}";
        private const string AdapterServerTypeLib = "{27936C98-5647-4680-A271-F7A9A472E237}";
        private const string HidMicTypeLib = "{F7FD4D5B-AEE5-4575-9BEE-30C451680AE2}";
        /// <summary>
        /// Written as ProxyStubClsid32 for every interface in the Interfaces table whose name has
        /// no leading underscore.
        /// </summary>
        private const string TypeLibMarshaler = "{00020424-0000-0000-C000-000000000046}";
        /// <summary>
        /// Written as ProxyStubClsid32 for the three event interfaces, whose names start with an
        /// underscore.
        /// </summary>
        private const string DispatchMarshaler = "{00020420-0000-0000-C000-000000000046}";

        // Marks a registration as the one SunWin created, so that it can be told apart from
        // other registrations and removed on its own.
        public const string OwnerValueName = "MibevexSunWin";
        public const string AdapterServerFileName = "AdapterServer.exe";
        public const string HidMicCtrlFileName = "HIDMicCtrl.dll";

        private readonly ILogger logger;
        /// <summary>
        /// Relative to the CurrentUser base key; both Register and Unregister resolve it in each
        /// registry view.
        /// </summary>
        private readonly string userClassesPath;
        /// <summary>
        /// Returns the machine-wide LocalServer32 value, or null when none is set; EnsureRegistered
        /// calls it only after any registration SunWin made has been removed.
        /// </summary>
        private readonly Func<string?> readSystemLocalServer;

        /// <summary>
        /// The directory that holds AdapterServer.exe and HIDMicCtrl.dll. It is delivered in the
        /// application package, so that the Grundig driver works out of the box.
        /// </summary>
        public string ServerDirectory { get; }

        public string AdapterServerPath => Path.Combine(ServerDirectory, AdapterServerFileName);

        public string HidMicCtrlPath => Path.Combine(ServerDirectory, HidMicCtrlFileName);

        /// <summary>
        /// Both trailing parameters can be replaced to redirect where the user keys are written and
        /// where the machine-wide registration is read.
        /// </summary>
        public GrundigAdapterServerRegistration(string serverDirectory, ILogger logger,
            string userClassesPath = @"Software\Classes", Func<string?>? readSystemLocalServer = null)
        {
            ServerDirectory = serverDirectory;
            this.logger = logger;
            this.userClassesPath = userClassesPath;
            // By default the machine-wide value is read from HKLM Software\Classes with the same
            // lookup used for the user hive.
            this.readSystemLocalServer = readSystemLocalServer
                ?? (() => ReadLocalServer(RegistryHive.LocalMachine, @"Software\Classes"));
        }

        /// <summary>
        /// Resolves to Grundig.DigtaSDK\AdapterServer under the application's base directory.
        /// </summary>
        public static string DefaultServerDirectory =>
            Path.Combine(AppContext.BaseDirectory, "Grundig.DigtaSDK", "AdapterServer");

        /// <summary>
        /// The AdapterServer actually used, whatever it is.
        ///
        /// Order of precedence:
        /// 1. The one the owner installed for the current user. SunWin never overwrites it and
        ///    keeps using it.
        /// 2. A registration SunWin made earlier is removed first, so that the steps below
        ///    decide again and the latest paths are used.
        /// 3. The one installed for all users (control panel, admin rights). SunWin keeps out of
        ///    the way.
        /// 4. The one shipped with SunWin, registered for the current user.
        /// </summary>
        public GrundigAdapterServerSource EnsureRegistered()
        {
            // The first non-blank LocalServer32 value in the 64-bit view, then the 32-bit view, or
            // null when neither has one.
            var existingUserRegistration = ReadLocalServer(RegistryHive.CurrentUser, userClassesPath);
            // True when the marker is present in either view, even if the LocalServer32 value
            // found above came from the other view.
            var registeredBySunWin = IsRegisteredBySunWin();

            if (existingUserRegistration is not null && !registeredBySunWin)
            {
                logger.LogInformation($"Uses the Grundig AdapterServer registered for the current user: {existingUserRegistration}");
                return GrundigAdapterServerSource.UserInstallation;
            }

            // Removing SunWin's own entries first lets a machine-wide installation added since the
            // last run take precedence over the bundled copy.
            if (registeredBySunWin)
            {
                Unregister();
            }

            var systemLocalServer = readSystemLocalServer();
            // The executable must still exist on disk, so a registration whose file has been
            // deleted falls through to the bundled copy.
            if (systemLocalServer is not null && File.Exists(GetExecutablePath(systemLocalServer)))
            {
                logger.LogInformation($"Uses the Grundig AdapterServer installed for all users: {systemLocalServer}");
                return GrundigAdapterServerSource.SystemInstallation;
            }

            // Both files are required. If either is missing, no per-user registration remains,
            // because any earlier one was removed above.
            if (!File.Exists(AdapterServerPath) || !File.Exists(HidMicCtrlPath))
            {
                logger.LogWarning($"The Grundig AdapterServer shipped with SunWin was not found in {ServerDirectory}");
                return GrundigAdapterServerSource.None;
            }

            // Register overwrites values in place rather than deleting trees, but the Unregister
            // call above has already cleared every SunWin-made key.
            Register();
            logger.LogInformation($"Registered the Grundig AdapterServer shipped with SunWin for the current user: {AdapterServerPath}");
            return GrundigAdapterServerSource.Bundled;
        }

        /// <summary>
        /// Any value under OwnerValueName counts; its content, the ServerDirectory written by
        /// RegistryEntries, is not compared.
        /// </summary>
        public bool IsRegisteredBySunWin()
        {
            foreach (var view in Views)
            {
                // A missing classes key or CLSID key yields null, and that view is then treated as
                // unmarked.
                using var key = OpenUserClasses(view, writable: false)
                    ?.OpenSubKey($@"CLSID\{AdapterControlManagerClsid}");
                if (key?.GetValue(OwnerValueName) is not null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only what SunWin added. The registrations owned by the Grundig installer live
        /// in a view or a hive SunWin never writes, so they are untouched.
        /// </summary>
        public void Unregister()
        {
            // Without the marker nothing is deleted, so a registration from the Grundig installer
            // in HKCU is left alone.
            if (!IsRegisteredBySunWin())
            {
                return;
            }

            foreach (var view in Views)
            {
                using var classes = OpenUserClasses(view, writable: true);
                if (classes is null)
                {
                    continue;
                }
                // Each root key is deleted as a whole tree in both views; keys that are absent are
                // ignored rather than raising an error.
                foreach (var name in RegisteredRootKeys())
                {
                    classes.DeleteSubKeyTree(name, throwOnMissingSubKey: false);
                }
            }
            logger.LogInformation("Removed the per-user registration of the Grundig AdapterServer shipped with SunWin");
        }

        /// <summary>
        /// Writes every entry into both registry views, creating the classes key and any missing
        /// subkeys along the way.
        /// </summary>
        private void Register()
        {
            var entries = RegistryEntries();
            foreach (var view in Views)
            {
                using var hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view);
                // CreateSubKey opens the key if it already exists, so a second call updates the
                // values instead of failing.
                using var classes = hkcu.CreateSubKey(userClassesPath, writable: true)!;
                foreach (var (name, valueName, value) in entries)
                {
                    using var key = classes.CreateSubKey(name, writable: true)!;
                    // An empty valueName sets the key's default value; every value is stored as a
                    // plain string.
                    key.SetValue(valueName, value, RegistryValueKind.String);
                }
            }
        }
        // The COM servers are registered in HKCU, so they are per-user too: a copy running under
        // another account (a Session 0 service, fast user switching) is not affected.
        public int StopRunningServer(TimeSpan gracePeriod)
        {
            // Counts only the processes that had to be killed; a process that exits by itself
            // within the grace period is not counted.
            var stopped = 0;
            foreach (var process in RunningServers())
            {
                using (process)
                {
                    try
                    {
                        // Gives the server a chance to exit on its own first, so one process can
                        // take up to twice gracePeriod, and processes are handled one after
                        // another.
                        if (process.WaitForExit(gracePeriod)) continue;

                        process.Kill();
                        // Waits for the kill to take effect; the count below goes up whatever this
                        // wait returns.
                        process.WaitForExit(gracePeriod);
                        stopped++;
                        logger.LogInformation($"Stopped the Grundig AdapterServer shipped with SunWin (process {process.Id})");
                    }
                    catch (Exception exception) when (exception is InvalidOperationException or System.ComponentModel.Win32Exception)
                    {
                        // A failure leaves the process uncounted, and the loop continues with the
                        // next one.
                        logger.LogDebug(exception, "Could not stop an AdapterServer process shipped with SunWin");
                    }
                }
            }
            return stopped;
        }

        // The AdapterServer was started by SunWin, so it must be taken down with it.
        public int AddRunningServerTo(KillOnCloseJobObject job)
        {
            // Returns how many processes the job accepted; a process whose AddProcess call threw
            // is logged and not counted.
            var added = 0;
            foreach (var process in RunningServers())
            {
                // Disposing only releases the Process object; the OS process keeps running inside
                // the job.
                using (process)
                {
                    try
                    {
                        job.AddProcess(process);
                        added++;
                        logger.LogInformation($"The Grundig AdapterServer shipped with SunWin (process {process.Id}) is terminated when SunWin exits");
                    }
                    catch (Exception exception) when (exception is InvalidOperationException or System.ComponentModel.Win32Exception)
                    {
                        logger.LogWarning(exception, $"Could not make the Grundig AdapterServer shipped with SunWin (process {process.Id}) exit with SunWin");
                    }
                }
            }
            return added;
        }
        /// <summary>
        /// Returns only processes named AdapterServer that run in the caller's session from the
        /// bundled executable path. The caller owns and disposes them; every other process is
        /// disposed here.
        /// </summary>
        private List<Process> RunningServers()
        {
            // Normalised once, so that each candidate's module path can be compared against it
            // after the same GetFullPath treatment.
            var fullPath = Path.GetFullPath(AdapterServerPath);
            int sessionId;
            using (var self = Process.GetCurrentProcess())
            {
                sessionId = self.SessionId;
            }

            var matching = new List<Process>();
            foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(AdapterServerFileName)))
            {
                var matches = false;
                try
                {
                    // Reading MainModule can throw for processes the caller may not inspect; the
                    // catch then leaves matches false and the process is skipped.
                    matches = process.SessionId == sessionId
                        && IsSamePath(process.MainModule?.FileName, fullPath);
                }
                catch (Exception exception) when (exception is InvalidOperationException
                    or System.ComponentModel.Win32Exception or NotSupportedException)
                {
                    logger.LogDebug(exception, "Skipped an AdapterServer process while looking for the one shipped with SunWin");
                }

                if (matches)
                {
                    matching.Add(process);
                }
                else
                {
                    process.Dispose();
                }
            }
            return matching;
        }

        /// <summary>
        /// Normalises the candidate path before an ordinal, case-insensitive comparison; a null
        /// path never matches.
        /// </summary>
        private static bool IsSamePath(string? path, string fullPath)
        {
            return path is not null
                && string.Equals(Path.GetFullPath(path), fullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The single list of values Register writes: 32 fixed entries, 15 from ProgIds and four
        /// for each of the 19 Interfaces rows, which makes 123. Every Name here must lie under a
        /// key returned by RegisteredRootKeys, or Unregister leaves it behind.
        /// </summary>
        public IReadOnlyList<(string Name, string ValueName, string Value)> RegistryEntries()
        {
            // Quoting keeps a path with spaces intact as one token; GetExecutablePath removes the
            // quotes again when a value is read back.
            var localServer = "\"" + AdapterServerPath + "\"";

            var entries = new List<(string Name, string ValueName, string Value)>
            {
                ($@"CLSID\{AdapterControlManagerClsid}", "", "AdapterControlManager Class"),
                ($@"CLSID\{AdapterControlManagerClsid}", "AppID", AdapterServerAppId),
                ($@"CLSID\{AdapterControlManagerClsid}", OwnerValueName, ServerDirectory),
                ($@"CLSID\{AdapterControlManagerClsid}\LocalServer32", "", localServer),
                ($@"CLSID\{AdapterControlManagerClsid}\ProgID", "", "AdapterServer.AdapterControlManager.1"),
                ($@"CLSID\{AdapterControlManagerClsid}\VersionIndependentProgID", "", "AdapterServer.AdapterControlManager"),
                ($@"CLSID\{AdapterControlManagerClsid}\TypeLib", "", AdapterServerTypeLib),
                ($@"CLSID\{AdapterControlManagerClsid}\Version", "", "1.0"),
                ($@"CLSID\{AdapterControlClsid}", "", "AdapterControl Class"),
                ($@"CLSID\{AdapterControlClsid}", "AppID", AdapterServerAppId),
                ($@"CLSID\{AdapterControlClsid}\LocalServer32", "", localServer),
                ($@"CLSID\{AdapterControlClsid}\ProgID", "", "AdapterServer.AdapterControl.1"),
                ($@"CLSID\{AdapterControlClsid}\VersionIndependentProgID", "", "AdapterServer.AdapterControl"),
                ($@"CLSID\{AdapterControlClsid}\TypeLib", "", AdapterServerTypeLib),
                ($@"CLSID\{AdapterControlClsid}\Version", "", "1.0"),
                ($@"AppID\{AdapterServerAppId}", "", "AdapterServer"),
                (@"AppID\AdapterServer.EXE", "AppID", AdapterServerAppId),
                ($@"TypeLib\{AdapterServerTypeLib}\1.0", "", "AdapterServer 1.0 Type Library"),
                ($@"TypeLib\{AdapterServerTypeLib}\1.0\0\win32", "", AdapterServerPath),
                ($@"TypeLib\{AdapterServerTypeLib}\1.0\FLAGS", "", "0"),
                ($@"TypeLib\{AdapterServerTypeLib}\1.0\HELPDIR", "", ServerDirectory),
                ($@"CLSID\{HidMicClsid}", "", "HIDMic Class"),
                ($@"CLSID\{HidMicClsid}\InprocServer32", "", HidMicCtrlPath),
                ($@"CLSID\{HidMicClsid}\InprocServer32", "ThreadingModel", "Apartment"),
                ($@"CLSID\{HidMicClsid}\ProgID", "", "HIDMicCtrl.HIDMic.1"),
                ($@"CLSID\{HidMicClsid}\VersionIndependentProgID", "", "HIDMicCtrl.HIDMic"),
                ($@"CLSID\{HidMicClsid}\TypeLib", "", HidMicTypeLib),
                ($@"CLSID\{HidMicClsid}\Version", "", "1.0"),
                ($@"TypeLib\{HidMicTypeLib}\1.1", "", "HIDMicCtrl Type Library"),
                ($@"TypeLib\{HidMicTypeLib}\1.1\0\win32", "", HidMicCtrlPath),
                ($@"TypeLib\{HidMicTypeLib}\1.1\FLAGS", "", "0"),
                ($@"TypeLib\{HidMicTypeLib}\1.1\HELPDIR", "", ServerDirectory),
            };

            // Each ProgID gets a default description and a CLSID subkey; only version-independent
            // ProgIDs carry CurVer, pointing at the versioned ProgID.
            foreach (var (progId, description, clsid, currentProgId) in ProgIds)
            {
                entries.Add((progId, "", description));
                entries.Add(($@"{progId}\CLSID", "", clsid));
                if (currentProgId is not null)
                {
                    entries.Add(($@"{progId}\CurVer", "", currentProgId));
                }
            }

            // The TypeLib subkey receives two values: the type library GUID as its default and a
            // Version value.
            foreach (var entry in Interfaces)
            {
                entries.Add(($@"Interface\{entry.Iid}", "", entry.InterfaceName));
                entries.Add(($@"Interface\{entry.Iid}\ProxyStubClsid32", "", entry.ProxyStub));
                entries.Add(($@"Interface\{entry.Iid}\TypeLib", "", entry.TypeLib));
                entries.Add(($@"Interface\{entry.Iid}\TypeLib", "Version", entry.Version));
            }

            return entries;
        }

        /// <summary>
        /// Must cover the top-level key of every entry in RegistryEntries: 7 fixed roots, 6 ProgIDs
        /// and 19 interface keys.
        /// </summary>
        private static IEnumerable<string> RegisteredRootKeys()
        {
            yield return $@"CLSID\{AdapterControlManagerClsid}";
            yield return $@"CLSID\{AdapterControlClsid}";
            yield return $@"CLSID\{HidMicClsid}";
            yield return $@"AppID\{AdapterServerAppId}";
            yield return @"AppID\AdapterServer.EXE";
            yield return $@"TypeLib\{AdapterServerTypeLib}";
            yield return $@"TypeLib\{HidMicTypeLib}";
            foreach (var (progId, _, _, _) in ProgIds)
            {
                yield return progId;
            }
            foreach (var (iid, _, _, _, _) in Interfaces)
            {
                yield return $@"Interface\{iid}";
            }
        }

        /// <summary>
        /// Returns null when the classes path does not exist. Disposing the base key leaves the
        /// returned subkey usable, and the caller disposes it.
        /// </summary>
        private RegistryKey? OpenUserClasses(RegistryView view, bool writable)
        {
            using var hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view);
            return hkcu.OpenSubKey(userClassesPath, writable);
        }

        /// <summary>
        /// Static, so the constructor's default reader can use it for HKLM. The 64-bit view is read
        /// first, and blank values are skipped.
        /// </summary>
        private static string? ReadLocalServer(RegistryHive hive, string classesPath)
        {
            foreach (var view in Views)
            {
                using var root = RegistryKey.OpenBaseKey(hive, view);
                using var key = root.OpenSubKey($@"{classesPath}\CLSID\{AdapterControlManagerClsid}\LocalServer32");
                if (key?.GetValue("") is string localServer && !string.IsNullOrWhiteSpace(localServer))
                {
                    return localServer;
                }
            }
            return null;
        }

        /// <summary>
        /// LocalServer32 has the form "C:\path\AdapterServer.exe" /Automation, so not the whole
        /// value is the path of the executable.
        /// </summary>
        public static string GetExecutablePath(string localServer)
        {
            // Environment variables such as %ProgramFiles% are expanded before parsing.
            var value = Environment.ExpandEnvironmentVariables(localServer.Trim());
            if (value.StartsWith('"'))
            {
                // For "C:\x\AdapterServer.exe" /Automation the closing quote ends the path, giving
                // C:\x\AdapterServer.exe; without a closing quote everything after the opening
                // quote is returned.
                var end = value.IndexOf('"', 1);
                return end < 0 ? value[1..] : value[1..end];
            }

            // For an unquoted value such as C:\x\AdapterServer.exe /Automation, the text up to and
            // including the first ".exe" is kept; a value without ".exe" is returned whole.
            var arguments = value.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            return arguments < 0 ? value : value[..(arguments + ".exe".Length)];
        }

        /// <summary>
        /// Each row becomes an Interface\{Iid} key with the interface name, proxy/stub CLSID, type
        /// library and its version.
        /// </summary>
        private static readonly (string Iid, string InterfaceName, string ProxyStub, string TypeLib, string Version)[] Interfaces =
        {
            ("{CFC08C14-9401-4AA2-A543-AE38D4CD8249}", "IAdapter", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{28B30C41-2F03-49FC-A337-0AAFA5B2526B}", "IAdapter2", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{A55A8266-F03C-4429-AE32-0346E7A32DC5}", "IAdapter3", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{8B98B5B9-98E8-4351-B2E0-C075320BA69C}", "IScanBarcode", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{BB68A478-7C02-487E-9BCE-D47FA66A9FA1}", "IUsbAdapter", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{B7FA5B7F-0805-4C7B-89F8-B68F660EAA63}", "IUsbAdapter2", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{DA7B8A2F-00AB-4002-9891-3E3595DFE925}", "_IAdapterEvents", DispatchMarshaler, HidMicTypeLib, "1.1"),
            ("{EFDFFFF2-7830-4284-84A3-B2E59B8162C2}", "IAdapterControl", TypeLibMarshaler, AdapterServerTypeLib, "1.0"),
            ("{ADC3E2F3-5555-4CA2-AD03-D7E99D4A293C}", "IAdapterControl2", TypeLibMarshaler, AdapterServerTypeLib, "1.0"),
            ("{BD04BCF9-CE43-48A3-8C0F-BCAA4073E2E7}", "IAdapterControl3", TypeLibMarshaler, AdapterServerTypeLib, "1.0"),
            ("{00D36AEC-366D-47EF-9DB0-48B811F887A4}", "_IAdapterControlEvents", DispatchMarshaler, AdapterServerTypeLib, "1.0"),
            ("{84C4FF2A-C8E8-4008-BDA3-50A43D26225C}", "IAdapterControlManager", TypeLibMarshaler, AdapterServerTypeLib, "1.0"),
            ("{DE5EE0E8-0630-4738-AEEF-F26362EB54F7}", "IAdapterControlManager2", TypeLibMarshaler, AdapterServerTypeLib, "1.0"),
            ("{007169A4-2FE2-4F19-983E-36CA812A6DEF}", "IHIDMic", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{C9251EB9-5BAB-43B8-A192-3F22A289297B}", "IHIDMic2", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{5F954152-BA13-4848-BA52-655B29CF3F04}", "IHIDMic3", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{CF80C336-785F-41C2-B88D-8E10615D7F30}", "IHIDMic4", TypeLibMarshaler, HidMicTypeLib, "1.1"),
            ("{08CC2378-ED61-44AC-A42D-FC51596B2F3C}", "_IHIDMicEvents", DispatchMarshaler, HidMicTypeLib, "1.1"),
            ("{73A9B8C2-36CA-4CF5-B78D-D7BA2806BC2F}", "ILab", TypeLibMarshaler, HidMicTypeLib, "1.1"),
        };

        /// <summary>
        /// A versioned ProgID has no CurVer; its version-independent form names the versioned one
        /// as CurVer.
        /// </summary>
        private static readonly (string ProgId, string Description, string Clsid, string? CurrentProgId)[] ProgIds =
        {
            ("AdapterServer.AdapterControlManager.1", "AdapterControlManager Class", AdapterControlManagerClsid, null),
            ("AdapterServer.AdapterControlManager", "AdapterControlManager Class", AdapterControlManagerClsid, "AdapterServer.AdapterControlManager.1"),
            ("AdapterServer.AdapterControl.1", "AdapterControl Class", AdapterControlClsid, null),
            ("AdapterServer.AdapterControl", "AdapterControl Class", AdapterControlClsid, "AdapterServer.AdapterControl.1"),
            ("HIDMicCtrl.HIDMic.1", "HIDMic Class", HidMicClsid, null),
            ("HIDMicCtrl.HIDMic", "HIDMic Class", HidMicClsid, "HIDMicCtrl.HIDMic.1"),
        };

        // The interfaces and servers are registered in both the 64-bit and the 32-bit view.
        private static readonly RegistryView[] Views = { RegistryView.Registry64, RegistryView.Registry32 };
    }
}
