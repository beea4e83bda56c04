/*
 * Plain data holders: an XML-serialized record of file details and annotation-shape count, the two
 * AISG port label strings, one antenna model's file name with its annotation shapes and NGCR
 * entries, and a frequency band name with an in-use flag.
 */
using System.Collections.Generic;

namespace AnnotateDataServices
{
    /// <summary>
    /// Encapsulation of Info associate with each AntennaModel_Port_PortAnnotate_NGCR_Info
    ///  - Note that this class will be Serialized for persistency in XML format
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "ConfigInformation")]
    public class ConfigInformation
    {
        /// <summary>
        /// The Order values 1 to 6 fix the sequence in which XmlSerializer writes and expects these
        /// elements.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("FileName", Order = 1)]
        public string FileName;

        [System.Xml.Serialization.XmlElementAttribute("FileDescription", Order = 2)]
        public string FileDescription;

        [System.Xml.Serialization.XmlElementAttribute("DateCreated", Order = 3)]
        public string DateCreated;

        [System.Xml.Serialization.XmlElementAttribute("Version", Order = 4)]
        public string Version;

        [System.Xml.Serialization.XmlElementAttribute("Copyright", Order = 5)]
        public string Copyright;

        [System.Xml.Serialization.XmlElementAttribute("NumAnnotateShapes", Order = 6)]
        public int NumAnnotateShapes;
    }

    public static class AISG_PORT_NAME
    {
        /// <summary>
        /// Port shapes compare their label text to these exact strings, space included, to tell
        /// AISG ports from frequency ports.
        /// </summary>
        public static readonly string AISG_1 = "AISG 1";
        public static readonly string AISG_2 = "AISG 2";
    }

    public class AntennaModelAntShareInfo
    {
        public string AntennaModelFileName;
        public string NgcrDataAntennaModelName;
        public List<PortsAnnotateShape> annotateShapes;
        //AntennaModelNGCRdata AntennaModel data via NGCR2 file when AntennaModel file is loaded
        public List<AntennaModelNGCRdata> antennaModelNgcrList;

        public AntennaModelAntShareInfo()
        {
            // Only these two are initialized; antennaModelNgcrList and NgcrDataAntennaModelName
            // stay null until assigned.
            annotateShapes = new List<PortsAnnotateShape>();
            AntennaModelFileName = string.Empty;
        }
    }

    public class FreqBandItemInfo
    {
        public FreqBandItemInfo(bool isInUse, string FreqBandName)
        {
            IsFreqBandInUse = isInUse;
            // The parameter shares the property's name, so this. is needed to set the property.
            this.FreqBandName = FreqBandName;
        }
        public bool IsFreqBandInUse { get; set; }
        public string FreqBandName { get; set; }
    }
}
