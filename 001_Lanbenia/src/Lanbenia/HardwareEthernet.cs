using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Lanbenia
{
  internal partial class HardwareEthernet : Hardware
  {
    /// <summary>
    /// Windows interface index of the NIC; it selects the adapter for the fake IP and is stored in
    /// the ARP entry.
    /// </summary>
    private ushort networkAdapterIndex;
    /// <summary>
    /// Expected as "xx-xx-xx-xx-xx-xx" or "xx:xx:xx:xx:xx:xx"; ParseMac reads two hex digits at
    /// offsets 0, 3, 6, 9, 12 and 15, so any separator character works but the length must be at
    /// least 17.
    /// </summary>
    private string macAddress;
    private UInt32 receiveTimeout;
    private UInt32 transmitTimeout;
    /// <summary>
    /// Address the device is reached by; it is either already mapped to the MAC in the ARP table or
    /// invented by GenerateFakeIp.
    /// </summary>
    private IPAddress m_FakePeerIp;
    /// <summary>
    /// Stays null when an existing ARP mapping was reused, so MyClose only deletes entries this
    /// instance created.
    /// </summary>
    private ArpEntry m_ArpEntry;
    private Socket m_UdpClient;
    private IPEndPoint m_RemoteIpEndPoint;

    protected override void SetConfiguration(ConfigurationValues config)
    {
      networkAdapterIndex = config.GetAsUInt16(mConfigurationPrefix + "networkAdapterIndex");
      macAddress = config.GetAsString(mConfigurationPrefix + "macAddress");
      receiveTimeout = config.GetAsUInt32(mConfigurationPrefix + "receiveTimeout");
      transmitTimeout = config.GetAsUInt32(mConfigurationPrefix + "transmitTimeout");
    }

    protected override ConfigurationTypes GetConfiguration()
    {
      ConfigurationTypes myConfigurationTypes = new ConfigurationTypes();
      myConfigurationTypes.AddConfig(mConfigurationPrefix + "networkAdapterIndex", "String", "");
      myConfigurationTypes.AddConfig(mConfigurationPrefix + "macAddress", "String", "");
      // Timeouts are in milliseconds; receiveTimeout is handed to Socket.ReceiveTimeout as an int,
      // so values above Int32.MaxValue make Convert.ToInt32 throw.
      myConfigurationTypes.AddConfig(mConfigurationPrefix + "receiveTimeout", "Int64", "2000");
      myConfigurationTypes.AddConfig(mConfigurationPrefix + "transmitTimeout", "Int64", "2000");
      return myConfigurationTypes;
    }

    /// <summary>
    /// We are searching for a fake IP address for the peer that use the given MAC address and use it to craete an arp entry
    /// so that it will look behind this given MAC address.
    /// </summary>
    protected override void MyOpen()
    {
      // An existing usable mapping for the MAC is reused so no admin rights are needed in that
      // case.
      m_FakePeerIp = ArpTable.GetIpForMac(ParseMac(macAddress));

      //if no entry could be found the grateate a new one and insert it
      if (m_FakePeerIp == null)
      {
        m_FakePeerIp = GenerateFakeIp();
        InsertFakeArpEntry(macAddress, m_FakePeerIp, networkAdapterIndex);
      }

      //log as debugging information
      Log("Using following fake IP address to send packets: " + m_FakePeerIp, Logger.DEBUG);

      //open my local UDP socket to the device and use the fake IP address to communicate
      try
      {
        // Local port 4712 and device port 4711 are fixed, so only one open instance can bind at a
        // time.
        int localPort = 4712;
        IPEndPoint localEnd = new IPEndPoint(IPAddress.Any, localPort);
        m_RemoteIpEndPoint = new IPEndPoint(m_FakePeerIp, 4711);
        m_UdpClient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        m_UdpClient.Bind(localEnd);
      }
      catch (Exception e)
      {
        Console.Error.WriteLine("Got exception " + e);
        // The socket and a just created ARP entry are released, as MyClose would not run.
        if (m_UdpClient != null) m_UdpClient.Close();
        RemoveFakeArpEntry();
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    /// <summary>
    /// Get an IP address of the same network as the NIC with the given adapter index by incrementing the last byte of its address
    /// </summary>
    /// <returns>IPv4 address</returns>
    protected IPAddress GenerateFakeIp()
    {
      IPAddress retIP = null;

      try
      {
        System.Net.NetworkInformation.NetworkInterface[] allNetworkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        System.Net.NetworkInformation.IPGlobalProperties ipProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();

        foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in allNetworkInterfaces)
        {
          if (networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
          {
            System.Net.NetworkInformation.IPInterfaceProperties ipInterfaceProperties = networkInterface.GetIPProperties();
            System.Net.NetworkInformation.IPv4InterfaceProperties ipv4Prop = ipInterfaceProperties.GetIPv4Properties();
            if (ipv4Prop != null)
            {
              //get the count of IPaddress-array
              int ipCount = networkInterface.GetIPProperties().UnicastAddresses.Count;
              //check all IPaddresses from the NIC
              for (int j = 0; j < ipCount; j++)
              {
                //check if the IPaddress is IP4 and has the given AdapterIndex
                if ((networkInterface.GetIPProperties().UnicastAddresses[j].Address.AddressFamily == AddressFamily.InterNetwork) &&
                    (ipv4Prop.Index == networkAdapterIndex))
                {
                  // Every matching IPv4 unicast address overwrites retIP, so the last one on the
                  // adapter wins.
                  byte[] ipBytes = networkInterface.GetIPProperties().UnicastAddresses[j].Address.GetAddressBytes();
                  //increment last byte and reassemble to a new ip-address
                  ipBytes[3]++;
                  retIP = new IPAddress(ipBytes);
                }
              }
            } //if ipv4Prop != null
          } // if ipv4
        } //foreach networkInterface
      }
      catch (Exception e)
      {
        Console.Error.WriteLine(e.Message);
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }

      //throw exception, if not found
      if (retIP == null)
      {
        throw new LanbeniaException("NIC#" + networkAdapterIndex + " was not found", LanbeniaException.ExceptionCause.Unspecified);
      }

      return retIP;
    }

    /// <summary>
    /// The adapterIndex argument is not used; the entry always takes networkAdapterIndex. Requires
    /// admin rights, otherwise CheckAdmin throws before the table is touched.
    /// </summary>
    protected void InsertFakeArpEntry(string mac, IPAddress ip, int adapterIndex)
    {
      //log as debugging information
      Log("Creating a temporary entry in the ARP table: MAC=" + mac + " IP=" + ip, Logger.DEBUG);

      //First check if user has privileges to create ARP entries
      CheckAdmin();

      //create fake entry
      m_ArpEntry = new ArpEntry();
      m_ArpEntry.IPAddress = ip;
      m_ArpEntry.MACAddress = ParseMac(mac);
      m_ArpEntry.AdapterIndex = networkAdapterIndex;
      // Static so the OS keeps the mapping for the whole session instead of letting it age out.
      m_ArpEntry.EntryType = ArpEntryType.Static;

      //insert fake arp entry
      ArpTable.CreateArpEntry(m_ArpEntry);
    }


    /// <summary>
    /// Also needs admin rights; the deletion result from ArpTable is ignored.
    /// </summary>
    protected void RemoveFakeArpEntry()
    {
      if (m_ArpEntry != null)
      {
        //First check if user has privileges to create ARP entries
        CheckAdmin();

        ArpTable.RemoveArpEntry(m_ArpEntry);
      }
    }

    protected void CheckAdmin()
    {
      if (!Admin.IsAdministrator())
      {
        string exceptionString = "You need admin rights to communicate with the Ethernet bootloader (or set ARP entries manually)";
        Console.Error.WriteLine(exceptionString);
        throw new LanbeniaException(exceptionString, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    /// <summary>
    /// The ARP entry is removed before the socket is closed; if removal throws, the socket stays
    /// open.
    /// </summary>
    protected override void MyClose()
    {
      try
      {
        RemoveFakeArpEntry();
        m_UdpClient.Close();
      }
      catch (Exception e)
      {
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    protected override List<byte> MyReceive()
    {
      // A datagram longer than 1056 bytes does not fit into this buffer.
      byte[] tx_rx_buf = new byte[1056];
      List<byte> retBytes = new List<byte>();
      int rx_buf_len = 0;

      try
      {
        // Set on every call so a changed receiveTimeout takes effect without reopening; a timeout
        // surfaces as a SocketException wrapped below.
        m_UdpClient.ReceiveTimeout = Convert.ToInt32(receiveTimeout);
        rx_buf_len = m_UdpClient.Receive(tx_rx_buf);

        if (rx_buf_len > 0)
        {
          for (int i = 0; i < rx_buf_len; ++i)
          {
            retBytes.Add(tx_rx_buf[i]);
          }

          return retBytes;
        }
        else
        {
          throw new LanbeniaException("there was no data in the RX buffer", LanbeniaException.ExceptionCause.Unspecified);
        }
      }
      catch (Exception e)
      {
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    protected override void MySend(List<byte> data)
    {
      try
      {
        m_UdpClient.SendTo(data.ToArray(), m_RemoteIpEndPoint);
      }
      catch (Exception e)
      {
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    protected override void MySend(string file)
    {
      // Sending a file is not supported on this transport.
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// No length or format check; a shorter string throws ArgumentOutOfRangeException and non-hex
    /// digits throw FormatException.
    /// </summary>
    protected byte[] ParseMac(String macAddress)
    {
      byte[] macBytes = new byte[6];

      //convert the MAC address string to a byte-array
      macBytes[0] = Convert.ToByte(macAddress.Substring(0, 2), 16);
      macBytes[1] = Convert.ToByte(macAddress.Substring(3, 2), 16);
      macBytes[2] = Convert.ToByte(macAddress.Substring(6, 2), 16);
      macBytes[3] = Convert.ToByte(macAddress.Substring(9, 2), 16);
      macBytes[4] = Convert.ToByte(macAddress.Substring(12, 2), 16);
      macBytes[5] = Convert.ToByte(macAddress.Substring(15, 2), 16);

      return macBytes;
    }
  }
}
