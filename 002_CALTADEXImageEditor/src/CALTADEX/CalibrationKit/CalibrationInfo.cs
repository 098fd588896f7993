using System.Linq;
using System.Xml.Serialization;
using CALTADEX.Configuration;
using CALTADEX.CalibrationKit.Analysis;
using CALTADEX.Utilities;

namespace CALTADEX.CalibrationKit
{
    /// <summary>
    /// Class containing information about an individual calibration procedure, including information about the
    /// step wedge, curve type, image, and lookup table that was removed.
    /// </summary>
    public class CalibrationInfo
    {
        /// <summary>
        /// The wedge that has been removed from the image.
        /// </summary>
        public StepWedge wedge
        {
            // Every property has a public getter and setter and the class has an implicit
            // parameterless constructor, which XmlSerializer requires in order to write and
            // rebuild a record.
            get;
            set;
        }
        /// <summary>
        /// The curve type (i.e., polynomial degree) fit to the phasefunction for indentifying non-primary bits in that channel.
        /// </summary>
        public CurveType curveType
        {
            get;
            set;
        }
        /// <summary>
        /// A hash describing the image data (data only, not metadata).
        /// </summary>
        public string imageHash
        {
            get;
            set;
        }
        /// <summary>
        /// The full path to the original image file.
        /// </summary>
        public string imageFile
        {
            get;
            set;
        }
        /// <summary>
        /// A string identifying the computer on which calibration was performed.
        /// </summary>
        public string pc
        {
            get;
            set;
        }
        /// <summary>
        /// An ISO string representing the date and time that calibration was performed.
        /// </summary>
        public string timestamp
        {
            // Kept as a string, so nothing here checks that it is a valid ISO date and time.
            get;
            set;
        }
        /// <summary>
        /// A lookup table for adjusting the image's bit-depth-extended data.
        /// </summary>
        public double[] lookupTable
        {
            // Null until assigned, since the class sets no default; a reader must handle a record
            // that carries no table.
            get;
            set;
        }
        /// <summary>
        /// Indicates if the image has been manually inverted or not.
        /// </summary>
        public bool manuallyInverted
        {
            // Defaults to false, so a record that never sets it reads as not inverted.
            get;
            set;
        }
    }
}
