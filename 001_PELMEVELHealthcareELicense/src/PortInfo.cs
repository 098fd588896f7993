/*
 * Holds a display name, port number and Protocol value for one port as plain settable properties.
 */
namespace PELMEVEL.Healthcare.ELicense
{
    public class PortInfo
    {
        /// <summary>
        /// Starts as an empty string, so DisplayName is non-null unless assigned null.
        /// </summary>
        private string mDisplayName = string.Empty;
        private int mPortNumber;
        private Protocol mProtocol;

        public string DisplayName
        {
            get { return mDisplayName; }
            set { mDisplayName = value;}
        }

        public int PortNumber
        {
            get { return mPortNumber; }
            set { mPortNumber = value; }
        }

        public Protocol Protocol
        {
            get { return mProtocol; }
            set { mProtocol = value; }
        }
    }
}
