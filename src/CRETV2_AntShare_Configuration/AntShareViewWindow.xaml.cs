/*
 * Shows an antenna model's picture on a canvas, overlays its port annotation shapes, and labels
 * them from a byte map of antenna-sharing records. On load it finds the single matching image in
 * the config folder, then loads the annotation shapes, then the NGCR drive-rod data, and only then
 * decodes the map, because decoding looks up entries in both lists. Decoding links each AISG port
 * to its drive rods and protocol and builds the summary text shown under the picture. Left clicks
 * on the canvas are marked handled before they reach its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using DiagramDesigner1;
using AnnotateDataServices;
using System.Text;

namespace CRETV2_AntShare_Configuration
{
    /// <summary>
    /// Interaction logic for AntShareViewWindow.xaml
    /// </summary>
    public partial class AntShareViewWindow : Window
    {
        public static string ANT_SHARE_CONFIG_FOLDER { get { return GLOBAL_DATA.ANT_SHARE_CFG_FOLDER; } }
        /// <summary>
        /// Must be set by the caller before the window loads; if it is empty, Window_Loaded closes
        /// the window.
        /// </summary>
        public string AntennaModelName = string.Empty;
        /// <summary>
        /// Raw sharing map decoded by LoadAntennaShareMapConnections; if it is null when the window
        /// loads, the window closes.
        /// </summary>
        public byte[] AntennaModelMap;
        
        private List<PortsAnnotateShape> annotateShapesList = new List<PortsAnnotateShape>();
        private List<AntennaModelNGCRdata> antennaModelNgcrList = new List<AntennaModelNGCRdata>();
        /// <summary>
        /// Summary built while decoding the map; it stays empty when no type-2 record is decoded,
        /// and then no info text is shown.
        /// </summary>
        private string antShareMapInfoStr = string.Empty;

        public AntShareViewWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Either missing input closes the window at once, before any folder or file is
            // touched.
            if (string.IsNullOrEmpty(AntennaModelName) || AntennaModelMap == null)
            {
                Close();
                return;
            }

            Title = "Antenna Share Configuration";

            try
            {
                //load diagram drawn on the canvas
                string antShareConfigFolder = string.Format(@".\{0}", ANT_SHARE_CONFIG_FOLDER);
                // The path is relative to the current working directory; the folder is created so
                // that the file enumeration below has a directory to search.
                if (!Directory.Exists(antShareConfigFolder))
                {
                    Directory.CreateDirectory(antShareConfigFolder);
                }
                
                // Matches files whose names begin with the model name and end in .png or .jpg,
                // with case ignored through ToLower.
                List<string> flist = Directory.EnumerateFiles(antShareConfigFolder, string.Format("{0}*.*", AntennaModelName), SearchOption.TopDirectoryOnly).Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg")).ToList<string>();
                // With no match or with several matches nothing is loaded, so the canvas stays
                // empty and no map info is shown.
                if (flist.Count() == 1)
                {
                    //load the model model picture
                    AnnotateDataHelper.LoadFileImageToCanvas(img_Canvas, flist[0]);

                    //load ngcr data
                    LoadPortsAnnotateShapeData();
                    // NGCR data must be loaded before the map, because drive-rod bytes are
                    // resolved against this list.
                    LoadAnntenaModelNgcr2Data();
                    LoadAntennaShareMapConnections();
                }

                // Shows the info block only when decoding produced text, that is, when at least
                // one type-2 record was read.
                if (!string.IsNullOrEmpty(AntennaModelName) && !string.IsNullOrEmpty(antShareMapInfoStr))
                {
                    AntShareMapInfoText.Inlines.Add( new Run("ANTENNA MODEL: ") { FontWeight = FontWeights.Bold });
                    AntShareMapInfoText.Inlines.Add(AntennaModelName);
                    AntShareMapInfoText.Inlines.Add("\r\n");
                    AntShareMapInfoText.Inlines.Add(new Run("ANTENNA SHARE MAP INFO: ") { FontWeight = FontWeights.Bold });
                    AntShareMapInfoText.Inlines.Add(antShareMapInfoStr);
                }

                img_Canvas.PreviewMouseLeftButtonDown += Img_Canvas_PreviewMouseLeftButtonDown;
            }
            catch (Exception)
            {
                // Any exception thrown during loading ends here: the user is told to reinstall and
                // the window closes.
                MessageBox.Show(string.Format("Failed to load support files for Antenna Model: {0}, \nReinstall the ATCLite package", Path.GetFileNameWithoutExtension(AntennaModelName)), "Open Antenna Annotations", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
            }
        }

        private void LoadPortsAnnotateShapeData()
        {
            if (string.IsNullOrEmpty(AntennaModelName))
            {
                return;
            }

            string filepath = string.Format(@".\{0}\{1}.ANNOTD_", ANT_SHARE_CONFIG_FOLDER, AntennaModelName);
            annotateShapesList.Clear();
            // Replaces the list with the helper's result, which may be null; the check below
            // guards the loop.
            annotateShapesList = AnnotateDataHelper.LoadFromXMLFile(filepath);
            if (annotateShapesList != null && annotateShapesList.Count > 0)
            {
                //create AnnotateShape and add it to the canvas
                foreach (var item in annotateShapesList)
                {
                    // The shape is generated first, then added to the canvas, given a connector
                    // template and placed at its saved start location.
                    item.GeneratePortsAnnotateShape();
                    this.img_Canvas.Children.Add(item.ShapeDesignItem);
                    this.img_Canvas.SetConnectorDecoratorTemplate(item.ShapeDesignItem);
                    Canvas.SetLeft(item.ShapeDesignItem, item.StartLocation.X);
                    Canvas.SetTop(item.ShapeDesignItem, item.StartLocation.Y);

                    //set AISG port to require SRET protocol by default
                    if (item.IsPortAISG())
                    {
                        // Sets the SRET default; a map record for this port later overrides it
                        // with its own protocol.
                        item.SetPortProtocolMode(PROTO_MODE_TYPE.PROTO_MODE_SRET, true);
                    }
                }
            }
        }

        private void LoadAnntenaModelNgcr2Data()
        {
            if (string.IsNullOrEmpty(AntennaModelName))
            {
                return;
            }

            string fpath = string.Format(@".\{0}\{1}.ngcr2", ANT_SHARE_CONFIG_FOLDER, AntennaModelName);
            if (!File.Exists(fpath))
            {
                // Falls back to the .ngcr2e name without checking that this file exists.
                fpath = string.Format(@".\{0}\{1}.ngcr2e", ANT_SHARE_CONFIG_FOLDER, AntennaModelName);
            }

            if (antennaModelNgcrList != null)
            {
                antennaModelNgcrList.Clear();
            }
            antennaModelNgcrList = AntennaModelNGCRdata.LoadNGCR2DataFromFile(fpath);
        }

        private void LoadAntennaShareMapConnections()
        {
            int index = 0;
            PortsAnnotateShape item = null;
            antShareMapInfoStr = string.Empty;
            StringBuilder antShareMapStrBuilder = new StringBuilder();

            // Records are laid out as [type][length][length payload bytes]. For bytes 02 04 03 11
            // 41 42: type 2, length 4, AISG 3, protocol 17 gives SRET, and drive rods 0x41 and
            // 0x42 follow, giving "AISG 3 (SRET) -> band-ngcr,band-ngcr", after which index is 6.
            while (index < AntennaModelMap.Length)
            {
                int recordType = (index < AntennaModelMap.Length) ? Convert.ToInt32(AntennaModelMap[index]) : 0;
                index++;
                // A trailing type byte with no length byte gets length 0, and the loop then ends.
                int recordLength = (index < AntennaModelMap.Length) ? Convert.ToInt32(AntennaModelMap[index]) : 0;
                index++;
                // Only type-2 records that hold at least the AISG id and protocol and whose
                // payload fits in the remaining bytes are decoded; other records are skipped whole.
                if (recordType == 2 && recordLength > 1 && (index + recordLength) <= AntennaModelMap.Length)
                {
                    int AisgID = Convert.ToInt32(AntennaModelMap[index]);
                    index++;
                    if (string.IsNullOrEmpty(antShareMapStrBuilder.ToString()))
                    {
                        antShareMapStrBuilder.Append(string.Format("AISG {0}", AisgID));
                    }
                    else
                    {
                        antShareMapStrBuilder.Append(string.Format("; AISG {0}", AisgID));
                    }
                    
                    int ProtoValue = Convert.ToInt32(AntennaModelMap[index]);
                    index++;
                    // 1 maps to MRET_100A and 17 to SRET; any other value gives NONE, which the
                    // label below still prints as "MRET".
                    PROTO_MODE_TYPE protoType = ProtoValue == 1 ? PROTO_MODE_TYPE.PROTO_MODE_MRET_100A :
                        ProtoValue == 17 ? PROTO_MODE_TYPE.PROTO_MODE_SRET : PROTO_MODE_TYPE.PROTO_MODE_NONE;
                    antShareMapStrBuilder.Append(string.Format(" ({0}) -> ", protoType == PROTO_MODE_TYPE.PROTO_MODE_SRET ? "SRET" : "MRET"));

                    int count = 0;
                    StringBuilder assocNGCRs = new StringBuilder();
                    // The length counts the AISG id and protocol bytes, so recordLength - 2 drive
                    // rod bytes follow.
                    while (index < AntennaModelMap.Length && count < (recordLength - 2))
                    {
                        int DriveID = Convert.ToInt32(AntennaModelMap[index]);
                        string bandInfo = string.Empty;
                        // The drive-rod byte is turned into a one-character id, for example 65
                        // becomes "A", which finds the NGCR id and band info.
                        string ngcrID = AntennaModelNGCRdata.GetDArrayIDforDriveRodID(antennaModelNgcrList, Convert.ToChar(DriveID).ToString(), out bandInfo);
                        if (!string.IsNullOrEmpty(ngcrID))
                        {
                            // Each drive rod's port shape is tagged with the AISG port name that
                            // controls it.
                            item = MainWindow.GetPortAnnotateShapeData(annotateShapesList, ngcrID);
                            if (item != null)
                            {
                                item.AssociatedPort = string.Format("AISG {0}", AisgID);
                            }
                        }
                        // The id is appended even when empty, so the port list keeps one entry per
                        // drive-rod byte.
                        assocNGCRs.Append(ngcrID);
                        index++;
                        count++;
                        antShareMapStrBuilder.Append(string.Format("{0}-{1}", bandInfo, ngcrID));

                        // Separators go only between entries, never after the last one.
                        if (count < (recordLength - 2))
                        {
                            assocNGCRs.Append(";");
                            antShareMapStrBuilder.Append(",");
                        }
                    }

                    // The AISG port shape, found by its "AISG n" name, receives the
                    // semicolon-joined NGCR ids and the record's protocol.
                    item = MainWindow.GetPortAnnotateShapeData(annotateShapesList, string.Format("AISG {0}", AisgID));
                    if (item != null)
                    {
                        item.AssociatedPort = assocNGCRs.ToString();
                        item.SetPortProtocolMode(protoType);
                    }
                }
                else
                {
                    // Skips a whole record that is not decoded; a length running past the end
                    // pushes index beyond Length, and the loop stops.
                    index += recordLength;
                }
            }

            antShareMapInfoStr = antShareMapStrBuilder.ToString();
        }

        private void Img_Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled in the tunnelling preview phase, so the canvas's children never receive
            // left-button presses.
            e.Handled = true;
        }
    }
}
