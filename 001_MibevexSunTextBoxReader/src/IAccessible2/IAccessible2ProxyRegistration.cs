/*
 * Writes and removes per-user COM proxy/stub registration for the IAccessible2 family of
 * interfaces under HKEY_CURRENT_USER\Software\Classes. Register and Unregister pick the registry
 * views from the operating system's bitness. A 64-bit OS gets both the 32-bit and 64-bit views,
 * each pointing at its own proxy DLL, and a 32-bit OS gets only the 32-bit view. The private
 * Register writes one CLSID entry for the proxy DLL, then calls RegisterInterface once per
 * interface, linking each interface to that CLSID. The private Unregister deletes the same CLSID
 * and interface keys.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Mibevex.Sun.TextBoxReader.Core;

namespace Mibevex.Sun.TextBoxReader.IAccessible2
{
    /// <summary>
    /// Holder for a pair of proxy DLL paths, one per bitness; either may be left null.
    /// </summary>
    public class IAccessible2ProxyFiles
    {
        public string? Proxy32File { get; set; }
        public string? Proxy64File { get; set; }
    }

    public class IAccessible2ProxyRegistration
    {
        /// <summary>
        /// Path written verbatim as the InProcServer32 default value in the 32-bit registry view;
        /// it is stored as given and not checked here.
        /// </summary>
        private readonly string IAccessible2Proxy32BitDll;
        /// <summary>
        /// Path written into the 64-bit registry view; only the 64-bit methods use it.
        /// </summary>
        private readonly string IAccessible2Proxy64BitDll;

        public IAccessible2ProxyRegistration(string IAccessible2Proxy32BitDll, string IAccessible2Proxy64BitDll)
        {
            this.IAccessible2Proxy32BitDll = IAccessible2Proxy32BitDll;
            this.IAccessible2Proxy64BitDll = IAccessible2Proxy64BitDll;
        }

        public void Register()
        {
            // This tests the OS, not the process, so a 32-bit process on 64-bit Windows still
            // writes both views.
            if (Environment.Is64BitOperatingSystem)
            {
                Register64Bit();
            }
            else
            {
                Register32Bit();
            }
        }

        public void Unregister()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                Unregister64Bit();
            }
            else
            {
                Unregister32Bit();
            }
        }

        /// <summary>
        /// Writes only the 32-bit view, whatever the OS; on a 64-bit OS this leaves 64-bit callers
        /// without the registration.
        /// </summary>
        public void Register32Bit()
        {
            var registryBase32 = Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.CurrentUser,
                Microsoft.Win32.RegistryView.Registry32);

            Register(registryBase32, IAccessible2Proxy32BitDll);
        }

        /// <summary>
        /// The 32-bit view gets the 32-bit DLL and the 64-bit view gets the 64-bit DLL, so each
        /// process bitness loads a DLL it can host.
        /// </summary>
        public void Register64Bit()
        {
            var registryBase32 = Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.CurrentUser,
                Microsoft.Win32.RegistryView.Registry32
            );
            var registryBase64 = Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.CurrentUser,
                Microsoft.Win32.RegistryView.Registry64
            );

            Register(registryBase32, IAccessible2Proxy32BitDll);
            Register(registryBase64, IAccessible2Proxy64BitDll);
        }

        public void Unregister32Bit()
        {
            var registryBase32 = Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.CurrentUser,
                Microsoft.Win32.RegistryView.Registry32);

            Unregister(registryBase32);
        }

        public void Unregister64Bit()
        {
            var registryBase32 = Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.CurrentUser,
                Microsoft.Win32.RegistryView.Registry32
            );
            var registryBase64 = Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.CurrentUser,
                Microsoft.Win32.RegistryView.Registry64
            );

            Unregister(registryBase32);
            Unregister(registryBase64);
        }

        /// <summary>
        /// Writes CLSID\{proxy id} with InProcServer32 pointing at file, then the fourteen
        /// Interface entries that refer back to that CLSID. CreateSubKey opens an existing key, so
        /// running it again overwrites the values in place. If Software\Classes cannot be opened,
        /// the CLSID part is skipped without an error.
        /// </summary>
        private void Register(Microsoft.Win32.RegistryKey registryBase, string file)
        {
            var classesKey = registryBase.OpenSubKey("Software\\Classes", true);

            Microsoft.Win32.RegistryKey? clsidKey = null;
            if (classesKey is not null)
            {
                // The CLSID parent is created when it is absent, but Unregister never deletes it.
                clsidKey = classesKey.OpenSubKey("CLSID", true) ?? classesKey.CreateSubKey("CLSID");
            }

            // Guid.ToString() gives the hyphenated form without braces, so the braces are added to
            // match the {xxxxxxxx-...} key names COM looks up.
            var proxyFactoryKey = clsidKey?.CreateSubKey("{" + IAccessible2_IIDs.IID_IAccessible2ProxyFileId.ToString() + "}");

            if (proxyFactoryKey is not null)
            {
                // PSFactoryBuffer is the conventional default value for a MIDL proxy/stub factory
                // class.
                proxyFactoryKey.SetValue("", "PSFactoryBuffer");
                var proxyKey = proxyFactoryKey.CreateSubKey("InProcServer32");
                proxyKey?.SetValue("", file);
                // Both lets COM load the proxy into either apartment type.
                proxyKey?.SetValue("ThreadingModel", "Both");
            }

            // All fourteen interfaces share one proxy CLSID, so a single DLL per bitness marshals
            // every one of them. The last argument becomes that interface's NumMethods value.
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessible2, "IAccessible2", 46);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleRelation, "IAccessibleRelation", 8);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleAction, "IAccessibleAction", 9);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleComponent, "IAccessibleComponent", 6);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleValue, "IAccessibleValue", 7);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleText, "IAccessibleText", 22);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleEditableText, "IAccessibleEditableText", 10);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleHyperlink, "IAccessibleHyperlink", 14);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleHypertext, "IAccessibleHypertext", 25);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleTable, "IAccessibleTable", 32);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleTable2, "IAccessibleTable2", 23);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleTableCell, "IAccessibleTableCell", 12);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleImage, "IAccessibleImage", 6);
            RegisterInterface(registryBase, IAccessible2_IIDs.IID_IAccessibleApplication, "IAccessibleApplication", 7);
        }

        /// <summary>
        /// Reopens Software\Classes on each call and writes Interface\{iid} with the name, the
        /// method count and the proxy CLSID. The Interface parent is created when it is absent.
        /// </summary>
        private void RegisterInterface(Microsoft.Win32.RegistryKey registryBase, Guid interfaceId, string interfaceName, int numberOfMethods)
        {
            var classesKey = registryBase.OpenSubKey("Software\\Classes", true);
            Microsoft.Win32.RegistryKey? interfaceKey = null;
            if (classesKey is not null)
            {
                interfaceKey = classesKey.OpenSubKey("Interface", true) ?? classesKey.CreateSubKey("Interface");
            }
            var iaccessibleInterfaceKey = interfaceKey?.CreateSubKey("{" + interfaceId.ToString() + "}");

            if (iaccessibleInterfaceKey is not null)
            {
                iaccessibleInterfaceKey.SetValue("", interfaceName);
                var numMethodsKey = iaccessibleInterfaceKey.CreateSubKey("NumMethods");
                // Stored as a string value; for example, 46 is written as "46".
                numMethodsKey.SetValue("", numberOfMethods.ToString());
                var proxyStubKey = iaccessibleInterfaceKey.CreateSubKey("ProxyStubClsid32");
                // This value is what ties the interface to the proxy DLL registered under CLSID.
                // It must use the same braced id as the key written in Register.
                proxyStubKey.SetValue("", "{" + IAccessible2_IIDs.IID_IAccessible2ProxyFileId.ToString() + "}");
            }
        }

        /// <summary>
        /// Deletes the same keys that Register writes. Absent keys are skipped, so unregistering
        /// twice, or after a partial registration, removes whatever remains without failing at
        /// a missing key.
        /// </summary>
        private void Unregister(Microsoft.Win32.RegistryKey registryBase)
        {
            // Despite the variable name, this opens the CLSID key itself, so only the proxy's own
            // subtree is deleted beneath it.
            var classesKey = registryBase.OpenSubKey("Software\\Classes\\CLSID", true);
            if (classesKey is not null)
            {
                classesKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessible2ProxyFileId.ToString() + "}", false);
            }

            // Opens the Interface key; the fourteen deletions below mirror the RegisterInterface
            // calls one for one.
            var clsidKey = registryBase.OpenSubKey("Software\\Classes\\Interface", true);

            if (clsidKey is not null)
            {
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessible2.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleRelation.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleAction.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleComponent.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleValue.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleText.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleEditableText.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleHyperlink.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleHypertext.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleTable.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleTable2.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleTableCell.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleImage.ToString() + "}", false);
                clsidKey.DeleteSubKeyTree("{" + IAccessible2_IIDs.IID_IAccessibleApplication.ToString() + "}", false);
            }
        }
    }
}
