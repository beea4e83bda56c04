/*
 * Lets the user open an antenna model picture with its annotated port shapes and factory band
 * data, link each frequency-band shape to one of two AISG port shapes, and save or reload those
 * links as a short binary record. All state sits in currentAntModelInfo: its annotateShapes list,
 * its antennaModelNgcrList and the AssociatedPort string on every shape, which holds the link from
 * both ends; UpdateAntennaShareMapList redraws the list box from that state after each change. The
 * menu open path loads the image, then the band data, then the shapes, and checks that every band
 * has a shape; the command-line path loads shapes before band data and then applies a record
 * passed in memory. Saving checks that every band is mapped, writes a 'CASM' 0xFA header followed
 * by typed blocks, and LoadDataFromCASMCFGbuffer reads the same layout back. The command bindings'
 * CanExecute handlers enable or disable commands and controls from isImageLoaded and from whether
 * either AISG shape has a link.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Diagnostics;
using DiagramDesigner1;
using AnnotateDataServices;   
using System.Xml.Linq;

namespace CRETV2_AntShare_Configuration
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set true only after the image, band data and shapes of a model have loaded without an
        /// exception; the context menu, the configuration-open command and the save command all
        /// depend on it.
        /// </summary>
        private bool isImageLoaded = false;
        /// <summary>
        /// Set by the creator of the window before it loads; when it and cmdArgAntennaShareMap are
        /// both non-empty, Window_Loaded takes the command-line path and uses this value as a
        /// file-name prefix.
        /// </summary>
        public string cmdArgAntennaModel { get; set; }
        /// <summary>
        /// Holds a CASM record without its five header bytes; LoadDataFromParamAntShareInfo adds
        /// the header before parsing.
        /// </summary>
        public byte[] cmdArgAntennaShareMap { get; set; }

        #region Availability Object
        /// <summary>
        /// The one model object for the window; Window_Loaded hands the same instance to
        /// img_Canvas, and the load methods replace its lists rather than the object itself, so the
        /// canvas and this window keep sharing one instance.
        /// </summary>
        private AntennaModelAntShareInfo currentAntModelInfo = new AntennaModelAntShareInfo();
        #endregion
        /// <summary>
        /// Decides whether the tip popup opens after a successful model open; the popup checkbox
        /// handler sets it to the opposite of the box.
        /// </summary>
        private bool IsShowPopupWindow = true;
        #region UI Event Handler and Functions

        /// <summary>
        /// The command-line properties are reset here, so a caller has to set them after
        /// construction and before the Loaded event fires, because Window_Loaded is where they are
        /// read.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            cmdArgAntennaModel = string.Empty;
            cmdArgAntennaShareMap = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF re-queries each CanExecute handler whenever it re-evaluates commands, so the
            // *_Enabled handlers below run many times; ConfigurationOpen_Enabled relies on that to
            // keep several controls in step with isImageLoaded.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, SelectAll_Executed, SelectAll_Enabled));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, Delete_Executed, Delete_Enabled));
            this.CommandBindings.Add(new CommandBinding(AntShareCommands.ConfigurationOpenCmd, ConfigurationOpen_Executed, ConfigurationOpen_Enabled));
            this.CommandBindings.Add(new CommandBinding(AntShareCommands.ConfigurationSaveCmd, ConfigurationSave_Executed, ConfigurationSave_Enabled));
            this.CommandBindings.Add(new CommandBinding(AntShareCommands.ConfigurationExportCmd, ConfigurationExport_Executed, ConfigurationExport_Enabled));        

            isImageLoaded = false;
            img_Canvas.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Img_Canvas_PreviewMouseLeftButtonDown);
            // The handler is attached through the DesignerCanvas type itself, not through
            // img_Canvas, so any status change it reports rebuilds this window's list.
            DesignerCanvas.DesignCanvasUIStatusChangedEvent += new DesignerCanvas.DesignCanvasUIStatusChangedDelegate(DesignerCanvas_DesignCanvasUIStatusChanged);
            // The canvas gets the model object before any model is loaded; later loads fill that
            // same object.
            img_Canvas.CurrentAntennaModelInfo = currentAntModelInfo;

            // Both arguments must be present: a model name with an empty or null map, or a map
            // without a name, leaves the window empty until the user opens a model.
            if (!string.IsNullOrEmpty(cmdArgAntennaModel) && (cmdArgAntennaShareMap != null && cmdArgAntennaShareMap.Length > 0))
            {
                SetupAntennaShareCfgAnnotMap_CmdArgs();
            }
        }

        /// <summary>
        /// Any status change reported by the canvas leads to a full rebuild of the mapping list,
        /// whatever the args hold.
        /// </summary>
        void DesignerCanvas_DesignCanvasUIStatusChanged(object sender, List<object> args)
        {
            UpdateAntennaShareMapList();
        }

        /// <summary>
        /// Rebuilds the list box from scratch: for each AISG shape it writes one line per entry in
        /// its ';'-separated AssociatedPort. For example an SRET AISG shape linked to "B1;B2",
        /// where B1 has port_band_no 3 and array id B1, gives the line "label (SRET) &lt;--&gt;
        /// RET3-B1" and a second line for B2.
        /// </summary>
        private void UpdateAntennaShareMapList()
        {
            lboxAntShareMap.Items.Clear();
            if (currentAntModelInfo.annotateShapes.Count>0)
            {
                string listItem = string.Empty;
                foreach (var portAnnotInfo in  currentAntModelInfo.annotateShapes)
                {
                    bool isMapping = false;
                    // Only AISG shapes are listed; band shapes hold the back link to their AISG
                    // shape, so listing them too would show each link twice.
                    if (portAnnotInfo.IsPortAISG())
                    {
                        isMapping = true;
                    }

                    if (isMapping)
	                {
                        // RemoveEmptyEntries drops empty pieces, so "B1;;B2;" gives two entries
                        // and an empty AssociatedPort adds no line at all.
                        string[] associatedPortList = portAnnotInfo.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        if (associatedPortList != null && associatedPortList.Length > 0)
                        {
                            foreach (var assocPortStr in associatedPortList)
                            {
                                string prtLabelStr = assocPortStr;
                                string arrayIdentifier = assocPortStr;
                                // When no band record matches the entry, prtLabelStr and
                                // arrayIdentifier both keep the raw entry text, so the line reads
                                // "entry-entry".
                                AntennaModelNGCRdata ngcrDataObj = GetNGCRDataObjForBandLabel(assocPortStr);
                                if (ngcrDataObj != null)
                                {
                                    prtLabelStr = string.Format("RET{0}", ngcrDataObj.port_band_no);
                                    arrayIdentifier = ngcrDataObj.port_array_id;
                                }
                               listItem = string.Format("{0} ({1}) <--> {2}-{3}", portAnnotInfo.PortLabelText, GetProtoModeName(portAnnotInfo.GetPortProtocolMode()),
                                            prtLabelStr, arrayIdentifier);
                               lboxAntShareMap.Items.Add(listItem);
                            }
                        }
                    }
                    // Traced for every shape, mapped or not, so the trace shows the band shapes'
                    // back links as well.
                    Trace.WriteLine(string.Format("DesignCanvasUIStatusChanged: PortLabel:{0} AssocPortStr:{1}", portAnnotInfo.PortLabelText, portAnnotInfo.AssociatedPort));
                }
            }
        }

        /// <summary>
        /// Turns the protocol mode into list text; any value other than SRET or MRET returns an
        /// empty string, so the list shows "()" for such a port.
        /// </summary>
        private string GetProtoModeName(PROTO_MODE_TYPE proto_Mode)
        {
            string modeString = string.Empty;
            if (proto_Mode == PROTO_MODE_TYPE.PROTO_MODE_SRET)
            {
                modeString = "SRET";
            }
            else if (proto_Mode == PROTO_MODE_TYPE.PROTO_MODE_MRET)
            {
                modeString = "MRET";
            }
            return modeString;
        }
        
        /// <summary>
        /// Subscribed in Window_Loaded but does nothing, so left clicks on the canvas pass through
        /// unchanged.
        /// </summary>
        private void Img_Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Opens a model. Everything is reset before the dialog is shown, so cancelling the dialog
        /// leaves a blank canvas rather than the model that was open.
        /// </summary>
        private void mnuFileOpen_Click(object sender, RoutedEventArgs e)
        {
           OpenAnnotateFileWindow ccFileOpenWindow = new OpenAnnotateFileWindow();
            ccFileOpenWindow.ShowInTaskbar = false;
            ccFileOpenWindow.Owner = System.Windows.Application.Current.MainWindow;
            ccFileOpenWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ccFileOpenWindow.OpenFileType = OpenAnnotateFileWindow.OPENFILE_TYPE.ANNOTATE_FILE_OPEN;

            currentAntModelInfo.annotateShapes.Clear();
            // Slider value 8 gives an image opacity of 0.8 through ImageOpacitySlider_ValueChanged
            // (value divided by 10), which is above the 0.5 limit, so port labels stay visible.
            ImageOpacitySlider.Value = 8;
            // Removes drawn connection lines and the canvas selection; the shape list was already
            // emptied on the line above.
            ClearAllConnectionInfo();
            UpdateAntennaShareMapList();
            currentAntModelInfo.AntennaModelFileName = string.Empty;
            img_Canvas.Background = System.Windows.Media.Brushes.White;
            img_Canvas.Children.Clear();
            isImageLoaded = false;
            gb_Image.Header = "Antenna Model: ";
            if (ccFileOpenWindow.ShowDialog() == true)
            {
                try
                {
                    // The folder of the chosen file is created when it does not exist yet.
                    if (!Directory.Exists(Path.GetDirectoryName(ccFileOpenWindow.OpenedFileName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(ccFileOpenWindow.OpenedFileName));
                    }
                    currentAntModelInfo.AntennaModelFileName = ccFileOpenWindow.OpenedFileName;

                    // Order matters: the band data must be loaded before the check below, which
                    // counts its entries, and before the shapes are used by any menu.
                    AnnotateDataHelper.LoadFileImageToCanvas(img_Canvas, currentAntModelInfo.AntennaModelFileName);
                    gb_Image.Header = "Antenna Model: " + Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName);
                    LoadAnntenaModelNgcr2Data();
                    LoadPortsAnnotateShapeData();

                    // Each band record with an array id must have a frequency-band shape. For
                    // example 4 records of which 2 have array ids need exactly 2 band shapes; 1 or
                    // 3 shapes, or a null list, make the open fail.
                    List<PortsAnnotateShape> freqPortList = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
                    int count = 0;
                    foreach (var ngcrObj in currentAntModelInfo.antennaModelNgcrList)
                    {
                        if (!string.IsNullOrEmpty(ngcrObj.port_array_id))
                            count++;
                    }   
                    if (freqPortList == null || (freqPortList != null && freqPortList.Count != count))
                    {
                        // Thrown on purpose so the catch below resets the canvas exactly as for a
                        // file error.
                        throw new Exception("Annotations for Frequency Bands not available for this Antenna Model!");
                    }

                    // Set only after every step above succeeded; the catch sets it back to false.
                    isImageLoaded = true;

                    if (IsShowPopupWindow)
                    {
                        ShowTipPopup.IsOpen = true;
                    }
                }
                catch (Exception ex)
                {
                    // The canvas, flag and shape list go back to the blank state; the exception is
                    // logged and shown with the model's base name.
                    img_Canvas.Background = System.Windows.Media.Brushes.White;
                    img_Canvas.Children.Clear();
                    isImageLoaded = false;
                    currentAntModelInfo.annotateShapes.Clear();

                    GeneralUtility.WriteToLogExceptionInfo("Open Annotation ", ex);
                    MessageBox.Show(string.Format("Failed to load support files for Antenna Model: {0}, \nReinstall the ATCLite package\n\nDetails: {1}\n", Path.GetFileNameWithoutExtension(ccFileOpenWindow.OpenedFileName), ex.Message),
                                    "Image Annotate File Open", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Closing the window goes through the normal WPF close path, so any Closing handlers still
        /// run.
        /// </summary>
        private void mnuFileExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Connect Menu and Context Menu Handlers
        /// <summary>
        /// Saves the mapping. It refuses when neither AISG shape has a link, and when the total
        /// number of linked entries differs from the number of band records with an array id.
        /// </summary>
        private void ConfigFile_Save_Click(object sender, RoutedEventArgs e)
        {
            if ((!IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_1) && (!IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_2))))
            {
                MessageBox.Show("No Antenna Share mapping available to save", "Antenna Configuration", MessageBoxButton.OK, MessageBoxImage.Error); 
                return;
            }

            // Both AISG shapes are looked up by their fixed names; their AssociatedPort strings
            // are split to count how many bands each one drives.
            PortsAnnotateShape aisg1AnnotateInfo = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, AISG_PORT_NAME.AISG_1);
            PortsAnnotateShape aisg2AnnotateInfo = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, AISG_PORT_NAME.AISG_2);

            string[] aisg1AssocPortList = aisg1AnnotateInfo.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] aisg2AssocPortList = aisg2AnnotateInfo.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            
            int mappedcount = 0;
            if (aisg1AssocPortList != null && aisg2AssocPortList != null)
            {
                // Entries are counted, not distinct bands. For example AISG 1 with "B1;B2" and
                // AISG 2 with "B3" give 3, which passes only when exactly 3 band records have an
                // array id.
                mappedcount = aisg1AssocPortList.Length + aisg2AssocPortList.Length;
            }

            int freqCount = 0;
            foreach (var ngcrObj in currentAntModelInfo.antennaModelNgcrList)
            {
                if (!string.IsNullOrEmpty(ngcrObj.port_array_id))
                    freqCount++;
            }  


            if (mappedcount != freqCount)
            {
                MessageBox.Show("Antenna Share mapping is not complete! (map all the frequency bands)", "Antenna Configuration", MessageBoxButton.OK, MessageBoxImage.Error);  
                return;
            }

            OpenAnnotateFileWindow saveFileDialog = new OpenAnnotateFileWindow();
            saveFileDialog.ShowInTaskbar = false;
            saveFileDialog.Owner = System.Windows.Application.Current.MainWindow;
            saveFileDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            saveFileDialog.OpenFileType = OpenAnnotateFileWindow.OPENFILE_TYPE.CONFIG_FILE_SAVE;
            // The suggested file name travels to the dialog in InputArgs[0], and the dialog hands
            // the chosen name back in the same slot.
            saveFileDialog.InputArgs = new List<object>(1) { GetAntennaConfigFileName() };
            if (saveFileDialog.ShowDialog() == true)
            {
                // Only a file name is passed; SaveDataToCASMCFGFile places it under the data
                // folder.
                SaveDataToCASMCFGFile((string)saveFileDialog.InputArgs[0]);
            }   
        }

        /// <summary>
        /// Loads a saved mapping for the current model. The model's base name goes to the dialog so
        /// it can offer matching files.
        /// </summary>
        private void ConfigFile_Open_Click(object sender, RoutedEventArgs e)
        {
            OpenAnnotateFileWindow asmConfigFileOpenWindow = new OpenAnnotateFileWindow();
            asmConfigFileOpenWindow.ShowInTaskbar = false;
            asmConfigFileOpenWindow.Owner = System.Windows.Application.Current.MainWindow;
            asmConfigFileOpenWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            asmConfigFileOpenWindow.OpenFileType = OpenAnnotateFileWindow.OPENFILE_TYPE.CONFIG_FILE_OPEN;
            asmConfigFileOpenWindow.InputArgs = new List<object>(1) { Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName) };
         
            if (asmConfigFileOpenWindow.ShowDialog() == true)
            {
                // Existing links and lines are cleared before the file is read, so a failed load
                // leaves no links from before.
                ClearAllConnectionInfo();
                if (!Directory.Exists(Path.GetDirectoryName(asmConfigFileOpenWindow.OpenedFileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(asmConfigFileOpenWindow.OpenedFileName));
                }
                 // A false result (bad header, wrong model name or no mapping block) stops here
                 // without refreshing the list.
                 if (!LoadDataFromCASMCFGFile(asmConfigFileOpenWindow.OpenedFileName))
                 {
                    return;
                 }
                 // Re-applies each AISG shape's links pair by pair so band shapes and AISG shapes
                 // point at each other.
                 ShowConnectionsUIForLoadedAnnotateData22();

                 UpdateAntennaShareMapList();
            }

        }

        /// <summary>
        /// Deletes the selected connections, or all connections of selected shapes, together with
        /// the links they stand for, then refreshes the list.
        /// </summary>
        public void mnuConnectionDelete_Click(object sender, RoutedEventArgs e)
        {
            var selectedItems = img_Canvas.SelectedItems;
            DeleteSelectedConnections(selectedItems);
            UpdateAntennaShareMapList();
        }

        #endregion

        #region Canvas Context Menu Handlers
        /// <summary>
        /// Replaces the default context menu with one built for the shape under the mouse: an AISG
        /// menu, a band menu, or none.
        /// </summary>
        private void img_Canvas_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Trace.WriteLine(string.Format("    MainWindow: img_Canvas_ContextMenuOpening: e.Source[{0}]", e.Source));
            // Marking the event handled stops WPF from opening the canvas's previous menu; the
            // chosen menu is opened by hand below.
            e.Handled = true;

            // No menu at all until a model is loaded and has shapes.
            if (!isImageLoaded || currentAntModelInfo.annotateShapes.Count == 0)
                return;
            DesignerItem currentSrc = e.Source as DesignerItem;
            PortsAnnotateShape annotateInfo = null;
            ContextMenu itemMenu = null;
            if (currentSrc != null)
            {
                // The shape object comes from the DesignerItem's tag; clicks on anything else
                // leave it null and no menu opens.
                annotateInfo = currentSrc.AnnotateObjectTag;
            }
            
            if (annotateInfo != null)
            {
                if (annotateInfo.IsPortAISG())
                {
                    itemMenu = GenerateAISGcontextMenu(annotateInfo);
                }
                else if (annotateInfo.IsPortFREQ())
                {
                    itemMenu = GenerateFreqcontextMenu(annotateInfo);
                }
            }

            if (itemMenu != null)
            {
                img_Canvas.ContextMenu = itemMenu;
                // Assigned to the canvas and opened directly, since the default opening was
                // cancelled above.
                img_Canvas.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Toggles selection of the shape carried in the menu item's Tag. currentAnnotateSource
        /// tracks the first shape selected; unselecting that shape clears it, and selecting another
        /// shape while it is set leaves it unchanged.
        /// </summary>
        private void ContextMnuItem_Select_Click(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("  MnuItem_Click: Source " + e.Source);
            Trace.WriteLine("  MnuItem_Click: e.OriginalSource: " + e.OriginalSource);

            MenuItem selectMenuItem = e.Source as MenuItem;
            PortsAnnotateShape currentAnnotateObj = null;
            if (selectMenuItem != null)
            {
                currentAnnotateObj = selectMenuItem.Tag as PortsAnnotateShape;
            }

            if (currentAnnotateObj != null)
            {
                if (currentAnnotateObj.ShapeDesignItem.IsSelected)
                {
                    currentAnnotateObj.ShapeDesignItem.IsSelected = false;
                    img_Canvas.SelectedItems.Remove(currentAnnotateObj.ShapeDesignItem);
                    if (img_Canvas.currentAnnotateSource != null && img_Canvas.currentAnnotateSource == currentAnnotateObj)
                    {
                        img_Canvas.currentAnnotateSource = null;
                    }
                }
                else
                {
                    currentAnnotateObj.ShapeDesignItem.IsSelected = true;
                    img_Canvas.SelectedItems.Add(currentAnnotateObj.ShapeDesignItem);
                    if (img_Canvas.currentAnnotateSource == null)
                    {
                        img_Canvas.currentAnnotateSource = currentAnnotateObj;
                    }
                }
            }
        }

        /// <summary>
        /// Links an AISG shape to the band named by the menu header. If that band was linked to
        /// another AISG shape, the band is first removed from that shape's list, then the band
        /// points to this AISG shape and this AISG shape gets the band name.
        /// </summary>
        private void ContextMnuItem_AISG_Click(object sender, RoutedEventArgs e)
        {
            MenuItem selectMenuItem = e.Source as MenuItem;
            PortsAnnotateShape selectedAnnotateObj = null;
            PortsAnnotateShape associatedAnnotateObj = null;
            if (selectMenuItem != null)
            {
                selectedAnnotateObj = selectMenuItem.Tag as PortsAnnotateShape;
            }

            if (selectedAnnotateObj != null)
            {
                // The header is the band record's port_array_id set in GenerateAISGcontextMenu, so
                // the lookup only finds a shape whose PortLabelText equals that id.
                associatedAnnotateObj = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, (string)selectMenuItem.Header);
                if (associatedAnnotateObj != null)
                {
                    if (!string.IsNullOrEmpty(associatedAnnotateObj.AssociatedPort)) //other AISG port is associated
                    {
                        // The band's AssociatedPort holds the name of the AISG shape it was linked
                        // to, which is used here to find that shape.
                        PortsAnnotateShape otherAssocAnnotateShape = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, associatedAnnotateObj.AssociatedPort);
                        if (otherAssocAnnotateShape != null)
                        {
                            otherAssocAnnotateShape.RemoveAssociatedPort(associatedAnnotateObj.PortLabelText);
                        }
                    }
                    associatedAnnotateObj.AssociatedPort = selectedAnnotateObj.PortLabelText;
                }
                // Runs even when no band shape matched the header, so the AISG shape can get a
                // name without a matching back link.
                selectedAnnotateObj.AssociatedPort = (string)selectMenuItem.Header;
            }
            UpdateAntennaShareMapList();
        }

        /// <summary>
        /// Links a band shape to the AISG port named by the menu header, removes the band from its
        /// previous AISG shape, gives the new AISG shape the band's name, and ends any pending
        /// selection source.
        /// </summary>
        private void ContextMnuItem_FreqBand_Click(object sender, RoutedEventArgs e)
        {
            MenuItem selectMenuItem = e.Source as MenuItem;
            PortsAnnotateShape associatedAnnotateObj = null;
            PortsAnnotateShape selectedAnnotateObj = null;
            if (selectMenuItem != null)
            {
                selectedAnnotateObj = selectMenuItem.Tag as PortsAnnotateShape;
            }

            if (selectedAnnotateObj != null)
            {
                // The previous link has to be read before the next line overwrites it, or the old
                // AISG shape could not be found.
                string storedPort = selectedAnnotateObj.AssociatedPort;
                selectedAnnotateObj.AssociatedPort = (string)selectMenuItem.Header;
                if (!string.IsNullOrEmpty(storedPort)) //other AISG port is associated
                {
                    PortsAnnotateShape otherAssocAnnotateShape = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, storedPort);
                    if (otherAssocAnnotateShape != null)
                    {
                        otherAssocAnnotateShape.RemoveAssociatedPort(selectedAnnotateObj.PortLabelText);
                    }
                }
                associatedAnnotateObj = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, (string)selectMenuItem.Header);
            }
            // Only when the target AISG shape exists does the back link get written and the
            // selection source get reset.
            if (associatedAnnotateObj != null)
            {
                associatedAnnotateObj.AssociatedPort = selectedAnnotateObj.PortLabelText;
                if (img_Canvas.currentAnnotateSource != null)
                {
                    img_Canvas.currentAnnotateSource.ShapeDesignItem.IsSelected = false;
                    img_Canvas.currentAnnotateSource = null;
                }
               
            }

            UpdateAntennaShareMapList();
        }

        /// <summary>
        /// Removes links for the shape in the menu Tag. A band shape loses its one link on both
        /// ends; an AISG shape, after a Yes, clears every linked band and then itself. Afterwards
        /// the whole canvas selection is cleared.
        /// </summary>
        private void ContextMnuItem_DeleteConn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem selectMenuItem = e.Source as MenuItem;
            PortsAnnotateShape associatedAnnotateObj = null;
            PortsAnnotateShape selectedAnnotateObj = null;
            if (selectMenuItem != null)
            {
                selectedAnnotateObj = selectMenuItem.Tag as PortsAnnotateShape;
            }

            if (selectedAnnotateObj != null)
            {
                if (!string.IsNullOrEmpty(selectedAnnotateObj.AssociatedPort))
                {
                    // A band shape has a single partner, so one removal on each side is enough.
                    if (selectedAnnotateObj.IsPortFREQ())
                    {  // delete associated port on the other band port
                        associatedAnnotateObj = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, selectedAnnotateObj.AssociatedPort);
                        associatedAnnotateObj.RemoveAssociatedPort(selectedAnnotateObj.PortLabelText);
                        selectedAnnotateObj.RemoveAssociatedPort(associatedAnnotateObj.PortLabelText);
                        
                    }
                    else if (MessageBox.Show("All associations to this AISG port will be lost! \nDo you want to continue?", "Delete Associations", MessageBoxButton.YesNo, MessageBoxImage.Question)
                                            == MessageBoxResult.Yes)
                    {    //delete associated port for other bands
                        // Each listed band is cleared fully, since a band only ever points to one
                        // AISG shape.
                        string[] associatedPortList = selectedAnnotateObj.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var assocPort in associatedPortList)
                        {
                            associatedAnnotateObj = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, assocPort);
                            if (associatedAnnotateObj != null)
                            {
                                associatedAnnotateObj.ClearAllAssociatePorts();
                            }
                        }
                        selectedAnnotateObj.ClearAllAssociatePorts();
                    }

                    // Every selected item is deselected before the list is emptied, so no item
                    // stays marked selected without being in the list.
                    IList<ISelectable> selectedItems = img_Canvas.SelectedItems;
                    foreach (var item in selectedItems)
                    {
                        item.IsSelected = false;
                    }
                    img_Canvas.SelectedItems.Clear();
                    if (img_Canvas.currentAnnotateSource != null)
                    {
                        img_Canvas.currentAnnotateSource = null;
                    } 
                }
            }
            UpdateAntennaShareMapList();
        }

        /// <summary>
        /// Builds the AISG menu: Select or UnSelect, Delete Connection only when the shape is
        /// selected and linked, a separator, then a Connect To submenu with one item per band
        /// record that has an array id.
        /// </summary>
        private ContextMenu GenerateAISGcontextMenu(PortsAnnotateShape annotateInfo)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem menuItem = new MenuItem();

            if (annotateInfo.ShapeDesignItem.IsSelected)
            {
                menuItem.Header = "UnSelect";
            }
            else
            {
                menuItem.Header = "Select";
            }
            menuItem.Click += new RoutedEventHandler(ContextMnuItem_Select_Click);
            // The icon comes from a resource built into the assembly through a pack URI.
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/CRETV2_AntShare_Configuration;component/Resources/Images/accept.png")) };
            menuItem.Tag = annotateInfo;
            menu.Items.Add(menuItem);

            if (annotateInfo.ShapeDesignItem.IsSelected && !string.IsNullOrEmpty(annotateInfo.AssociatedPort))
            {
                menuItem = new MenuItem();
                menuItem.Header = "Delete Connection";
                menuItem.Click += new RoutedEventHandler(ContextMnuItem_DeleteConn_Click);
                menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/CRETV2_AntShare_Configuration;component/Resources/Images/Delete.png")) };
                menuItem.Tag = annotateInfo;
                menu.Items.Add(menuItem);
            }

            menu.Items.Add(new Separator());

            menuItem = new MenuItem();
            menuItem.Header = "Connect To:";
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/CRETV2_AntShare_Configuration;component/Resources/Images/stock_connect.png")) };

            if (currentAntModelInfo.antennaModelNgcrList!= null && currentAntModelInfo.antennaModelNgcrList.Count>0)
            {
                string associatedPortStr = annotateInfo.AssociatedPort;
                foreach (var portObj in currentAntModelInfo.antennaModelNgcrList)
                {
                    if (!string.IsNullOrEmpty(portObj.port_array_id))
                    {
                        MenuItem portItem = new MenuItem();
                        // The header text is also the key ContextMnuItem_AISG_Click uses to find
                        // the band shape, so it must equal that shape's PortLabelText.
                        portItem.Header = portObj.port_array_id;
                        // Ticks entries that are already in the ';'-separated list.
                        portItem.IsChecked = String.Format(";{0};", associatedPortStr).Contains(String.Format(";{0};", portObj.port_array_id));
                        // Each sub-item carries the AISG shape in its Tag, so the click handler
                        // knows which AISG port to link.
                        portItem.Click += new RoutedEventHandler(ContextMnuItem_AISG_Click);
                        portItem.Tag = annotateInfo;
                        menuItem.Items.Add(portItem);
                    }
                }
            }
            menu.Items.Add(menuItem);
            return menu;
        }

        /// <summary>
        /// Builds the band menu with the same first entries as the AISG menu, but Connect To offers
        /// the two AISG ports instead of bands.
        /// </summary>
        private ContextMenu GenerateFreqcontextMenu(PortsAnnotateShape annotateInfo)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem menuItem = new MenuItem();

            if (annotateInfo.ShapeDesignItem.IsSelected)
            {
                menuItem.Header = "UnSelect";
            }
            else
            {
                menuItem.Header = "Select";
            }
            menuItem.Click += new RoutedEventHandler(ContextMnuItem_Select_Click);
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/CRETV2_AntShare_Configuration;component/Resources/Images/accept.png")) };
            menuItem.Tag = annotateInfo;
            menu.Items.Add(menuItem);

            if (annotateInfo.ShapeDesignItem.IsSelected && !string.IsNullOrEmpty(annotateInfo.AssociatedPort))
            {
                menuItem = new MenuItem();
                menuItem.Header = "Delete Connection";
                menuItem.Click += new RoutedEventHandler(ContextMnuItem_DeleteConn_Click);
                menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/CRETV2_AntShare_Configuration;component/Resources/Images/Delete.png")) };
                menuItem.Tag = annotateInfo;
                menu.Items.Add(menuItem);
            }

            menu.Items.Add(new Separator());

            menuItem = new MenuItem();
            menuItem.Header = "Connect To:";
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/CRETV2_AntShare_Configuration;component/Resources/Images/stock_connect.png")) };

            // The AISG choices are only added when band data is loaded, even though they do not
            // come from it.
            if (currentAntModelInfo.antennaModelNgcrList != null && currentAntModelInfo.antennaModelNgcrList.Count > 0)
            {
                string associatedPortStr = annotateInfo.AssociatedPort;
                MenuItem portItem = new MenuItem();
                portItem.Header = AISG_PORT_NAME.AISG_1;
                // A plain substring test: the item is ticked when the AISG name appears anywhere
                // in the band's AssociatedPort.
                portItem.IsChecked = associatedPortStr.Contains(AISG_PORT_NAME.AISG_1);
                portItem.Click += new RoutedEventHandler(ContextMnuItem_FreqBand_Click);
                portItem.Tag = annotateInfo;
                menuItem.Items.Add(portItem);

                portItem = new MenuItem();
                portItem.Header = AISG_PORT_NAME.AISG_2;
                portItem.IsChecked = associatedPortStr.Contains(AISG_PORT_NAME.AISG_2);
                portItem.Click += new RoutedEventHandler(ContextMnuItem_FreqBand_Click);
                portItem.Tag = annotateInfo;
                menuItem.Items.Add(portItem);

            }
            menu.Items.Add(menuItem);
            return menu;
        }
        #endregion

        #region Connection IO Functionality
        /// <summary>
        /// Removes connection lines and their links in two passes: Connection objects that are
        /// selected themselves, then every connection attached to any connector of a selected
        /// DesignerItem. Each removal unlinks the two shapes in both directions.
        /// </summary>
        private void DeleteSelectedConnections(List<ISelectable> currentSelection)
        {
            Trace.WriteLine(string.Format(" MainWindow: DeleteSelectedConnections: currentSelection.Count[{0}]", currentSelection.Count));
            if ((currentSelection == null) ||
                (currentSelection != null && currentSelection.Count == 0))
                return;

            // OfType filters the mixed selection list, so each pass sees only its own kind of
            // item.
            foreach (Connection connection in currentSelection.OfType<Connection>())
            {
                PortsAnnotateShape srcPortLabel = connection.Source.ParentDesignerItem.AnnotateObjectTag;
                PortsAnnotateShape sinkPortLabel = connection.Sink.ParentDesignerItem.AnnotateObjectTag;
                srcPortLabel.RemoveAssociatedPort(sinkPortLabel.PortLabelText);
                sinkPortLabel.RemoveAssociatedPort(srcPortLabel.PortLabelText);
                img_Canvas.Children.Remove(connection);
            }

            foreach (DesignerItem designerItem in currentSelection.OfType<DesignerItem>())
            {
                // Connectors live in the template part named PART_ConnectorDecorator; an item
                // whose template lacks it is skipped.
                Control designerItemTemplate = designerItem.Template.FindName("PART_ConnectorDecorator", designerItem) as Control;
                if (designerItemTemplate != null)
                {
                    List<Connector> connectorsHit = new List<Connector>();
                    ConnectAnnotate.GetConnectors(designerItemTemplate, connectorsHit);
                    foreach (Connector conn in connectorsHit)
                    {
                        foreach (Connection connection in conn.Connections)
                        {
                            PortsAnnotateShape srcPortLabel = connection.Source.ParentDesignerItem.AnnotateObjectTag;
                            PortsAnnotateShape sinkPortLabel = connection.Sink.ParentDesignerItem.AnnotateObjectTag;
                            srcPortLabel.RemoveAssociatedPort(sinkPortLabel.PortLabelText);
                            sinkPortLabel.RemoveAssociatedPort(srcPortLabel.PortLabelText);
                            img_Canvas.Children.Remove(connection);
                        }
                    }
                }
            }
            // When called from mnuConnectionDelete_Click this list is the canvas's own
            // SelectedItems, so clearing it empties the canvas selection.
            currentSelection.ForEach(delegate(ISelectable item) { item.IsSelected = false; });
            currentSelection.Clear();
        }

        /// <summary>
        /// Suggests a save name: model base name, "_", then for each linked AISG shape in list
        /// order its tag (A1 or A2), a mode letter, "_", its links with ';' removed and "_", then
        /// the current date as yyyyMMdd and ".dat". For example model M with AISG 1 in SRET linked
        /// to "B1;B2" gives "M_A1S_B1B2_" plus eight date digits and ".dat".
        /// </summary>
        private string GetAntennaConfigFileName()
        {
            StringBuilder fileNameBuilder = new StringBuilder();

            fileNameBuilder.Append(Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName));
            fileNameBuilder.Append("_");
            
            foreach (var portAnnotInfo in currentAntModelInfo.annotateShapes)
            {
                bool isMapping = false;
                if (portAnnotInfo.IsPortAISG1() && portAnnotInfo.AssociatedPort.Length > 0)
                {
                    fileNameBuilder.Append("A1");
                    isMapping = true;

                }
                else if (portAnnotInfo.IsPortAISG2() && portAnnotInfo.AssociatedPort.Length > 0)
                {
                    fileNameBuilder.Append("A2");
                    isMapping = true;
                }

                if (isMapping)
                {
                    // A mode other than SRET or MRET adds no letter, so the tag is followed
                    // directly by "_".
                    if (portAnnotInfo.GetPortProtocolMode() == PROTO_MODE_TYPE.PROTO_MODE_SRET)
                    {
                        fileNameBuilder.Append("S");
                    }
                    else if (portAnnotInfo.GetPortProtocolMode() == PROTO_MODE_TYPE.PROTO_MODE_MRET)
                    {
                        fileNameBuilder.Append("M");
                    }
                    fileNameBuilder.Append("_");
                    string portStr = portAnnotInfo.AssociatedPort.Replace(";", "");
                    fileNameBuilder.Append(portStr);
                    fileNameBuilder.Append("_");
                }
            }
          
            fileNameBuilder.Append(DateTime.Now.ToString("yyyyMMdd"));
            fileNameBuilder.Append(".dat");

            return fileNameBuilder.ToString();
        }

        /// <summary>
        /// Writes the record: 'C','A','S','M',0xFA, then block 0x01 with the name length and name,
        /// then a block 0x02 per linked AISG shape with length (bands plus 2), AISG id, mode and
        /// one drive rod byte per band. For example name "AB" and AISG 1 in MRET with rods X and Y
        /// gives 'C' 'A' 'S' 'M' 0xFA 0x01 0x02 'A' 'B' 0x02 0x04 0x01 0x11 'X' 'Y', 15 bytes.
        /// </summary>
        private void SaveDataToCASMCFGFile(string fileName)
        {
            if (currentAntModelInfo.annotateShapes.Count == 0 || string.IsNullOrEmpty(fileName))
                return;
            // The record is built in a fixed 64-byte buffer; cnt counts the bytes used and only
            // those are written, and IsFileMatch treats files over 64 bytes as not matching.
            byte[] saveDataArr = new byte[64];

            int cnt = 0;
            saveDataArr[cnt++] = (byte)'C';  //header
            saveDataArr[cnt++] = (byte)'A';
            saveDataArr[cnt++] = (byte)'S';
            saveDataArr[cnt++] = (byte)'M';
            saveDataArr[cnt++] = 0xFA;

            #region ANTENNA MODEL NAME
            saveDataArr[cnt++] = 0x01; // Data Index
            string antModelStr = currentAntModelInfo.NgcrDataAntennaModelName;
            // Each name character is stored as one byte; Convert.ToByte throws an
            // OverflowException for any character above 255.
            saveDataArr[cnt++] = (byte)antModelStr.Length;  //no of characters in antenna model
            foreach (char ch in antModelStr)
            {
                saveDataArr[cnt++] = Convert.ToByte(ch);
            }
            #endregion

            #region AISG to FREQ mapping
            foreach (var portAnnotInfo in currentAntModelInfo.annotateShapes)
            {
                byte aisgPort = 0;
                if (portAnnotInfo.IsPortAISG1() && portAnnotInfo.AssociatedPort.Length > 0)
                {
                    aisgPort = 1;
                }
                else if (portAnnotInfo.IsPortAISG2() && portAnnotInfo.AssociatedPort.Length > 0)
                {
                    aisgPort = 2;
                }

                // Only AISG shapes that have links write a block; unlinked ones and all band
                // shapes are skipped.
                if (aisgPort != 0)
                {   // write a mapping index
                    saveDataArr[cnt++] = 0x02; // Data Index
                    byte portMode = 0;
                    PROTO_MODE_TYPE protocolMode = portAnnotInfo.GetPortProtocolMode();
                    // The mode byte values here must match the switch in
                    // LoadDataFromCASMCFGbuffer, which maps 0x11 back to MRET and 0x01 to SRET.
                    switch (protocolMode)
                    {
                        case PROTO_MODE_TYPE.PROTO_MODE_SRET:
                            portMode = 0x01;  //SRET
                            break;
                        case PROTO_MODE_TYPE.PROTO_MODE_MRET:
                            portMode = 0x11;  //MRET
                            break;
                        default:
                            portMode = 0;
                            break;
                    }

                    string[] assocPortList = portAnnotInfo.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (assocPortList != null)
                    {
                        // The length byte counts the AISG id and mode bytes plus one byte per
                        // band, the same count the loader subtracts 2 from.
                        saveDataArr[cnt++] = (byte)(assocPortList.Length + 2); //no of characters  (aisg id, mode)
                        saveDataArr[cnt++] = aisgPort; // AISG ID
                        saveDataArr[cnt++] = portMode; // Mode
                        for (int j = 0; j < assocPortList.Length; ++j)   //farEnds
                        {
                            string assocDriveId = AntennaModelNGCRdata.GetDriveRodIDForArrayID(currentAntModelInfo.antennaModelNgcrList, assocPortList[j]);
                            // Only the first character of the drive rod id is stored; a band with
                            // no drive rod id is written as 0.
                            saveDataArr[cnt++] = string.IsNullOrEmpty(assocDriveId) ? (byte)0 : (byte)assocDriveId[0];
                        }
                    }
                }
            }
            #endregion

            // The path is relative to the working directory: data folder plus the chosen name.
            string saveConfigFileNameFull = string.Format(@".\{0}\{1}", GLOBAL_DATA.ANT_SHARE_DATA_FOLDER, fileName);
            if (!Directory.Exists(Path.GetDirectoryName(saveConfigFileNameFull)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(saveConfigFileNameFull));
            }

            try
            {
                // FileMode.Create overwrites a file of the same name.
                FileStream crcTlvFile = new FileStream(saveConfigFileNameFull, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(crcTlvFile);
                for (int i = 0; i < cnt; ++i)
                {
                    writer.Write(saveDataArr[i]);
                }
                writer.Close();
                crcTlvFile.Close();
                // The success message is shown only after all bytes were written and both streams
                // closed.
                MessageBox.Show(string.Format("Successfully saved configuration to file: {0}", Path.GetFileName(saveConfigFileNameFull)), "Save Configuration", MessageBoxButton.OK, MessageBoxImage.Information);  
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Saving to configuration file (.dat) FAILED! \n" + "Error Message: " + e.Message, "Save Configuration", MessageBoxButton.OK, MessageBoxImage.Error);  
            }
        }


        /// <summary>
        /// Writes every Connection on the canvas to XML under Root/Connections, one element per
        /// connection with the port labels, connector names, arrow symbols and z-index; the file
        /// takes the given name's base name with ".xml" in the configuration folder.
        /// LoadConnectionDataFromXMLFile reads the same element names.
        /// </summary>
        private void SaveAntennaConfigurationConnections(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            try
            {

                IEnumerable<Connection> connectionList = img_Canvas.Children.OfType<Connection>();
                XElement nodes = new XElement("Connections",
                                        from connection in connectionList
                                        select new XElement("Connection",
                                            new XElement("SourceID", connection.Source.ParentDesignerItem.AnnotateObjectTag.PortLabelText),
                                            new XElement("SinkID", connection.Sink.ParentDesignerItem.AnnotateObjectTag.PortLabelText),
                                            new XElement("SourceConnectorName", connection.Source.Name),
                                            new XElement("SinkConnectorName", connection.Sink.Name),
                                            new XElement("SourceArrowSymbol", connection.SourceArrowSymbol),
                                            new XElement("SinkArrowSymbol", connection.SinkArrowSymbol),
                                            new XElement("zIndex", Panel.GetZIndex(connection))
                                        )
                                    );
                XElement rootNodes = new XElement("Root");
                rootNodes.Add(nodes);
                rootNodes.Save(string.Format(@".\{0}\{1}.xml", GLOBAL_DATA.ANT_SHARE_CFG_FOLDER,Path.GetFileNameWithoutExtension(fileName)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error during save, message:{0}", ex.Message), "Antenna Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //To delete connection lines and associations
        private void ClearAllConnectionInfo()
        {
            // ToList takes a copy, so removing children from the canvas inside the loop does not
            // change the sequence being walked.
            var connectionList = img_Canvas.Children.OfType<Connection>().ToList();
            if (connectionList == null)
                return;
            for (int i = connectionList.Count() - 1; i >= 0; --i)
            {
                Connection connection = connectionList[i];
                PortsAnnotateShape srcPortLabel = connection.Source.ParentDesignerItem.AnnotateObjectTag;
                PortsAnnotateShape sinkPortLabel = connection.Sink.ParentDesignerItem.AnnotateObjectTag;
                srcPortLabel.RemoveAssociatedPort(sinkPortLabel.PortLabelText);
                sinkPortLabel.RemoveAssociatedPort(srcPortLabel.PortLabelText);
                img_Canvas.Children.Remove(connection);
            }

            // Clears every shape's links, including links that never had a drawn line.
            foreach (var portAnnotObj in currentAntModelInfo.annotateShapes)
            {
                portAnnotObj.ClearAllAssociatePorts();
            }

            // Each selected item is deselected before the list is emptied so no item stays marked
            // selected.
            img_Canvas.SelectedItems.ForEach(delegate(ISelectable item) { item.IsSelected = false; });

            img_Canvas.SelectedItems.Clear();
        }


        /// <summary>
        /// Clears only link data, the selection source and the selection, leaving drawn lines on
        /// the canvas; the two assign buttons use it before relinking.
        /// </summary>
        private void ClearAllConnectionInfo11()
        {
            foreach (var portAnnotObj in currentAntModelInfo.annotateShapes)
            {
                portAnnotObj.ClearAllAssociatePorts();
            }
            img_Canvas.currentAnnotateSource = null;
            img_Canvas.SelectedItems.ForEach(delegate(ISelectable item) { item.IsSelected = false; });

            img_Canvas.SelectedItems.Clear();
        }


        /// <summary>
        /// Rebuilds lines from an XML file written by SaveAntennaConfigurationConnections: each
        /// Connection element gives two port labels and two connector names, which are resolved to
        /// connectors and joined, and both shapes get linked to each other.
        /// </summary>
        private void LoadConnectionDataFromXMLFile(string xmlFileName)
        {
            if (string.IsNullOrEmpty(xmlFileName))
                return;
            XElement recRoot = XElement.Load(xmlFileName);
            if (recRoot == null)
                return;

            var connections = from item in recRoot.Elements("Connections").Elements("Connection")
                              select item;
            Connector srcConn = null, sinkConn = null;
            Connection saveConnection = null;
            string srcPortName = string.Empty, sinkPortName = string.Empty;
            string srcConnName = string.Empty, sinkConnName = string.Empty;
            foreach (var connection in connections)
            {
                srcPortName = connection.Element("SourceID").Value;
                sinkPortName = connection.Element("SinkID").Value;
                srcConnName = connection.Element("SourceConnectorName").Value;
                sinkConnName = connection.Element("SinkConnectorName").Value;
                srcConn = GetConnector(srcPortName, srcConnName);
                sinkConn = GetConnector(sinkPortName, sinkConnName);
                // The stroke brush is chosen from the two connectors joined.
                saveConnection = new Connection(srcConn, sinkConn);
                saveConnection.StrokeColorBrushPath = Connection.GetSolidcolorBrushForConnection(srcConn, sinkConn);
                PortsAnnotateShape srcPortLabel = saveConnection.Source.ParentDesignerItem.AnnotateObjectTag;
                PortsAnnotateShape sinkPortLabel = saveConnection.Sink.ParentDesignerItem.AnnotateObjectTag;
                srcPortLabel.AssociatedPort = sinkPortLabel.PortLabelText;
                sinkPortLabel.AssociatedPort = srcPortLabel.PortLabelText;

                // Inserted at index 0, so with equal z-index the line is drawn below the shapes
                // that were added earlier.
                img_Canvas.Children.Insert(0, saveConnection);
            }
            UpdateAntennaShareMapList();
        }

        /// <summary>
        /// Draws one line per AISG link: for each pair of an AISG connector and a band connector it
        /// keeps the shortest one whose straight line crosses neither shape's box. For example
        /// connectors at (0,0) and (30,40) are 50 apart. If every pair crosses a box, minDistance
        /// stays at MaxValue and that link gets no line.
        /// </summary>
        private void ShowConnectionsUIForLoadedAnnotateData()
        {
            List<PortsAnnotateShape> AISGportList = PortsAnnotateShape.GetAISGAnnotateList(currentAntModelInfo.annotateShapes);
            List<PortsAnnotateShape> FreqportList =  PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);

            if (AISGportList == null || FreqportList == null)
                return;
            string[] assocPortList = null;
            Connection loadedConnection = null;
            PortsAnnotateShape loadedAssociatedPort = null;
            Control designerItemTemplate = null;
            Connector sinkConn = null, srcConn = null;
            double minDistance = 0;
            List<Connector> AISGconnectors;
            List<Connector> freqConnectors;

            foreach (PortsAnnotateShape aisgAnnotateInfo in AISGportList)
            {
                AISGconnectors = new List<Connector>();
                assocPortList = aisgAnnotateInfo.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (assocPortList != null)
                {
                    // AISG shapes with no links are skipped here.
                    if (assocPortList == null || assocPortList.Length == 0)
                        continue;
                    designerItemTemplate = aisgAnnotateInfo.ShapeDesignItem.Template.FindName("PART_ConnectorDecorator", aisgAnnotateInfo.ShapeDesignItem) as Control;
                    ConnectAnnotate.GetConnectors(designerItemTemplate, AISGconnectors);

                    foreach (string assocPort in assocPortList)  //single AISG port will point to more than one freq port shape
                    {
                        loadedAssociatedPort = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, assocPort);
                        if (loadedAssociatedPort != null)
                        {
                            freqConnectors = new List<Connector>();
                            designerItemTemplate = loadedAssociatedPort.ShapeDesignItem.Template.FindName("PART_ConnectorDecorator", loadedAssociatedPort.ShapeDesignItem) as Control;
                            ConnectAnnotate.GetConnectors(designerItemTemplate, freqConnectors);
                            minDistance = double.MaxValue;
                            string srcConnName = string.Empty, sinkConnName = string.Empty;
                            Rect AISGrect = new Rect(Canvas.GetLeft(aisgAnnotateInfo.ShapeDesignItem), Canvas.GetTop(aisgAnnotateInfo.ShapeDesignItem),
                                                     aisgAnnotateInfo.ShapeDesignItem.ActualWidth, aisgAnnotateInfo.ShapeDesignItem.ActualHeight);

                            Rect freqRect = new Rect(Canvas.GetLeft(loadedAssociatedPort.ShapeDesignItem), Canvas.GetTop(loadedAssociatedPort.ShapeDesignItem),
                                                     loadedAssociatedPort.ShapeDesignItem.ActualWidth, loadedAssociatedPort.ShapeDesignItem.ActualHeight);

                            foreach (Connector aisgConn in AISGconnectors)
                            {
                                foreach (Connector freqConn in freqConnectors)
                                {
                                    double dist = Point.Subtract(aisgConn.Position, freqConn.Position).Length;

                                    bool lineCuts1 = RectangleLineIntersectTest.intersectsLine(aisgConn.Position, freqConn.Position, AISGrect);
                                    bool lineCuts2 = RectangleLineIntersectTest.intersectsLine(aisgConn.Position, freqConn.Position, freqRect);
                                    if (dist < minDistance && !lineCuts1 && !lineCuts2)
                                    {
                                        minDistance = dist;
                                        srcConnName = aisgConn.Name;

                                        // The sink name is taken from the connector the band
                                        // shape's transform maps this orientation to, so a rotated
                                        // shape gets the connector actually facing that way.
                                        sinkConnName = ConnectAnnotate.GetTransformedConnector(loadedAssociatedPort.ShapeDesignItem, freqConn.Orientation).Name;
                                        Trace.WriteLine(string.Format("  min_d:{0:0} Orient-AISG[{1}] FREQ[{2}] NAME-Source[{3}] Sink[{4}] ",
                                                                      minDistance != double.MaxValue ? minDistance : 0, aisgConn.Orientation, freqConn.Orientation, srcConnName, sinkConnName));
                                    }
                                }
                            }
                            if (minDistance != double.MaxValue)
                            {
                                srcConn = GetConnector(aisgAnnotateInfo.PortLabelText, srcConnName);
                                sinkConn = GetConnector(loadedAssociatedPort.PortLabelText, sinkConnName);
                                Trace.WriteLine(string.Format("  min_d[{0:0}] Connection:Source-Conn[{1}], Sink-Conn[{2}] ",
                                                   minDistance, srcConnName, sinkConnName));
                                loadedConnection = new Connection(srcConn, sinkConn);
                                loadedConnection.StrokeColorBrushPath = Connection.GetSolidcolorBrushForConnection(srcConn, sinkConn);
                                PortsAnnotateShape srcPortLabel = loadedConnection.Source.ParentDesignerItem.AnnotateObjectTag;
                                PortsAnnotateShape sinkPortLabel = loadedConnection.Sink.ParentDesignerItem.AnnotateObjectTag;
                                srcPortLabel.AssociatedPort = sinkPortLabel.PortLabelText;
                                sinkPortLabel.AssociatedPort = srcPortLabel.PortLabelText;

                                img_Canvas.Children.Insert(0, loadedConnection);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws one line per AISG link using the first connector of each end returned by
        /// ConnectAnnotate.GetAssociatedConnectors; a link for which either end has no connector
        /// gets no line.
        /// </summary>
        private void ShowConnectionsUIForLoadedAnnotateData11()
        {
            List<PortsAnnotateShape> AISGportList = PortsAnnotateShape.GetAISGAnnotateList(currentAntModelInfo.annotateShapes);
            List<PortsAnnotateShape> FreqportList = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
            if (AISGportList == null || FreqportList == null)
                return;
            string[] assocPortList;
            Connection loadedConnection = null;
            PortsAnnotateShape loadedAssociatedPort;

            foreach (PortsAnnotateShape AISGannotateInfo in AISGportList)
            {
                assocPortList = AISGannotateInfo.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (assocPortList != null)
                {
                    if (assocPortList == null || assocPortList.Length == 0)
                        continue;
                    foreach (string assocPort in assocPortList)  //single AISG port will point to more than one freq port shape
                    {
                        loadedAssociatedPort = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes,assocPort);
                        if (loadedAssociatedPort != null)
                        {
                            List<Connector> AISGconnectors = new List<Connector>();
                            List<Connector> freqConnectors = new List<Connector>();
                            bool bothEndsFound = false;
                            ConnectAnnotate.GetAssociatedConnectors(img_Canvas, AISGannotateInfo.ShapeDesignItem, loadedAssociatedPort.ShapeDesignItem, AISGconnectors, freqConnectors);
                            if (AISGconnectors.Count>0 && freqConnectors.Count>0)
                            {
                                bothEndsFound = true;
                            }
                            if (bothEndsFound)
                            {
                                Connector srcConn = AISGconnectors[0], sinkConn = freqConnectors[0];
                                Trace.WriteLine(string.Format("  --Connection:source[{0}], sink[{1}] ", srcConn.Name, sinkConn.Name));
                                loadedConnection = new Connection(srcConn, sinkConn);
                                loadedConnection.StrokeColorBrushPath = Connection.GetSolidcolorBrushForConnection(srcConn, sinkConn);
                                PortsAnnotateShape srcPortLabel = loadedConnection.Source.ParentDesignerItem.AnnotateObjectTag;
                                PortsAnnotateShape sinkPortLabel = loadedConnection.Sink.ParentDesignerItem.AnnotateObjectTag;
                                srcPortLabel.AssociatedPort = sinkPortLabel.PortLabelText;
                                sinkPortLabel.AssociatedPort = srcPortLabel.PortLabelText;

                                img_Canvas.Children.Insert(0, loadedConnection);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Rewrites links without drawing lines: for each band named in an AISG shape's list, the
        /// AISG shape and the band shape are linked to each other. The list is split once before
        /// the loop, so later writes to AssociatedPort do not change the names being walked; names
        /// with no matching shape are skipped.
        /// </summary>
        private void ShowConnectionsUIForLoadedAnnotateData22()
        {
            List<PortsAnnotateShape> AISGportList = PortsAnnotateShape.GetAISGAnnotateList(currentAntModelInfo.annotateShapes);
            List<PortsAnnotateShape> FreqportList = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
            if (AISGportList == null || FreqportList == null)
                return;
            string[] assocPortList;
            PortsAnnotateShape loadedAssociatedPort;

            foreach (PortsAnnotateShape AISGannotateInfo in AISGportList)
            {
                assocPortList = AISGannotateInfo.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (assocPortList != null)
                {
                    if (assocPortList == null || assocPortList.Length == 0)
                        continue;
                    foreach (string assocPort in assocPortList)  //single AISG port will point to more than one freq port shape
                    {
                        loadedAssociatedPort = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, assocPort);
                        if (loadedAssociatedPort != null)
                        {
                            AISGannotateInfo.AssociatedPort = loadedAssociatedPort.PortLabelText;
                            loadedAssociatedPort.AssociatedPort = AISGannotateInfo.PortLabelText;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Data Format: 'CASM' 0xFA header followed by data blocks (index, length, data)
        ///  index 1: antenna model name
        ///  index 2: AISG ID, protocol mode and the DriveRodID of each mapped band (one byte each)
        /// </summary>
        /// <param name="openFileName"></param>
        private bool LoadDataFromCASMCFGFile(string openFileName)
        {
            // Reading the file is not inside a try here; only errors raised while parsing, inside
            // LoadDataFromCASMCFGbuffer, are turned into a message.
            bool result = false;
            if (string.IsNullOrEmpty(openFileName))
                return result;

            byte[] inputFileContents = File.ReadAllBytes(openFileName);
            if (inputFileContents != null)
            {
                result = LoadDataFromCASMCFGbuffer(inputFileContents);
            }

            return result;
        }

        /// <summary>
        /// Parses a record handed in memory on the command line, which lacks the five header bytes.
        /// For example a 10-byte map becomes a 15-byte buffer with the map copied from offset 5.
        /// </summary>
        private bool LoadDataFromParamAntShareInfo()
        {
            bool result = false;
            if (cmdArgAntennaShareMap == null || cmdArgAntennaShareMap != null && cmdArgAntennaShareMap.Length == 0)
                return result;

            byte[] inputFileContents = new byte[cmdArgAntennaShareMap.Length + 5];
            inputFileContents[0] = (byte)'C';  //header
            inputFileContents[1] = (byte)'A';
            inputFileContents[2] = (byte)'S';
            inputFileContents[3] = (byte)'M';
            inputFileContents[4] = 0xFA;
            Buffer.BlockCopy(cmdArgAntennaShareMap, 0, inputFileContents, 5, cmdArgAntennaShareMap.Length);
            result = LoadDataFromCASMCFGbuffer(inputFileContents);

            return result;
        }

        /// <summary>
        /// Parses a CASM record into the shapes. It returns true only when at least one mapping
        /// block was applied; a bad header or a model name different from the loaded band data
        /// throws, the catch shows the message, and the result stays false.
        /// </summary>
        private bool LoadDataFromCASMCFGbuffer(byte[] contents)
        {
            bool result = false;
            try
            {
                if (contents.Length == 0)
                    return result;
                if (contents.Length < 9)  //min 8 character Antenna Name Len[1+2] 'CASM' FA 01 02
                    return result;

                // index walks the buffer; each block is a type byte, a length byte and that many
                // data bytes.
                int index = 0;
                if (contents[0] != (byte)'C' ||
                    contents[1] != (byte)'A' ||
                    contents[2] != (byte)'S' ||
                    contents[3] != (byte)'M' ||
                    contents[4] != 0xFA)
                {
                    throw new Exception(string.Format("Data from file is not valid!"));
                }

                index = 5; // ignore control chars
                PortsAnnotateShape annotateDataObj = null;
                while (index < contents.Length)
                {
                    //Data Block Format:    index, noOfchars, data
                    int dataType = index < contents.Length ? Convert.ToInt32(contents[index]) : 0;
                    // Type and length both fall back to 0 when the buffer ends early, and a 0 type
                    // goes to the skip branch.
                    index++;
                    int noOfChar = index < contents.Length ? Convert.ToInt32(contents[index]) : 0;
                    index++;

                    // The name is read only when all its bytes fit inside the buffer; otherwise
                    // the block goes to the skip branch.
                    if (dataType == 0x01 && noOfChar > 0 && (index + noOfChar) <= contents.Length)
                    {
                        StringBuilder antModelName = new StringBuilder();
                        for (int i = 0; i < noOfChar; ++i)
                        {
                            int data = Convert.ToInt32(contents[index + i]);
                            antModelName.Append(Convert.ToChar(data));
                        }
                        // Exact, case-sensitive comparison with the name read from the band data
                        // file.
                        if (currentAntModelInfo.NgcrDataAntennaModelName != antModelName.ToString())
                        {
                            throw new Exception(string.Format("Antenna Model name {0} from File does not match with the current.", antModelName.ToString()));
                        }
                        index += noOfChar;
                    }
                    else if (dataType == 0x02 && noOfChar > 1 && (index + noOfChar) <= contents.Length)
                    {
                        // A mapping block: AISG id, mode byte, then one drive rod byte per band.
                        // For example 0x02 0x04 0x01 0x11 'X' 'Y' means AISG 1 in MRET with rods X
                        // and Y; if those map to B1 and B2, AISG 1 gets "B1;B2" and both band
                        // shapes get "AISG 1".
                        int aisgId = Convert.ToInt32(contents[index]);
                        index++;
                        int modeId = Convert.ToInt32(contents[index]);
                        index++;
                        PROTO_MODE_TYPE protoMode;
                        switch (modeId)
                        {
                            case 0x11:
                                protoMode = PROTO_MODE_TYPE.PROTO_MODE_MRET;
                                break;
                            case 0x01:
                                protoMode = PROTO_MODE_TYPE.PROTO_MODE_SRET;
                                break;
                            default:
                                // Any other mode byte gives the enum's zero value.
                                protoMode = default(PROTO_MODE_TYPE);
                                break;
                        }
                        int assocPortIndex = 0;
                        StringBuilder arrayIdentifierStr = new StringBuilder();
                        // Stops after length minus 2 rod bytes or at the end of the buffer,
                        // whichever comes first.
                        while (index < contents.Length && assocPortIndex < (noOfChar - 2))  //reduce AISG and MODE from count
                        {
                            int data = Convert.ToInt32(contents[index]);
                            // A rod byte with no matching record gives an empty id, so no band
                            // shape is linked for it.
                            string portIdStr = AntennaModelNGCRdata.GetDArrayIDforDriveRodID(currentAntModelInfo.antennaModelNgcrList, Convert.ToChar(data).ToString());
                            if (!string.IsNullOrEmpty(portIdStr))
                            {
                                annotateDataObj = GetPortAnnotateShapeData(currentAntModelInfo.annotateShapes, portIdStr);
                                if (annotateDataObj != null)
                                {
                                    // The AISG shape name is built as "AISG" plus the id, so only
                                    // ids whose name matches a shape label take effect.
                                    annotateDataObj.AssociatedPort = string.Format("AISG {0}", aisgId);
                                }
                            }
                            // Empty ids are still joined, so rods X and an unknown one give "B1;";
                            // later splits with RemoveEmptyEntries drop the empty part.
                            arrayIdentifierStr.Append(portIdStr);
                            index++;
                            assocPortIndex++;
                            // The separator goes only between entries: three rods give "a;b;c"
                            // without a trailing ';'.
                            if (assocPortIndex < (noOfChar - 2))
                                arrayIdentifierStr.Append(";");
                        }
                        annotateDataObj = GetPortAnnotateShapeData(currentAntModelInfo.annotateShapes, string.Format("AISG {0}", aisgId));
                        if (annotateDataObj != null)
                        {
                            annotateDataObj.AssociatedPort = arrayIdentifierStr.ToString();
                            annotateDataObj.SetPortProtocolMode(protoMode);
                        }
                        // Set for every mapping block in the bounds check, even if no shape
                        // matched its AISG id.
                        result = true;
                    }       
                    else
                    {
                        // Other blocks, and blocks too short to decode, are skipped whole.
                        index += noOfChar;
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Loading from configuration file (.dat) FAILED! \n" + "Error Message: " + ex.Message, "Load Configuration", MessageBoxButton.OK, MessageBoxImage.Error); 
            }
            return result;
        }

        /// <summary>
        /// Finds the first DesignerItem whose tag label equals itemID, then the connector with the
        /// given name inside its PART_ConnectorDecorator template.
        /// </summary>
        private Connector GetConnector(string itemID, string connectorName)
        {
            var designerItemList = img_Canvas.Children.OfType<DesignerItem>();
            DesignerItem designerItem = (from item in designerItemList
                                        where item.AnnotateObjectTag.PortLabelText == itemID
                                        select item).FirstOrDefault();


            Control designerItemTemplate = designerItem.Template.FindName("PART_ConnectorDecorator", designerItem) as Control;
            if (designerItemTemplate != null)
            {
                // Applying the template makes sure its named parts exist before FindName looks
                // them up; the result is null when no part has that name.
                designerItemTemplate.ApplyTemplate();
                return designerItemTemplate.Template.FindName(connectorName, designerItemTemplate) as Connector;
            }
            return null;
        }

        /// <summary>
        /// Loads the shapes from the annotation file next to the model image, with the same base
        /// name and the extension ".ANNOTD_"; for example models\X.png gives models\X.ANNOTD_. Each
        /// shape is built, added to the canvas, placed at its stored start point, and its box is
        /// added to PathFinder's list.
        /// </summary>
        private void LoadPortsAnnotateShapeData()
        {
            if (string.IsNullOrEmpty(currentAntModelInfo.AntennaModelFileName))
                return;

            string xmlfileName =  string.Format("{0}\\{1}.ANNOTD_", 
                    Path.GetDirectoryName(currentAntModelInfo.AntennaModelFileName),
                    Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName));

            currentAntModelInfo.annotateShapes.Clear();

            // The list is replaced, not refilled; the canvas still sees it because it reads it
            // through the shared model object.
            currentAntModelInfo.annotateShapes = AnnotateDataHelper.LoadFromXMLFile(xmlfileName);
            // Emptied before the new boxes are added so boxes of the previous model do not remain.
            PathFinder.DesignItemsRectList.Clear();

            Trace.WriteLine(string.Format("  LoadPortsAnnotateShapeData() currentAntModelInfo.annotateShapes.Count[{0}]", currentAntModelInfo.annotateShapes.Count));
            if (currentAntModelInfo.annotateShapes != null && currentAntModelInfo.annotateShapes.Count > 0)
            {
                foreach (var annotateInfo in currentAntModelInfo.annotateShapes)
	            {
                    annotateInfo.GeneratePortsAnnotateShape();
                    img_Canvas.Children.Add(annotateInfo.ShapeDesignItem);
                    // The connector template is set after the item is on the canvas, and the
                    // connector lookups elsewhere depend on it.
                    img_Canvas.SetConnectorDecoratorTemplate(annotateInfo.ShapeDesignItem);
                    Canvas.SetLeft(annotateInfo.ShapeDesignItem, annotateInfo.StartLocation.X);
                    Canvas.SetTop(annotateInfo.ShapeDesignItem, annotateInfo.StartLocation.Y);
                    Rect rect = new Rect(Canvas.GetLeft(annotateInfo.ShapeDesignItem), Canvas.GetTop(annotateInfo.ShapeDesignItem), annotateInfo.ShapeDesignItem.ActualWidth, annotateInfo.ShapeDesignItem.ActualHeight);
                    PathFinder.DesignItemsRectList.Add(rect);
	            }
            }

        }

        /// <summary>
        /// Loads the band records from the first file that exists next to the image, trying
        /// ".ngcr2", then ".ngcr2e", then ".ngbret"; when none exists the last name is still passed
        /// on. A null result throws, which the callers' catch handles.
        /// </summary>
        private void LoadAnntenaModelNgcr2Data()
        {
            if (string.IsNullOrEmpty(currentAntModelInfo.AntennaModelFileName))
                return;

            string filePath = Path.GetDirectoryName(currentAntModelInfo.AntennaModelFileName);
            string fileName = Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName);
            string ngcrFileName = string.Format(@"{0}\{1}.ngcr2", filePath, fileName);
            if (!File.Exists(ngcrFileName))
            {
                ngcrFileName = string.Format(@"{0}\{1}.ngcr2e", filePath, fileName);
            }
            if (!File.Exists(ngcrFileName))
            {
                ngcrFileName = string.Format(@"{0}\{1}.ngbret", filePath, fileName);

            }
            if (currentAntModelInfo.antennaModelNgcrList != null)
            {
                currentAntModelInfo.antennaModelNgcrList.Clear();
            }
            currentAntModelInfo.antennaModelNgcrList = AntennaModelNGCRdata.LoadNGCR2DataFromFile(ngcrFileName);
            if (currentAntModelInfo.antennaModelNgcrList == null)
            {
                throw new Exception(string.Format("Factory Configuration File for {0} Data is missing!", fileName));
            }
            // The model name read here is the one saved records must match exactly.
            currentAntModelInfo.NgcrDataAntennaModelName = AntennaModelNGCRdata.LoadNGCR2AntennaModelNameFromFile(ngcrFileName);

        }
   
        /// <summary>
        /// Linear, case-sensitive search for a shape by label; returns the first match or null, and
        /// the list must not be null.
        /// </summary>
        public static PortsAnnotateShape GetPortAnnotateShapeData(List<PortsAnnotateShape> annotateShapesList, string PortLabelText)
        {
            PortsAnnotateShape result = null;
            foreach (var portObj in annotateShapesList)
            {
                if (portObj.PortLabelText == PortLabelText)
                {
                    result = portObj;
                    break;
                }
            }
            return result;
        }
        #endregion
        
        //Hide Image Annotation Labels when Opacity is small 
        private void ImageOpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Works only when the canvas background is an image brush; the white brush used when
            // no model is open is ignored.
            ImageBrush imgBrush = img_Canvas.Background as ImageBrush;
            if (imgBrush != null)
            {
                // The slider value is divided by 10 and labels hide at 0.5 or below, so value 5
                // hides labels and value 6 shows them.
                imgBrush.Opacity = e.NewValue / 10;
                bool hideLabels = false;
                if (imgBrush.Opacity <= 0.5)
                {
                    hideLabels = true;
                }
                var imageDesignItemList = img_Canvas.Children.OfType<DesignerItem>().ToList<DesignerItem>();
                if (imageDesignItemList != null)
                {
                    foreach (DesignerItem designerItem in imageDesignItemList)
                    {
                        PortsAnnotateShape annotateInfo = designerItem.AnnotateObjectTag;
                        if (annotateInfo != null)
                        {
                            annotateInfo.SwitchPortLabelText(hideLabels);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the toolbar's overflow part when nothing overflows and adds an 11-unit right
        /// margin to the main panel when something does; named template parts that are missing are
        /// skipped.
        /// </summary>
        private void FileToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = toolBar.HasOverflowItems ? Visibility.Visible : Visibility.Collapsed;
            }

            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                Thickness margin = new Thickness(0, 0, 11, 0);
                mainPanelBorder.Margin = toolBar.HasOverflowItems ? margin : new Thickness(0);
            }
        }

        /// <summary>
        /// Selects only band shapes that have a link, adding each to the canvas selection.
        /// </summary>
        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var freqPorts = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
            if (freqPorts != null && freqPorts.Count > 0)
            {
                foreach (var fport in freqPorts)
                {
                    if (!string.IsNullOrEmpty(fport.AssociatedPort))
                    {
                        fport.ShapeDesignItem.IsSelected = true;
                        img_Canvas.SelectedItems.Add(fport.ShapeDesignItem);
                    }
                }
            }
        }

        private void SelectAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when either AISG shape has at least one link.
            e.CanExecute = (IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_1) || IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_2));
        }

        /// <summary>
        /// Deletes links of the selected shapes. Each selected AISG shape asks for confirmation and
        /// then clears its linked bands and removes them from itself; each selected band shape then
        /// clears its link and is removed from its AISG shape. The selection source is cleared and
        /// the list refreshed afterwards.
        /// </summary>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var aisgPorts = PortsAnnotateShape.GetAISGAnnotateList(currentAntModelInfo.annotateShapes);
            if (aisgPorts != null)
            {
                foreach (var aport in aisgPorts)
                {
                    if (aport.ShapeDesignItem.IsSelected)
                    {
                        if (MessageBox.Show("All associations to this AISG port will be lost! \nDo you want to continue?", "Delete Associations", MessageBoxButton.YesNo, MessageBoxImage.Question)
                                            == MessageBoxResult.No)
                            continue;
                        string[] associatedPortList = aport.AssociatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        PortsAnnotateShape associatedAnnotateObj = null;
                        foreach (var assocPort in associatedPortList)
                        {
                            associatedAnnotateObj = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, assocPort);
                            if (associatedAnnotateObj != null)
                            {
                                associatedAnnotateObj.ClearAllAssociatePorts();
                                aport.RemoveAssociatedPort(associatedAnnotateObj.PortLabelText);
                            }
                        }
                        aport.ShapeDesignItem.IsSelected = false;
                    }
                }
            }

            var freqPorts = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
            if (freqPorts != null)
            {
                foreach (var fport in freqPorts)
                {
                    if (fport.ShapeDesignItem.IsSelected)
                    {
                        // The link has to be copied before it is cleared, or the AISG shape to
                        // update could not be found.
                        string tempPort = fport.AssociatedPort;
                        fport.ClearAllAssociatePorts();
                        PortsAnnotateShape otherAssocPort = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, tempPort);
                        if (otherAssocPort != null)
                        {
                            otherAssocPort.RemoveAssociatedPort(fport.PortLabelText);
                        }
                        fport.ShapeDesignItem.IsSelected = false;
                    }
                }
            }
            img_Canvas.currentAnnotateSource = null;
            UpdateAntennaShareMapList();
        }

        private void Delete_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_1) || IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_2));
        }

        private void ConfigurationOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ConfigFile_Open_Click(null, null);
        }

        private void ConfigurationOpen_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Besides the command itself, this handler enables the open button, list box, opacity
            // slider and both assign buttons, so they follow isImageLoaded whenever WPF re-queries
            // commands.
            e.CanExecute = isImageLoaded;
            btnConfigOpen.IsEnabled = e.CanExecute;
            lboxAntShareMap.IsEnabled = e.CanExecute;
            ImageOpacitySlider.IsEnabled = e.CanExecute;
            btnAssignTOASIG1.IsEnabled = e.CanExecute;
            btnAssignTOASIG2.IsEnabled = e.CanExecute;
        }

        private void ConfigurationSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ConfigFile_Save_Click(null, null);
        }

        private void ConfigurationSave_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save needs a loaded model and at least one link; ConfigFile_Save_Click still checks
            // that every band is mapped.
            bool isAssocAvailable = (IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_1) || IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_2));
            e.CanExecute = isImageLoaded && isAssocAvailable;
        }

        /// <summary>
        /// Checks a .dat file for export: the CASM header, a first block of type 0x01, a total size
        /// of at most 64 bytes, and a stored name found inside modelName. The test is a substring
        /// test, so a stored name "AB" matches a model named "XAB1".
        /// </summary>
        private bool IsFileMatch(string currentFile, string modelName)
        {
            byte[] fileContents = File.ReadAllBytes(currentFile);
            bool retVar = false;
            //Check the char code and type of data
            if (fileContents != null && fileContents.Length > 6) 
            {
                if (fileContents[0] != (byte)'C' || fileContents[1] != (byte)'A' ||
                    fileContents[2] != (byte)'S' || fileContents[3] != (byte)'M' ||
                    fileContents[4] != 0xFA || fileContents[5] != 0x01)
                {
                    retVar = false;
                }
                else
                {
                    retVar = true;
                }
                //SIZE check
                if(retVar && fileContents.Length > 64)
                {
                    retVar = false;
                }
            }
            if (retVar) //names have to match
            {
                // The name length sits at byte 6 and the name starts at byte 7; a length that runs
                // past the end makes GetString throw, which the export handler's catch reports.
                int noCharInName = fileContents[6];
                string antennaNameInfo = Encoding.Default.GetString(fileContents, 7, noCharInName);
                if (antennaNameInfo.Length != noCharInName)
                {
                    retVar = false;
                }
                else if(!modelName.Contains(antennaNameInfo))
                {
                    retVar = false;
                }
            }
            return retVar;
        }

        /// <summary>
        /// Copies every .dat file in the data folder that IsFileMatch accepts for the current model
        /// into a folder the user picks, then reports the number copied or the error.
        /// </summary>
        private void ConfigurationExport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        
           if (string.IsNullOrEmpty(currentAntModelInfo.AntennaModelFileName))
           {
                MessageBox.Show("Please select the Antenna Share Configuration file to export first", "Export", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
           }

           System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
           dialog.RootFolder = Environment.SpecialFolder.MyComputer;
           dialog.Description = "Select the Destination Folder to copy selected Antenna Share Configuration (.dat) Files.";

           if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
           
                string antennaModelName = System.IO.Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName);
                List<string> filePaths = null;
                MessageBoxImage expmessageBoxImage = MessageBoxImage.Information;

                filePaths = Directory.EnumerateFiles(@".\" + GLOBAL_DATA.ANT_SHARE_DATA_FOLDER, "*.dat", SearchOption.TopDirectoryOnly).ToList();
                if (filePaths != null && filePaths.Count != 0)
                {
                    string statusMessage;
                    try
                    {
                        int fileCount = 0;
                        foreach (string fileName in filePaths)
                        {
                            if (IsFileMatch(fileName, antennaModelName))
                            {
                                // File.Copy without an overwrite flag throws when the target
                                // already exists; the catch then reports failure, and files copied
                                // before that stay copied.
                                File.Copy(fileName, Path.Combine(dialog.SelectedPath, Path.GetFileName(fileName)));
                                fileCount++;
                            }
                        }
                        statusMessage = string.Format("{0} Configuration Files Copied Successfully.", fileCount);
                    }
                    catch (Exception ex)
                    {
                        statusMessage = string.Format("Copying Configuration Files FAILED.\nError Message: {0}", ex.Message);
                        expmessageBoxImage = MessageBoxImage.Error;
                    }
                    MessageBox.Show(statusMessage, "Configuration Export", MessageBoxButton.OK, expmessageBoxImage);
                }
           }
        }

        /// <summary>
        /// Enabled when the data folder holds at least one .dat file; the folder is created if
        /// missing, and this runs on every command re-query.
        /// </summary>
        private void ConfigurationExport_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            bool isEnabled = false;
            List<string> filePaths = null;
            if (!Directory.Exists(@".\" + GLOBAL_DATA.ANT_SHARE_DATA_FOLDER))
            {
                Directory.CreateDirectory(@".\" + GLOBAL_DATA.ANT_SHARE_DATA_FOLDER);
            }

            filePaths = Directory.EnumerateFiles(@".\" + GLOBAL_DATA.ANT_SHARE_DATA_FOLDER, "*.dat", SearchOption.TopDirectoryOnly).ToList();
            if (filePaths != null && filePaths.Count != 0)
            {
                isEnabled = true;
            }
            e.CanExecute = isEnabled; 
        }


        /// <summary>
        /// Links every band to AISG 1. When links exist the user must confirm; Yes clears link data
        /// only, No leaves everything as it was.
        /// </summary>
        private void btnAssignTOASIG1_Click(object sender, RoutedEventArgs e)
        {
            bool updateAssociation = true;
            if (IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_1) || IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_2))
            {
                MessageBoxResult result = MessageBox.Show("Current Associations will be lost! \nDo you want to continue?", "Assign Connections", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    updateAssociation = false;
                }
                else if (result == MessageBoxResult.Yes)
                {
                    ClearAllConnectionInfo11();
                }
            }

            if (updateAssociation)
            {
                // The relink writes link data only, so the list is refreshed right after.
                AssignConnectionsToAISGPort22(AISG_PORT_NAME.AISG_1);
                UpdateAntennaShareMapList();
            }
        }

        /// <summary>
        /// Same as the AISG 1 button, but links every band to AISG 2.
        /// </summary>
        private void btnAssignTOASIG2_Click(object sender, RoutedEventArgs e)
        {
            bool updateAssociation = true;
            if (IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_1) || IsAssociationsAvailForAISG(AISG_PORT_NAME.AISG_2))
            {
                MessageBoxResult result = MessageBox.Show("Current Connections will be lost! \nDo you want to continue?", "Assign Connections", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    updateAssociation = false;
                }
                else if (result == MessageBoxResult.Yes)
                {
                    ClearAllConnectionInfo11();
                }
            }

            if (updateAssociation)
            {
                AssignConnectionsToAISGPort22(AISG_PORT_NAME.AISG_2);
                UpdateAntennaShareMapList();
            }
        }

        /// <summary>
        /// Draws a line from the named AISG shape to each band shape, using the connector pair with
        /// the shortest distance, and links both shapes.
        /// </summary>
        private void AssignConnectionsToAISGPort(string aisgPort)
        {
            if (string.IsNullOrEmpty(aisgPort))
                return;

            var designerItemList = img_Canvas.Children.OfType<DesignerItem>();
            DesignerItem aisgPortShape = (from item in designerItemList
                                         where item.AnnotateObjectTag.PortLabelText == aisgPort
                                         select item).FirstOrDefault();

            List<PortsAnnotateShape> FreqportList = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
            if (aisgPortShape == null || FreqportList == null || (FreqportList != null && FreqportList.Count == 0))
            {
                return;
            }

            Control AISGDesignerItemTemplate = aisgPortShape.Template.FindName("PART_ConnectorDecorator", aisgPortShape) as Control;
            List<Connector> AISGconnectors = new List<Connector>();
            ConnectAnnotate.GetConnectors(AISGDesignerItemTemplate, AISGconnectors);
            foreach (PortsAnnotateShape freqPortAnnotate in FreqportList)
            {
                Control freqPortTemplate = freqPortAnnotate.ShapeDesignItem.Template.FindName("PART_ConnectorDecorator", freqPortAnnotate.ShapeDesignItem) as Control;
                List<Connector> freqConnectors = new List<Connector>();
                ConnectAnnotate.GetConnectors(freqPortTemplate, freqConnectors);
                double minDistance = double.MaxValue;
                string srcConnName = string.Empty, sinkConnName = string.Empty;
                Rect AISGrect = new Rect(Canvas.GetLeft(aisgPortShape), Canvas.GetTop(aisgPortShape),
                                             aisgPortShape.ActualWidth, aisgPortShape.ActualHeight);

                Rect freqRect = new Rect(Canvas.GetLeft(freqPortAnnotate.ShapeDesignItem), Canvas.GetTop(freqPortAnnotate.ShapeDesignItem),
                                         freqPortAnnotate.ShapeDesignItem.ActualWidth, freqPortAnnotate.ShapeDesignItem.ActualHeight);
                Rect freqRect2 = ConnectAnnotate.GetRotatedBounds(freqPortAnnotate.ShapeDesignItem, img_Canvas);

                Trace.WriteLine(string.Format("  freqPortAnnotate.Label[{0}] OriginalRECT[{1:0}] Transform[{2:0}]", freqPortAnnotate.PortLabelText, freqRect, freqRect2));

                bool sufficientLines = false;
                foreach (Connector AISGconn in AISGconnectors)
                {
                    foreach (Connector freqConn in freqConnectors)
                    {
                        
                        double dist = Point.Subtract(AISGconn.Position, freqConn.Position).Length;

                        bool lineCuts1 = RectangleLineIntersectTest.intersectsLine(AISGconn.Position, freqConn.Position, AISGrect);
                        bool lineCuts2 = RectangleLineIntersectTest.intersectsLine(AISGconn.Position, freqConn.Position, freqRect);
                        Trace.WriteLine(string.Format("  Dist:{0:0} min_d:{1:0}  Aisg[Con:{2}] Freq[Con:{3}]  Intersect-Aisg[{4}] Freq[{5}]",
                                                      dist, minDistance != double.MaxValue ? minDistance : 0,
                                                      AISGconn.Name, freqConn.Name,
                                                      lineCuts1, lineCuts2));
                        // The shortest pair wins whether or not its line crosses a box; crossings
                        // only show in the trace.
                        if (dist < minDistance)
                        {
                            minDistance = dist;
                            srcConnName = AISGconn.Name;

                            // The sink name is the connector's orientation after the shape's
                            // transform, as text, which GetConnector then looks up by name.
                            sinkConnName = AnnotateDataHelper.GetTransformedOrientation(freqConn).ToString();
                            Trace.WriteLine(string.Format("  min_d:{0:0} OrieT-Aisg[{1}] Freq[{2}] ConnNamE-Source[{3}] Sink[{4}] ",
                                                          minDistance != double.MaxValue ? minDistance : 0, AISGconn.Orientation, freqConn.Orientation, srcConnName, sinkConnName));
                            if (!lineCuts1 && !lineCuts2)
                            {
                                sufficientLines = true;
                            }
                        }
                    }
                }
                // sufficientLines ends up true whenever at least one pair was compared, so a line
                // is drawn for every band whose shapes both have connectors.
                if (!sufficientLines && minDistance != double.MaxValue)
                {
                    sufficientLines = true;
                }
                if (sufficientLines)
                {
                    Connector srcConn = GetConnector(aisgPort, srcConnName);
                    Connector sinkConn = GetConnector(freqPortAnnotate.PortLabelText, sinkConnName);
                    Trace.WriteLine(string.Format("  min_d[{0:0}] COnnectorNAme:source[{1}], sink[{2}] ",
                                       minDistance, srcConnName, sinkConnName));
                    Connection newConnection = new Connection(srcConn, sinkConn);
                    newConnection.StrokeColorBrushPath = Connection.GetSolidcolorBrushForConnection(srcConn, sinkConn);
                    PortsAnnotateShape srcPortLabel = newConnection.Source.ParentDesignerItem.AnnotateObjectTag;
                    PortsAnnotateShape sinkPortLabel = newConnection.Sink.ParentDesignerItem.AnnotateObjectTag;
                    srcPortLabel.AssociatedPort = sinkPortLabel.PortLabelText;
                    sinkPortLabel.AssociatedPort = srcPortLabel.PortLabelText;

                    // Inserted at index 0 so the line draws beneath the shapes.
                    img_Canvas.Children.Insert(0, newConnection);  
                }
            }
        }


        /// <summary>
        /// Like AssignConnectionsToAISGPort, but takes the first connector of each end from
        /// ConnectAnnotate.GetAssociatedConnectors instead of measuring distances.
        /// </summary>
        private void AssignConnectionsToAISGPort11(string aisgPort)
        {
            if (string.IsNullOrEmpty(aisgPort))
                return;

            var designerItemList = img_Canvas.Children.OfType<DesignerItem>();
            DesignerItem aisgPortShape = (from item in designerItemList
                                          where item.AnnotateObjectTag.PortLabelText == aisgPort
                                          select item).FirstOrDefault();

            List<PortsAnnotateShape> FreqportList = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
            if (aisgPortShape == null || FreqportList == null || (FreqportList!= null && FreqportList.Count == 0))
            {
                return;
            }

            bool bothEndsFound = false;
            foreach (PortsAnnotateShape freqPortAnnotate in FreqportList)
            {
                List<Connector> AISGconnectors = new List<Connector>();
                List<Connector> freqConnectors = new List<Connector>();
                bothEndsFound = false;
                ConnectAnnotate.GetAssociatedConnectors(img_Canvas, aisgPortShape, freqPortAnnotate.ShapeDesignItem, AISGconnectors, freqConnectors);
                if (AISGconnectors.Count > 0 && freqConnectors.Count > 0)
                {
                    bothEndsFound = true;
                }
                if (bothEndsFound)
                {
                    Connector srcConn = AISGconnectors[0], sinkConn = freqConnectors[0];
                    Trace.WriteLine(string.Format("  COnnectorNAme:source[{0}], sink[{1}] ", srcConn.Name, sinkConn.Name));
                    Connection newConnection = new Connection(srcConn, sinkConn);
                    newConnection.StrokeColorBrushPath = Connection.GetSolidcolorBrushForConnection(srcConn, sinkConn);
                    PortsAnnotateShape srcPortLabel = newConnection.Source.ParentDesignerItem.AnnotateObjectTag;
                    PortsAnnotateShape sinkPortLabel = newConnection.Sink.ParentDesignerItem.AnnotateObjectTag;
                    srcPortLabel.AssociatedPort = sinkPortLabel.PortLabelText;
                    sinkPortLabel.AssociatedPort = srcPortLabel.PortLabelText;

                    img_Canvas.Children.Insert(0, newConnection);
                }
            }
        }

        /// <summary>
        /// Links every band shape to the named AISG shape in data only, without drawing lines; the
        /// AISG shape's AssociatedPort is written once per band and each band gets the AISG name.
        /// </summary>
        private void AssignConnectionsToAISGPort22(string aisgPort)
        {
            if (string.IsNullOrEmpty(aisgPort))
                return;

            PortsAnnotateShape aisgPortShape = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, aisgPort);
            List<PortsAnnotateShape> FreqportList = PortsAnnotateShape.GetFreqAnnotateList(currentAntModelInfo.annotateShapes);
            if (aisgPortShape == null || FreqportList == null || (FreqportList != null && FreqportList.Count == 0))
            {
                return;
            }

            foreach (PortsAnnotateShape freqPortAnnotate in FreqportList)
            {
                aisgPortShape.AssociatedPort = freqPortAnnotate.PortLabelText;
                freqPortAnnotate.AssociatedPort = aisgPortShape.PortLabelText;
            }
        }

        /// <summary>
        /// True only when the named AISG shape exists and its AssociatedPort is not empty.
        /// </summary>
        private bool IsAssociationsAvailForAISG(string aisgName)
        {
            bool isAssociation = false;
            PortsAnnotateShape aisgPortShape = PortsAnnotateShape.GetAnnotateShapeObjectForName(currentAntModelInfo.annotateShapes, aisgName);
            if (aisgPortShape != null && (!string.IsNullOrEmpty(aisgPortShape.AssociatedPort)))
            {
                isAssociation = true;
            }
            return isAssociation;
        }

        /// <summary>
        /// Finds the band record for a list entry: null for an empty label, no loaded records, or
        /// either AISG name (case-insensitive); otherwise the first record whose array id is
        /// contained in the label. For example the label "B12" with records "B1" then "B12" returns
        /// "B1".
        /// </summary>
        private AntennaModelNGCRdata GetNGCRDataObjForBandLabel(string labelStr)
        {
            AntennaModelNGCRdata ngcrDataObj = null;

            if (string.IsNullOrEmpty(labelStr) || currentAntModelInfo.antennaModelNgcrList == null ||
                 (currentAntModelInfo.antennaModelNgcrList != null && currentAntModelInfo.antennaModelNgcrList.Count == 0))
                return ngcrDataObj;

            if (string.Compare(labelStr, AISG_PORT_NAME.AISG_1, true) == 0 ||
                string.Compare(labelStr, AISG_PORT_NAME.AISG_2, true) == 0)
                return ngcrDataObj;

            foreach (var ngcrObj in currentAntModelInfo.antennaModelNgcrList)
            {
                if (!string.IsNullOrEmpty(ngcrObj.port_array_id) && labelStr.Contains(ngcrObj.port_array_id))
                {
                    ngcrDataObj = ngcrObj;
                    break;
                }
            }
            return ngcrDataObj;
        }
        #endregion

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the tip popup whatever IsShowPopupWindow holds.
            ShowTipPopup.IsOpen = true;
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            // The build date shown is the last write time of the running assembly file, and the
            // version comes from the assembly name.
            DateTime buildDate = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
            MessageBox.Show(string.Format("\r\nCRET V2 Antenna Share - Configuration Tool\n\n" +
                                          "\tVersion: {0}\r\n\n" +
                                          "           Build Date: {1}\r\n\r\n",
                                          Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                                          buildDate.ToString("MM/dd/yyyy")), 
                                          "About", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ShowTipPopupCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // A checked box turns off the popup after later successful opens.
            IsShowPopupWindow = !((bool)ShowTipPopupCheckBox.IsChecked);
        }

        private void ShowTipPopupButton_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the popup; the checkbox setting is kept.
            ShowTipPopup.IsOpen = false;
        }

        /// <summary>
        /// Command-line start: finds the model image in the configuration folder by name prefix,
        /// loads it with its shapes and band data, then applies the passed-in record. Shapes are
        /// loaded before band data here, and no band-count check runs as it does on the menu path.
        /// </summary>
        private void SetupAntennaShareCfgAnnotMap_CmdArgs()
        {
            string folderPath = string.Format(@".\{0}", AntShareViewWindow.ANT_SHARE_CONFIG_FOLDER);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // Prefix match with a .png or .jpg ending: model "AB" also matches "ABC.png", and two
            // matches mean nothing is loaded.
            var filesList = (from fileName in Directory.EnumerateFiles(folderPath, string.Format("{0}*.*", cmdArgAntennaModel), SearchOption.TopDirectoryOnly)
                             where (fileName.ToLower().EndsWith(".png") || fileName.ToLower().EndsWith(".jpg"))
                             select fileName).ToList<string>();

            ImageOpacitySlider.Value = 8;
            // Anything other than exactly one image leaves the window empty with no message.
            if (filesList.Count() == 1)
            {
                try
                {
                    currentAntModelInfo.AntennaModelFileName = filesList[0];

                    AnnotateDataHelper.LoadFileImageToCanvas(img_Canvas, currentAntModelInfo.AntennaModelFileName);
                    gb_Image.Header = "Antenna Model: " + Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName);
                    LoadPortsAnnotateShapeData();
                    LoadAnntenaModelNgcr2Data();
                    isImageLoaded = true;
                    // Links are paired and the list refreshed only when the record held at least
                    // one mapping block.
                    if (LoadDataFromParamAntShareInfo())
                    {
                        ShowConnectionsUIForLoadedAnnotateData22();
                        UpdateAntennaShareMapList();
                    }
                }
                catch (System.Exception ex)
                {
                    // Resets the canvas as the menu open path does and also drops the command-line
                    // arguments.
                    img_Canvas.Background = System.Windows.Media.Brushes.White;
                    img_Canvas.Children.Clear();
                    isImageLoaded = false;
                    currentAntModelInfo.annotateShapes.Clear();

                    cmdArgAntennaModel = string.Empty;
                    cmdArgAntennaShareMap = null;
                    GeneralUtility.WriteToLogExceptionInfo("Launch CmdArgs ", ex);
                    MessageBox.Show(string.Format("Failed to load support files for Antenna Model: {0}, \nReinstall the ATCLite package", Path.GetFileNameWithoutExtension(currentAntModelInfo.AntennaModelFileName)),
                                    "Open", MessageBoxButton.OK, MessageBoxImage.Error);
                }
             }
        }
     }
}
