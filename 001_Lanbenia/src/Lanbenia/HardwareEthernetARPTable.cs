/*
 * Wraps the Windows IP Helper ARP functions for the enclosing Ethernet hardware class. It looks up
 * the IP address already paired with a MAC address in the system's IPv4 neighbour table, and adds
 * or deletes a single row. Every row is 24 bytes, built or read by hand in the native layout: a
 * 4-byte interface index, a 4-byte physical address length, 8 bytes of physical address, the
 * 4-byte IPv4 address and a 4-byte row type. Create and remove report true only when the native
 * call returned 0, while GetIpForMac throws LanbeniaException on a nonzero result.
 */
using System;
using System.Text;
using System.Net;
using System.Runtime.InteropServices;

namespace Lanbenia
{
  internal partial class HardwareEthernet : Hardware
  {

    /// <summary>
    /// This is a class to delegate the ARP command calls to Iphlpapi.dll
    /// </summary>
    private class ArpTable
    {
      /// <summary>
      /// The sizing call in GetIpForMac, made with a null buffer, is expected to return this code;
      /// any other result there is treated as failure.
      /// </summary>
      private const int ERROR_INSUFFICIENT_BUFFER = 122;
      /// <summary>
      /// These row types are skipped by GetIpForMac; their values match ArpEntryType.Other and
      /// ArpEntryType.Invalid.
      /// </summary>
      private const int MIB_IPNET_TYPE_OTHER = 1;
      private const int MIB_IPNET_TYPE_INVALID = 2;

      [DllImport("Iphlpapi.dll", SetLastError = true)]
      private static extern int GetIpNetTable(IntPtr pIpNetTable, ref int pdwSize, bool bOrder);

      [DllImport("Iphlpapi.dll", SetLastError = true)]
      private static extern int FlushIpNetTable(int dwIfIndex);

      [DllImport("Iphlpapi.dll", SetLastError = true)]
      private static extern int DeleteIpNetEntry(IntPtr pArpEntry);

      [DllImport("Iphlpapi.dll", SetLastError = true)]
      private static extern int SetIpNetEntry(IntPtr pArpEntry);

      [DllImport("Iphlpapi.dll", SetLastError = true)]
      private static extern int CreateIpNetEntry(IntPtr pArpEntry);

      [DllImport("Iphlpapi.dll", SetLastError = true)]
      private static extern int CreateProxyArpEntry(int dwAddress, int dwMask, int dwIfIndex);
      [DllImport("Iphlpapi.dll", SetLastError = true)]
      private static extern int DeleteProxyArpEntry(int dwAddress, int dwMask, int dwIfIndex);
      /// <summary>
      /// Mirrors one native row for PtrToStructure. The eight single-byte fields stand for the
      /// 8-byte physical address, so the struct is 24 bytes, the stride GetIpForMac uses between
      /// rows.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      private struct PMIB_IPNETROW
      {
        [MarshalAs(UnmanagedType.U4)]
        public int dwIndex;
        [MarshalAs(UnmanagedType.U4)]
        public int dwPhysAddrLen;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac0;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac1;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac2;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac3;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac4;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac5;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac6;
        [MarshalAs(UnmanagedType.U1)]
        public byte mac7;
        /// <summary>
        /// Holds the address bytes in memory order; GetIpForMac turns them back with
        /// BitConverter.GetBytes.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public int dwAddr;
        [MarshalAs(UnmanagedType.U4)]
        public int dwType;
      }


      [DllImport("IpHlpApi.dll", CharSet = CharSet.Auto, SetLastError = true)]
      [return: MarshalAs(UnmanagedType.U4)]
      internal static extern int FreeMibTable(IntPtr plpNetTable);


      // Flushes the ARP cache and resets it to whatever the default should be.
      public static bool FlushArpTable(int adapterIndex)
      {
        // A nonzero result from the native call gives false.
        return (FlushIpNetTable(adapterIndex) == 0);
      }

      /// <summary>
      /// Add an entry to the ARP cache as you would using
      /// arp -s 
      /// feature to add new ARP tables on Vista is restricted to loopback as HardwareIdentifier
      /// See https://support.microsoft.com/en-us/kb/949117
      /// </summary>
      /// <param name="entry"></param>
      /// <returns></returns>
      public static bool CreateArpEntry(ArpEntry entry)
      {
        bool retVal = false;
        // 24 bytes is one row in the PMIB_IPNETROW layout; the fields are written at fixed offsets
        // instead of marshalling the struct.
        IntPtr buffer = Marshal.AllocHGlobal(24);

        Marshal.WriteInt32(buffer, entry.AdapterIndex);
        // A physical address length of 6 for an Ethernet MAC, so entry.MACAddress must hold at
        // least 6 bytes.
        Marshal.WriteInt32(IntPtr.Add(buffer, 4), 6);

        for (int i = 0; i < 6; ++i)
        {
          Marshal.WriteByte(IntPtr.Add(buffer, 8 + i), entry.MACAddress[i]);
        }

        // The two spare bytes of the 8-byte physical address field are zeroed, because
        // AllocHGlobal memory is not cleared.
        for (int i = 6; i < 8; ++i)
        {
          Marshal.WriteByte(IntPtr.Add(buffer, 8 + i), (byte)0);
        }

        byte[] ipAddressBA = entry.IPAddress.GetAddressBytes();
        for (int i = 0; i < ipAddressBA.Length; ++i)
        {
          Marshal.WriteByte(IntPtr.Add(buffer, (8 + 8) + i), ipAddressBA[i]);
        }

        // The row type goes at offset 20; Static is written as 4.
        Marshal.WriteInt32(IntPtr.Add(buffer, 20), ((byte)(entry.EntryType)));

        retVal = (CreateIpNetEntry(buffer) == 0);
        Marshal.FreeHGlobal(buffer);
        return retVal;
      }

      public static bool RemoveArpEntry(ArpEntry entry)
      {
        bool retVal = false;
        // Only the interface index, length and IPv4 address are written; the physical address and
        // type fields keep whatever the allocation held.
        IntPtr buffer = Marshal.AllocHGlobal(24);

        Marshal.WriteInt32(buffer, entry.AdapterIndex);
        Marshal.WriteInt32(IntPtr.Add(buffer, 4), 6);

        byte[] ipAddressBA = entry.IPAddress.GetAddressBytes();
        for (int i = 0; i < ipAddressBA.Length; ++i)
        {
          Marshal.WriteByte(IntPtr.Add(buffer, (8 + 8) + i), ipAddressBA[i]);
        }

        retVal = (DeleteIpNetEntry(buffer) == 0);
        Marshal.FreeHGlobal(buffer);
        return retVal;
      }


      /// <summary>
      /// Returns the IP of the first usable row whose first six MAC bytes match, or null when none
      /// does, which makes MyOpen create a fake entry.
      /// </summary>
      public static IPAddress GetIpForMac(byte[] lookingForMac)
      {
        int bytesNeeded = 0;
        // The first call passes no buffer and only learns the needed size in bytes.
        int result = GetIpNetTable(IntPtr.Zero, ref bytesNeeded, false);
        if (result != ERROR_INSUFFICIENT_BUFFER)
        {
          throw new LanbeniaException("Got " + result, LanbeniaException.ExceptionCause.Unspecified);
        }
        IntPtr buffer = IntPtr.Zero;
        try
        {
          // The buffer comes from AllocCoTaskMem and is released with FreeCoTaskMem in the
          // finally block.
          buffer = Marshal.AllocCoTaskMem(bytesNeeded);
          result = GetIpNetTable(buffer, ref bytesNeeded, false);
          if (result != 0)
          {
            throw new LanbeniaException("Got " + result, LanbeniaException.ExceptionCause.Unspecified);
          }
          // The native table starts with a 4-byte entry count, followed by the rows packed at
          // 24-byte intervals.
          int entryCount = Marshal.ReadInt32(buffer);
          IntPtr rowPtr = new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof(int)));
          for (int i = 0; i < entryCount; i++)
          {
            PMIB_IPNETROW row = (PMIB_IPNETROW)Marshal.PtrToStructure(
                new IntPtr(rowPtr.ToInt64() + (i * Marshal.SizeOf(typeof(PMIB_IPNETROW)))), typeof(PMIB_IPNETROW));
            IPAddress ip = new IPAddress(BitConverter.GetBytes(row.dwAddr));

            // If the adapter is not seen as active in the OS, the table will still report an IP/MAC pair.
            // Check for: MIB_IPNET_TYPE_OTHER which is "Other" (encountered when connecting FlatE without VPN)
            // Check for: MIB_IPNET_TYPE_INVALID which is "Invalid" (encountered when connecting FlatE via local router)
            if ((row.dwType != MIB_IPNET_TYPE_OTHER) &&
                (row.dwType != MIB_IPNET_TYPE_INVALID) &&
                (row.mac0 == lookingForMac[0]) &&
                (row.mac1 == lookingForMac[1]) &&
                (row.mac2 == lookingForMac[2]) &&
                (row.mac3 == lookingForMac[3]) &&
                (row.mac4 == lookingForMac[4]) &&
                (row.mac5 == lookingForMac[5]))
            {
              // The first match wins; later rows with the same MAC are not examined.
              return ip;
            }
          }
          return null;
        }
        finally
        {
          // This also runs when the allocation failed and buffer is still IntPtr.Zero, which
          // FreeCoTaskMem ignores.
          Marshal.FreeCoTaskMem(buffer);
        }
      }

    }
  }
}
