// Stand-in for Windows' WMI (System.Management), which this machine does not have: it holds only what
// CTools.GetMacIds calls, and answers Win32_NetworkAdapterConfiguration from the machine's real network interfaces
// (an interface whose address is empty or all zeros, such as the loopback, has no MacAddress, as under WMI).
// It holds no native handles, so Dispose frees nothing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        private readonly string msClassName;

        public ManagementClass(string sClassName)
        {
            msClassName = sClassName;
        }

        public ManagementObjectCollection GetInstances()
        {
            if (msClassName != "Win32_NetworkAdapterConfiguration")
                throw new ArgumentException("Unknown management class: " + msClassName);
            return new ManagementObjectCollection(NetworkInterface.GetAllNetworkInterfaces().Select(oInterface =>
            {
                byte[] baAddress = oInterface.GetPhysicalAddress().GetAddressBytes();
                ManagementObject oObject = new ManagementObject();
                oObject.moProperties["MacAddress"] = baAddress.All(b => b == 0) ? null : string.Join(":", baAddress.Select(b => b.ToString("X2")));
                return oObject;
            }).ToList());
        }

        public void Dispose() { }
    }

    public class ManagementObject : IDisposable
    {
        internal readonly Dictionary<string, object> moProperties = new Dictionary<string, object>();

        public object this[string sPropertyName] => moProperties[sPropertyName];

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> mlstObjects;

        internal ManagementObjectCollection(List<ManagementObject> lstObjects)
        {
            mlstObjects = lstObjects;
        }

        public IEnumerator GetEnumerator()
        {
            return mlstObjects.GetEnumerator();
        }

        public void Dispose() { }
    }
}
