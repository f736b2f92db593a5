/*
 * Hands one byte array from the user side to a polling reader: SendDataToProgram stores it and
 * sets the flag, and GetDataFromUser clears the flag and returns the array.
 */
namespace NanoDll
{
    public abstract class ATransmissionListener
    {
        // attributes
        private byte[] mDataFromUser;
        private bool mThereIsNewDataFromUser;
        

        // methods
        public abstract void NewDataFromProgramReceived(byte[] data);

        public byte[] GetDataFromUser()
        {
            // A second send before this read overwrites the first array.
            mThereIsNewDataFromUser = false;
            return mDataFromUser;
        }

        public bool ThereIsNewData
        {
            get
            {
                return mThereIsNewDataFromUser;
            }
        }

        public void SendDataToProgram(byte[] data)
        {
            mDataFromUser = data;
            mThereIsNewDataFromUser = true;
        }
    }
}
