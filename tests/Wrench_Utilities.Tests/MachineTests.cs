/*
 * Checks the two machine lookups of CTools against values computed directly from System.Net for
 * the same host, and checks that neither lookup adds a baton message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class MachineTests : CToolsTest
    {
        [Fact]
        public void GetMacIds_ListsTheMacAddressOfEachInterfaceThatHasOne()
        {
            // Interfaces whose physical address is empty or all zero bytes are left out; the rest
            // become upper-case hex pairs joined by colons, in interface order.
            List<string> lstExpected = NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                .Where(b => b.Any(x => x != 0))
                .Select(b => string.Join(":", b.Select(x => x.ToString("X2")))).ToList();

            List<string> lstMacIds = moTools.GetMacIds();

            Assert.Equal(lstExpected, lstMacIds);
            Assert.Empty(moBaton.Messages.MessageDetails);
        }

        [Fact]
        public void GetMachineIp_GivesTheFirstAddressOfThisHost()
        {
            // Only the first entry of the host's DNS address list is expected.
            Assert.Equal(Dns.GetHostEntry(System.Environment.MachineName).AddressList[0].ToString(), moTools.GetMachineIp());
            Assert.Empty(moBaton.Messages.MessageDetails);
        }
    }
}
