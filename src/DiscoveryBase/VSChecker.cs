/*
 * Reports whether any of four versioned servicing keys exists under HKEY_LOCAL_MACHINE, trying the
 * native path and then the Wow6432Node path; run returns 0 if a key is found and -1 otherwise, and
 * setArgs does nothing with its arguments.
 */
using System;
using Microsoft.Win32;

namespace DiscoveryBase
{
    public class VSChecker : Interfaces.IRunner
    {
        private string m_32path = "SOFTWARE\\Microsoft\\DevDiv\\VS\\Servicing\\";
        private string m_64path = "SOFTWARE\\Wow6432Node\\Microsoft\\DevDiv\\VS\\Servicing\\";
        /// <summary>
        /// Each entry is appended directly to a base path, e.g. the 32-bit path followed by "14.0".
        /// </summary>
        private string[] m_keys = { "10.0", "11.0", "12.0", "14.0" };

        int Interfaces.IRunner.run()
        {
            if (!keyExists(m_32path) && !keyExists(m_64path))
            {
                return -1;
            }

            return 0;
        }

        void Interfaces.IRunner.setArgs(string[] args)
        {
        }

        /// <summary>
        /// Returns true at the first version whose key opens; the three caught exceptions are
        /// treated as the key being absent.
        /// </summary>
        private bool keyExists(string basekey)
        {
            try
            {
                var localKey = Registry.LocalMachine;
                foreach (var version in m_keys)
                {
                    if (localKey.OpenSubKey(basekey + version) != null)
                    {
                        return true;
                    }
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }

            return false;
        }

    }
}
