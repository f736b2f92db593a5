using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace Lanbenia
{
  /// <summary>
  /// OdAccessRest
  /// </summary>
  internal class OdAccessRest : OdAccess
  {
    private string ipAddress;
    private UInt32 receiveTimeout;

    public OdAccessRest()
    : base()
    {
      // REST access talks over its own TCP sockets; the dummy hardware only satisfies the base
      // class.
      mHardware = (Hardware)AddModule(new HardwareDummy());
    }


    /// <summary>
    /// This function is a base function to overtake all configurations to the variables that are used for the open, close, send and receive functions.
    /// </summary>
    /// <param name="config">All configurations.</param>
    protected override void SetConfiguration(ConfigurationValues config)
    {
      ipAddress = config.GetAsString(mConfigurationPrefix + "ipAddress");
      receiveTimeout = config.GetAsUInt32(mConfigurationPrefix + "receiveTimeout");
    }

    protected override ConfigurationTypes GetConfiguration()
    {
      ConfigurationTypes myConfigurationTypes = new ConfigurationTypes();
      myConfigurationTypes.AddConfig(mConfigurationPrefix + "ipAddress", "String", "");
      myConfigurationTypes.AddConfig(mConfigurationPrefix + "receiveTimeout", "Int64", "2000");
      return myConfigurationTypes;
    }

    /// <summary>
    /// OdEntryLength
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <returns></returns>
    public override byte GetOdEntryLengthInByte(UInt16 index, byte subindex)
    {
      try
      {
        // The device returns the value as a hex string, two characters per byte; example:
        // "0000012C" gives 4.
        return Convert.ToByte(OdReadString(index, subindex).Length / 2);
      }
      catch (Exception e)
      {
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    /// <summary>
    /// OdWrite
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <param name="value"></param>
    /// <param name="lengthInByte"></param>
    public override void OdWrite(UInt16 index, byte subindex, Int64 value, Byte lengthInByte = 0)
    {

      Log("OdAccessRest.OdWrite " + lengthInByte, Logger.DEBUG);

      // Zero means "unknown", so the length is first queried from the device with an extra
      // request.
      if (lengthInByte == 0)
      {
        lengthInByte = GetOdEntryLengthInByte(index, subindex);
      }

      try
      {
          string cmd = OdWriteCommand(index, subindex, lengthInByte, value, ipAddress);
          SendViaSocket(ipAddress, cmd);
      }
      catch (Exception e)
      {
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    /// <summary>
    /// OdRead
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <param name="lengthInByte"></param>
    /// <returns></returns>
    public override UInt32 OdRead(UInt16 index, byte subindex, Byte lengthInByte = 0)
    {
      try
      {
        string cmd = OdReadCommand(index, subindex, ipAddress);
        string answer = SendViaSocket(ipAddress, cmd);
        // The payload is the quoted hex string after the blank line ending the HTTP headers; if
        // that marker is missing, IndexOf returns -1 and Substring throws.
        answer = answer.Substring( answer.IndexOf("\r\n\r\n\"") ).Replace("\r\n\r\n\"","").Replace("\"","");
        return Convert.ToUInt32(answer, 16);
      }
      catch (Exception e)
      {
        throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
      }
    }

    /// <summary>
    /// OdWriteArray
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <param name="value"></param>
    public override void OdWriteArray(UInt16 index, byte subindex, List<byte> value)
    {
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// OdReadArray
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <returns></returns>
    public override List<byte> OdReadArray(UInt16 index, byte subindex)
    {
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// OdReadString
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <returns></returns>
    public override string OdReadString(UInt16 index, byte subindex)
    {
      string cmd = OdReadCommand(index, subindex, ipAddress);
      string answer = SendViaSocket(ipAddress, cmd);
      return answer.Substring(answer.IndexOf("\r\n\r\n\"")).Replace("\r\n\r\n\"", "").Replace("\"", "");
    }

    string OdReadCommand(UInt16 index, byte subindex, string ipAddress)
    {
      StringBuilder requestBuilder = new StringBuilder();
      requestBuilder.Append("GET /od");
      // Index and subindex go into the path as fixed-width uppercase hex; example: 0x6040/0 gives
      // "/od/6040/00".
      requestBuilder.Append(String.Format("/{0:X04}", index));
      requestBuilder.Append(String.Format("/{0:X02}", subindex));
      requestBuilder.Append(" HTTP/1.1");
      requestBuilder.Append("\r\n");
      requestBuilder.Append("Host: ");
      requestBuilder.Append(ipAddress);
      requestBuilder.Append("\r\n");
      requestBuilder.Append("Connection: Keep-Alive");
      requestBuilder.Append("\r\n");
      requestBuilder.Append("\r\n");
      return requestBuilder.ToString();
    }
    

    string OdWriteCommand(UInt16 index, byte subindex, byte lengthInByte, Int64 value, string ipAddress)
    {

      //convert the integer value to unsigned value to get a correct HEX value to send later on
      uint unsignedValueToWrite = ConvertToUnsigned(value, lengthInByte);
      //create the PostData with encoded HEX in ASCII
      string PostData = "{\"v\":\"" + unsignedValueToWrite.ToString("X" + (lengthInByte*2).ToString()) + "\"}";
      
      //get the iso-8859-1 encoding for the String
      Byte[] byteArray = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(PostData);

      StringBuilder requestBuilder = new StringBuilder();
      requestBuilder.Append("POST /od");
      requestBuilder.Append(String.Format("/{0:X04}", index));
      requestBuilder.Append(String.Format("/{0:X02}", subindex));
      requestBuilder.Append(" HTTP/1.1");
      requestBuilder.Append("\r\n");
      requestBuilder.Append("Content-Type: ");
      requestBuilder.Append("application/x-www-form-urlencoded");
      requestBuilder.Append("\r\n");
      requestBuilder.Append("Host: ");
      requestBuilder.Append(ipAddress);
      requestBuilder.Append("\r\n");
      requestBuilder.Append("Content-Length: ");
      requestBuilder.Append(byteArray.Length);
      requestBuilder.Append("\r\n");
      requestBuilder.Append("Expect: 100-continue");
      requestBuilder.Append("\r\n");
      requestBuilder.Append("Connection: close");
      requestBuilder.Append("\r\n");
      requestBuilder.Append("\r\n");
      requestBuilder.Append(PostData);
      return requestBuilder.ToString();
    }


    /// <summary>
    /// send the command via a TCP socket and return the response
    /// </summary>
    /// <param name="remoteip">ip of the remote device</param>
    /// <param name="cmd">command</param>
    string SendViaSocket(string remoteip, string cmd)
    {
      Socket socket = null;
      try
      {
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
        // Fixed HTTP port 80; every request opens a new connection.
        socket.Connect(remoteip, 80);

        byte[] sendBytes = Encoding.ASCII.GetBytes(cmd);

        Log("send string to socket:\r\n" + cmd, Logger.DEBUG);

        //send the message
        if (socket.Send(sendBytes) == sendBytes.Length)
        {
          Log("socket.Send() was successful. receive result now.", Logger.DEBUG);
          return ReadResult(socket);
        }
        else
        {
          throw new LanbeniaException("socket.Send() was not successful", LanbeniaException.ExceptionCause.Unspecified);
        }
      }
      finally
      {
        if ((socket != null) && (socket.Connected))
        {
          socket.Disconnect(true);
        }
        // Close is called even when socket is null, so a failing constructor ends with a
        // NullReferenceException here.
        socket.Close();
      }
    }

    /// <summary>
    /// Read the response from socket connection.
    /// </summary>
    /// <param name="socket">Socket that contains the received data</param>
    /// <returns>Payload string</returns>
    /// <exception cref="Lanbenia.LanbeniaException">throws an exception, if the are errors while reading the socket, i.e. error codes 
    /// from the device when trying to read, or write errors like non existing OD entries.</exception>
    string ReadResult(Socket socket)
    {

      byte[] receiveBytes = new byte[2048];

      // Block receiving until all data is received or a timeout has expired
      // use a stopwatch but stop counting once we have data to read the remainig data of the package.
      // the intention is that we always wait for the full packege to get here a copy from the send-buffer,
      // hoping that there is no strange hardware that is sending each byte of the packet one by one.
      System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
      stopwatch.Start();

      // Busy-waits until at least 5 bytes arrive; receiveTimeout in milliseconds bounds the wait.
      while (socket.Available < 5)
      {
        if (IsThreadInterrupted() || (stopwatch.ElapsedMilliseconds >= receiveTimeout))
        {
          Log("socket.available=" + socket.Available, Logger.DEBUG);
          throw new LanbeniaException("nothing received", LanbeniaException.ExceptionCause.Unspecified);
        }
      }

      //if datatransfer was interrupted or socket was closed while waiting return null.
      if ((!socket.Connected) || IsThreadInterrupted())
      {
        return null;
      }

      int myBytesReceived = socket.Receive(receiveBytes);
      string returnMessage = Encoding.ASCII.GetString(receiveBytes, 0, myBytesReceived);

      // A very short first read is treated as a partial answer: one more read after 200 ms
      // is appended to it.
      if (returnMessage.Length < 16)
      {
        System.Threading.Thread.Sleep(200);
        myBytesReceived = socket.Receive(receiveBytes);
        returnMessage += Encoding.ASCII.GetString(receiveBytes, 0, myBytesReceived);
      }
      // Only this exact HTTP/1.0 status line is accepted; an HTTP/1.1 reply counts as failure.
      // Fewer than 15 characters throws in Substring.
      if (returnMessage.Substring(0, 15) != "HTTP/1.0 200 OK")
      {
        throw new LanbeniaException("server response was " + returnMessage, LanbeniaException.ExceptionCause.Unspecified);
      }
      Log("Server response:\r\n" + returnMessage, Logger.DEBUG);
      return returnMessage;
    }
  }
}
