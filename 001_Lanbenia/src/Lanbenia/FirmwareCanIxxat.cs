/*
 * Handles a controller running its firmware over CAN, using single OD reads and writes through an
 * OdAccessCanIxxat module. VmmUpload sends a file in 1024-byte blocks to 0x1F50:2. After each
 * block it triggers a store, then polls 0x1F51:2 and the error object 0x1F57:2 before sending the
 * next. VmmErase is a single write. The remaining methods read one object each: a masked device
 * type for the mode check, and strings for the versions, name and serial number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Lanbenia
{
    class FirmwareCanIxxat : Firmware
    {


        public FirmwareCanIxxat() : base()
        {
            // add all modules here
            mOdAccess = (OdAccess)AddModule(new OdAccessCanIxxat());                                   
        }


        protected override void SetConfiguration(ConfigurationValues config)
        {
        }

        protected override ConfigurationTypes GetConfiguration()
        {
            return null;
        }

        public override void VmmUpload(String filename)
        {
            Log("VmmUpload", Logger.DEBUG);


            // check if file exists
            if (File.Exists(filename) == false)
            {
                throw new LanbeniaException("file " + filename + " not found", LanbeniaException.ExceptionCause.Unspecified);
            }



            // Written once before any block; each block below is then followed by its own store
            // command.
            mOdAccess.OdWrite(0x1F51, 2, 0x11, 0);



            // open file
            using ( FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read) )
            using ( BinaryReader binaryReader = new BinaryReader(fileStream) )
	        {
                // e.g. a 2500-byte file gives blocks at 0, 1024 and 2048. The last carries 452
                // file bytes and 572 bytes of 0xFF padding.
                for (int i = 0; i < fileStream.Length; i += 1024)
                {

                    // read data
                    byte[] vmmData = new byte[1024];
                    // make array of 1024 entries = 0xFF
                    for (int j = 0; j < 1024; j++)
                    {
                        vmmData[j] = 0xFF;
                    }
                    // Read may return fewer than 1024 bytes. Whatever it leaves unfilled stays
                    // 0xFF, so every block written is full length.
                    binaryReader.Read(vmmData, 0, 1024);



                    // send data
                    mOdAccess.OdWriteArray(0x1F50, 2, new List<Byte>(vmmData));

                    mOdAccess.OdWrite(0x1F51, 2, 0x12, 0);     // Store VMM


                    // wait for confirmation that data is stored (timeout 500ms)
                    Stopwatch lTimer = new Stopwatch();
                    lTimer.Start();
                    while (true)
                    {
                        // 0x1F51:2 reading back 0 marks the store as finished. Only then is
                        // 0x1F57:2 read, and a nonzero value aborts the upload.
                        if (mOdAccess.OdRead(0x1F51, 2, 0) == 0)
                        {
                            UInt32 errorCode = mOdAccess.OdRead(0x1F57, 2, 0);
                            if (errorCode != 0)
                            {
                                throw new LanbeniaException("error while uploading VMM: 0x1F57:2 was " + errorCode + " but should be 0. PLEASE ERASE VMM!", LanbeniaException.ExceptionCause.Unspecified);
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Polled without pause; the 500 ms limit counts from this block's store
                        // command.
                        if (lTimer.ElapsedMilliseconds > 500)
                        {
                            throw new LanbeniaException("error while uploading VMM: 0x1F51:2 did not become 0 within 500ms. PLEASE ERASE VMM!", LanbeniaException.ExceptionCause.Unspecified);
                        }
                    }
                }
	        }

            Log("...VMM uploaded", Logger.DEBUG);
        }


        public override void VmmErase()
        {
            Log("erasing VMM...", Logger.DEBUG);

            // delete VMM
            mOdAccess.OdWrite(0x1F51, 2, 0x10, 0); 

            Log("...VMM erased. PLEASE RESTART CONTROLLER!", Logger.APPLICATION);
        }


        public override Boolean CheckIfInFirmwareMode()
        {
            // Only the low 16 bits count; e.g. 0x00020192 passes and 0x00020191 does not.
            if ((mOdAccess.OdRead(0x1000, 0, 4) & 0xFFFF) != 0x192)
            {
                return false;
            }
            return true;
        }


        public override String GetFirmwareVersion()
        {
            return mOdAccess.OdReadString(0x100A, 0);

        }

        public override String GetHardwareVersion()
        {
            return mOdAccess.OdReadString(0x1009, 0);
        }

        public override String GetDeviceName()
        {
            return mOdAccess.OdReadString(0x1008, 0);

        }

        public override String GetSerialNumber()
        {
            return mOdAccess.OdReadString(0x4040, 0);
        }
	 }
}
