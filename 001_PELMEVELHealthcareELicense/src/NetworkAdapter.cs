using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;

namespace PELMEVEL.Healthcare.ELicense
{
    /// <summary>
    /// This class hold informations about network interfaces
    /// </summary>
    public class NetworkAdapter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdapter" /> class.
        /// </summary>
        /// <param name="networkInterface">The network interface.</param>
        public NetworkAdapter(NetworkInterface networkInterface)
        {
            MacAdress = string.Empty;

            // An adapter without a hardware address keeps an empty MacAdress rather than null.
            string macAdress = networkInterface.GetPhysicalAddress().ToString().Trim();

            if (!string.IsNullOrEmpty(macAdress))
            {
                MacAdress = macAdress;
            }

            Description = networkInterface.Description;
            Name = networkInterface.Name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The description of the adapter
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// General name of the adapter
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// The mac adress of this network adapter
        /// </summary>
        public string MacAdress
        {
            get;
            private set;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Converts this instance to a string representation
        /// </summary>
        /// <returns>
        /// The  converted string
        /// </returns>
        public override string ToString()
        {
            // Formats as "address, (name, description)"; the address part is empty when the
            // adapter has none.
            return MacAdress + ", (" + Name + ", " + Description + ")";
        }

        /// <summary>
        /// Determines whether this network adapter is preferrable.
        /// </summary>
        /// <param name="listOfLowPrioStrings">The list of low prio strings.</param>
        /// <returns>
        /// True if this network adapter should be preferred over other addresses
        /// </returns>
        public bool HighPrio(List<string> listOfLowPrioStrings)
        {
            // A null list or null name or description is caught here, logged, and the adapter is
            // treated as low priority.
            try
            {
                foreach (string lowPrioString in listOfLowPrioStrings)
                {
                    if (Description.ToUpper(CultureInfo.InvariantCulture).Contains(lowPrioString.ToUpper(CultureInfo.InvariantCulture)))
                    {
                        return false;
                    }
                    if (Name.ToUpper(CultureInfo.InvariantCulture).Contains(lowPrioString.ToUpper(CultureInfo.InvariantCulture)))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                LogFile.Out("ERROR: " + e.Message + Environment.NewLine +
                    Environment.NewLine + e);
            }

            return false;
        }
        #endregion
    }
}
