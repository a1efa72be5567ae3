using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Obvibex
{
    /// <summary>
    /// Public methods read and write the ReadNews settings under
    /// HKEY_LOCAL_MACHINE\SOFTWARE\Obvibex\ReadNews.
    /// </summary>
    public class ReadNewsSetup : IObjectSafety
    {

        const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        const int S_OK = 0;
        const int E_NOINTERFACE = unchecked((int)0x80004002);
        static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");
        static readonly Guid IID_IDispatchEx = new Guid("A6EF9860-C720-11D0-9337-00A0C90DCAA9");

        int IObjectSafety.GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            // Only for IDispatch/IDispatchEx, the interfaces a page's script uses, set the supported opitons as
            // SAFE FOR SCRIPTING and SAFE FOR UNTRUSTED DATA. Set the enabled options the same as well.
            if (riid != IID_IDispatch && riid != IID_IDispatchEx)
            {
                // Out parameters must be assigned on every path, so both are zeroed before
                // reporting E_NOINTERFACE.
                pdwSupportedOptions = pdwEnabledOptions = 0;
                return E_NOINTERFACE;
            }
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA | INTERFACESAFE_FOR_UNTRUSTED_CALLER;
            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA | INTERFACESAFE_FOR_UNTRUSTED_CALLER;
            return S_OK;

        }
        int IObjectSafety.SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            // The requested options are not stored; the result depends only on which interface is
            // asked about.
            return riid == IID_IDispatch || riid == IID_IDispatchEx ? S_OK : E_NOINTERFACE;
        }

        public string getValue()
        {
            return "HelloWorld";
        }
  
        public string getKeyOne()
        {
            string keyOne = "";
            string keyPath = @"SOFTWARE\Obvibex\ReadNews";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    // A missing KeyOne value gives "Right", a missing key gives an empty string,
                    // and a non-string value makes the cast throw.
                    keyOne = (string)key.GetValue("KeyOne", "Right");
                }
            }
            return keyOne;
        }

        public void setKeyOne(string Value)
        {
            string keyPath = @"SOFTWARE\Obvibex\ReadNews";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath,true))
            {
                if (key != null)
                {
                    // Does nothing when the ReadNews key is missing; this setter never creates it.
                    key.SetValue("KeyOne", Value);
                }
            }
        }

        public string getKeyTwo()
        {
            string keyTwo = "";
            string keyPath = @"SOFTWARE\Obvibex\ReadNews";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    keyTwo = (string)key.GetValue("KeyTwo", "Right");
                }
            }
            return keyTwo;
        }

        public void setKeyTwo(string Value)
        {
            string keyPath = @"SOFTWARE\Obvibex\ReadNews";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true))
            {
                if (key != null)
                {
                    key.SetValue("KeyTwo", Value);
                }
            }
        }

        public string getTimeout()
        {
            EventLog.WriteEntry("ReadNewsSetup", "Getting max time between keys", EventLogEntryType.Information);
            int keyTimeout = 4000;
            string keyPath=@"SOFTWARE\Obvibex\ReadNews";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    // The unboxing cast needs DisplayTime stored as a DWORD; a string value throws
                    // InvalidCastException.
                    keyTimeout = (int)key.GetValue("DisplayTime", 4000);
                }
            }
            EventLog.WriteEntry("ReadNewsSetup", "Returning max time between keys " + keyTimeout.ToString(), EventLogEntryType.Information);
            return keyTimeout.ToString();
        }

        public void setTimeout(string Timeout)
        {
            // Null becomes 0, and non-numeric or out-of-range text throws before the registry is
            // touched. Storing an int writes a DWORD, which getTimeout expects.
            int keyTimeout = Convert.ToInt32(Timeout);
            string keyPath = @"SOFTWARE\Obvibex\ReadNews";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true))
            {
                if (key != null)
                {
                    key.SetValue("DisplayTime", keyTimeout);
                }
            }
        }

        public string getSites()
        {
            string keyPath = @"SOFTWARE\Obvibex\ReadNews\Sites";
            string sites = "";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    string[] siteKeys = key.GetValueNames();
                    // order site0, site1 … by their number: a shorter name has the smaller number.
                    Array.Sort(siteKeys, (a, b) => a.Length != b.Length ? a.Length - b.Length : string.CompareOrdinal(a, b));

                    // Only values named siteN are kept, each followed by a comma, giving for
                    // example "a,b,".
                    foreach (string site in siteKeys)
                        if (site.StartsWith("site"))
                            sites += (string)key.GetValue(site) + ",";
                }
                else
                {
                    //create default site.
                    sites = "http://,";
                }
             }
            // An existing Sites key with no siteN values yields an empty string; otherwise the
            // trailing comma is dropped, so "a,b," becomes "a,b".
            if (sites.Length == 0)
                return sites;
            return sites.Substring(0,sites.Length-1);
        }

        public void setSites(string sites)
        {
            string keyPath = @"SOFTWARE\Obvibex\ReadNews";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true))
            {
                if (key != null)
                {
                    try
                    {
                        // Removing the whole tree clears siteN values left over from a longer
                        // earlier list. If Sites does not exist, the exception is ignored.
                        key.DeleteSubKeyTree("Sites");
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            keyPath = @"SOFTWARE\Obvibex\ReadNews\Sites";

            // Empty entries are kept, so "a,,b" stores site0 to site2 with site1 empty. A null
            // argument throws here, after the old list is already gone.
            string[] arraySites = sites.Split(',');
            // CreateSubKey opens or creates Sites, so the list is written even when ReadNews did
            // not exist before.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                if (key != null)
                {
                    int i = 0;
                    foreach (string site in arraySites)
                        key.SetValue("site" + (i++), site);
                }
            }
        }
    }
}
