/*
 * Holds one ARP row for ArpTable to create or remove: interface index, MAC bytes, IPv4 address and
 * row type, each a plain settable property with no checks.
 */
using System.Net;

namespace Lanbenia
{
  internal partial class HardwareEthernet : Hardware
  {

    private class ArpEntry
    {
      public int AdapterIndex
      {
        get
        { return m_adapterIndex; }
        set
        { m_adapterIndex = value; }
      }

      public byte[] MACAddress
      {
        get
        { return m_macAddress; }
        set
        { m_macAddress = value; }
      }

      public System.Net.IPAddress IPAddress
      {
        get
        { return m_ipAddress; }
        set
        { m_ipAddress = value; }
      }

      public ArpEntryType EntryType
      {
        get
        { return m_type; }
        set
        { m_type = value; }
      }

      //---------------------
      int m_adapterIndex;
      byte[] m_macAddress;
      /// <summary>
      /// Until they are set, the address is IPAddress.Any and the type is Invalid.
      /// </summary>
      IPAddress m_ipAddress = System.Net.IPAddress.Any;
      ArpEntryType m_type = ArpEntryType.Invalid;
    }

    //---------------------

    private enum ArpEntryType : byte
    {
      /// <summary>
      /// These numbers are the row type values that ArpTable writes at offset 20 and compares
      /// against when reading the table.
      /// </summary>
      Other = 1,
      Invalid = 2,
      Dynamic = 3,
      Static = 4
    }
  }
}
