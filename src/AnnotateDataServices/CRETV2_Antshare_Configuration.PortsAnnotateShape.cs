using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Diagnostics;
using DiagramDesigner1;
using System.Linq;
using Serialization;

namespace AnnotateDataServices
{
    /// <summary>
    /// Encapsulate the components of a port anontation shape that denotes ports to be classified
    /// - AISG_ips (1, 2), FREQ1/2/...
    /// 
    /// PortsAnnotateShape: is commonly applied to Serialization as a Class Element in the List<>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "PortsAnnotateShape")]
    public class PortsAnnotateShape
    {
        /// <summary>
        /// Live WPF objects are rebuilt by GeneratePortsAnnotateShape and are not meant to travel
        /// in the XML.
        /// </summary>
        [XmlIgnore()]
        private ContentControl _ShapeCtrlContent;

        private DesignerItem _DesignerItemObj;

        /// <summary>
        /// Food-note: X/Left,    the X/Left position of the shape location
        ///            Y/Top,     the Y/universal position of the shape location on the ShareCanvas
        ///            Width,     the Width of the shape
        ///            Height,    the Height of the shape
        ///            RotateAngle, the Rotation Angle of the shape
        ///            
        /// Note: To Be SERIALIZED, Use Class Elements for all members in the PortsAnnotateShape 
        ///       composition so as to support the LIST<> composition of the composite class.
        /// </summary>
        [XmlElement("Width", Order = 1)]
        public int Width { set; get; }

        /// <summary>
        /// Order values fix the element sequence of each shape in the saved XML; changing them
        /// alters the stored format.
        /// </summary>
        [XmlElement("Height", Order = 2)]
        public int Height { set; get; }

        /// <summary>
        /// the Top or Y loaction of the Port an*shape
        /// </summary>
        [XmlElement("StartLocation", Order = 3)]
        public System.Windows.Point StartLocation { set; get; }

        /// <summary>
        /// the 2D-Rotation mode(0/90/180/270) of the Port an*shape
        /// </summary>
        [XmlElement("RotateAngle", Order = 4)]
        public double RotateAngle { set; get; }

        /// <summary>
        /// 5th element: This is new for storing the Desiner Band_type that the PortAnnotateShap gets assocaited at certain ports
        /// </summary>
        private BAND_TYPE _bandType = BAND_TYPE.TYPE_FREQ;
        /// <summary>
        /// The setter writes the field directly with no visual update, while setting PortLabelText
        /// overwrites this value from the label.
        /// </summary>
        [XmlElement("BandType", Order = 5)]
        public BAND_TYPE BandType
        {
            set { _bandType = value; }
            get { return _bandType; }
        }

        /// <summary>
        /// 6th element: Portlabel Text may be changed(AISG1/2 port or general FREQ port)
        /// </summary>
        private string _portLabelText = string.Empty;
        [XmlElement("PortLabelText", Order = 6)]
        public string PortLabelText
        {
            // Setting the label also resets BandType and restyles the border, so on
            // deserialization the label decides the band type whatever BandType was read.
            set
            {
                _portLabelText = value;
                UpdateTextCtrlWithValue();
            }
            get { return _portLabelText; }
        }

        /// <summary>
        /// Expects the grid to hold exactly two children, the rectangle then the text block; an
        /// AISG shape also has a combo box, so its visuals are skipped here and only BandType
        /// changes.
        /// </summary>
        private void UpdateTextCtrlWithValue()
        {
            // 1. Update the PortAnnotate Shape content for the good-looking purpose
            Rectangle rcGeom = null;
            TextBlock tbTxt = null;
                        
            if(_ShapeCtrlContent != null )
            {
                Grid gridContent = _ShapeCtrlContent.Content as Grid;
                if(gridContent != null && gridContent.Children.Count == 2)
                {
                    rcGeom = gridContent.Children[0] as Rectangle;
                    tbTxt = gridContent.Children[1] as TextBlock;
                }
            }

            if (tbTxt != null)
            {
                Trace.WriteLine("  ProtLabelText: SET text data");
                tbTxt.Text = _portLabelText;
            }

            // FindResource throws if the brush key is missing from the application resources.
            if (_portLabelText == AnnotateDataServices.AISG_PORT_NAME.AISG_1 )
            {
                _bandType = BAND_TYPE.TYPE_AISG1;
                if (rcGeom != null)
                {
                    rcGeom.Stroke = (Brush)System.Windows.Application.Current.FindResource("AS_AISG1_BackBrush");
                    rcGeom.StrokeThickness = 2.0;
                    rcGeom.StrokeDashArray = new DoubleCollection(new double[] { 0.75, 0.75 });
                }
            }
            else if (_portLabelText == AnnotateDataServices.AISG_PORT_NAME.AISG_2)
            {
                _bandType = BAND_TYPE.TYPE_AISG2;
                if (rcGeom != null)
                {
                    rcGeom.Stroke = (Brush)System.Windows.Application.Current.FindResource("AS_AISG2_BackBrush");
                    rcGeom.StrokeThickness = 2.0;
                    rcGeom.StrokeDashArray = new DoubleCollection(new double[] { 0.75, 0.75 });
                }
            }
            else 
            {
                _bandType = BAND_TYPE.TYPE_FREQ;
                if (rcGeom != null)
                {
                    rcGeom.Stroke = Brushes.DarkMagenta;
                }
            }
        }

        public ContentControl ShapeCtrlContent
        {
            get
            {
                return _ShapeCtrlContent;
            }
        }

        public DesignerItem ShapeDesignItem
        {
            get
            {
                return _DesignerItemObj;
            }
        }

        /// <summary>
        /// This stores the port association and consists of  Port labels like:  FREQ1/2/3， AISG1/AISG2...
        /// </summary>
        private string associatedPort = string.Empty;
        /// <summary>
        /// Kept out of the XML, so links between ports are not saved with the shapes.
        /// </summary>
        [XmlIgnore()]    //For support SERIALIZATION of the Shape member
        public string AssociatedPort
        {
            set
            {           
                // An AISG port collects several frequency ports as a ';'-separated list, e.g.
                // "FREQ1;FREQ2", and skips a value already in it. A frequency port holds a single
                // link, replaced each time.
                if (IsPortAISG())
                {
                    if (string.IsNullOrEmpty(associatedPort))
                    {
                        associatedPort = value;
                    }
                    else if(!String.Format(";{0};", associatedPort).Contains(String.Format(";{0};", value)))
                    {
                        associatedPort = String.Format("{0};{1}", associatedPort, value);
                    }
                }
                else
                {
                    associatedPort = value;

                    //If the associated port is FREQ-shape, re-Fill it with the Antenna-band Color, thus implying the Association.
                    FillFreqPortAnnotateShape();
                }
            }

            get { return associatedPort; }
        }

        /// <summary>
        /// Clears every link and resets a frequency shape's fill to transparent.
        /// </summary>
        public void ClearAllAssociatePorts()
        {
            //If the associated port is FREQ-shape, re-Fill it with the Antenna-band Color, thus implying the Association.
            associatedPort = string.Empty;
            FillFreqPortAnnotateShape();
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public PortsAnnotateShape()
        {
        }

        /// <summary>
        /// The Shape constructor
        /// </summary>
        public PortsAnnotateShape(int Width, int Height, double Angle, Point startLocation)
        {
            // Only stores the values and builds the visuals; the label is still empty here, so the
            // shape is drawn as a frequency port until PortLabelText is set.
            this.Width = Width;
            this.Height = Height;

            RotateAngle = Angle;
            
            StartLocation = startLocation;
            GeneratePortsAnnotateShape();
        }

        public PortsAnnotateShape(Point startLocation)
        {
            // Default size is 65 by 25, but the visual container is enforced to at least 50 by 50.
            this.Width = 65;
            this.Height = 25;

            RotateAngle = 0.0;

            StartLocation = startLocation;
            GeneratePortsAnnotateShape();
        }

        /// <summary>
        /// Replaces any existing visuals with new controls, so references taken from the old grid
        /// stop affecting the display.
        /// </summary>
        public void GeneratePortsAnnotateShape()
        {
            Grid grid = new System.Windows.Controls.Grid();
            
            Rectangle rc = new Rectangle();

            //Assgin the border look for different Ports(AISG/Freq) 
            if (_portLabelText == AISG_PORT_NAME.AISG_1)
            {
                rc.Stroke = Brushes.Black;
                rc.StrokeThickness = 2.0;
                rc.StrokeDashArray = new DoubleCollection(new double[] { 0.75, 0.75 });
                rc.Fill = (Brush)System.Windows.Application.Current.FindResource("AS_AISG1_BackBrush");
                rc.Opacity = 0.5;
            }
            else if (_portLabelText == AISG_PORT_NAME.AISG_2)
            {
                rc.Stroke = Brushes.Black;
                rc.StrokeThickness = 2.0;
                rc.StrokeDashArray = new DoubleCollection(new double[] { 0.75, 0.75 });
                rc.Fill = (Brush)System.Windows.Application.Current.FindResource("AS_AISG2_BackBrush");
                rc.Opacity = 0.5;
            }
            else 
                {
                rc.Stroke = Brushes.DarkMagenta;
                rc.StrokeThickness = 0.75;
                rc.StrokeDashArray = new DoubleCollection(new double[] { 1.0, 1.0 });
                rc.Fill = Brushes.Transparent;
            }

            // Turning off hit testing lets mouse input reach the designer item instead of the
            // rectangle.
            rc.IsHitTestVisible = false;
            rc.RadiusX = 20.0;
            rc.RadiusY = 20.0;

            TextBlock tb = new TextBlock();
            tb.Text = _portLabelText;
            tb.HorizontalAlignment = HorizontalAlignment.Center;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.Background = Brushes.Black;
            tb.Foreground = Brushes.White;

            //Assuming that every Port Annotate Shape starts with a "Rectangle" for display purpose
            grid.Children.Add(rc);

            //If the port is AISG1/2, provide the Protocol Mode Combox for configuration.
            if (this.IsPortAISG())
            {
                // The label text block is created but never added to the grid here, so the text
                // only shows after SwitchPortLabelText(true) or similar.
                ComboBox cbx = new ComboBox();
                cbx.Width = 48;
                cbx.Height = 16;
                cbx.Background = Brushes.Transparent;
                cbx.Foreground = Brushes.Black;
                cbx.VerticalAlignment = VerticalAlignment.Bottom;
                cbx.FontSize = 10;

                /* Add SRET item */
                ComboBoxItem cbItem1 = new ComboBoxItem();
                cbItem1.Tag = "SRET";
                cbItem1.Content = "SRET";
                cbx.Items.Add(cbItem1);

                /* Add MRET item */
                cbItem1 = new ComboBoxItem();
                cbItem1.Tag = "MRET";
                cbItem1.Content = "MRET";
                cbx.Items.Add(cbItem1);

                // Index 0 is SRET; SetPortProtocolMode relies on this item order.
                cbx.SelectedIndex = 0;  //Default case

                cbx.SelectionChanged += new SelectionChangedEventHandler(ModeCombo_SelectionChanged);
                cbx.Margin = new Thickness(0, 0, 0, 4);

                grid.Children.Add(cbx);
            }

            //Create a new Container/Designer member
            _DesignerItemObj = new DesignerItem();

            _ShapeCtrlContent = new ContentControl();
            _ShapeCtrlContent.Padding = new System.Windows.Thickness(1.0);
            _ShapeCtrlContent.Width  = Math.Max(Width, 50);
            _ShapeCtrlContent.Height = Math.Max(Height, 50);
            _ShapeCtrlContent.Content = grid;

            _DesignerItemObj.Content = _ShapeCtrlContent;

            //Set RotateTransform for the element: 0/90/180/270
            //Set Rotate Transform for AnnotateShape control for orientation shifting
            if (!(_DesignerItemObj.RenderTransform is RotateTransform))
            {
                _DesignerItemObj.RenderTransform = new RotateTransform(RotateAngle);
                Trace.WriteLine(string.Format("GeneratePortsAnnotateShape: DesignerItem[{0}]-ANGLE[{1:0}]", PortLabelText, this.RotateAngle));
            }

            // Back reference so the designer item can reach its annotation model.
            _DesignerItemObj.AnnotateObjectTag = this;
        }

        public void FillFreqPortAnnotateShape()
        {
            //Force update the look & feel stuff of the content.
            if( this.IsPortFREQ() )
            {
                // GetAnnotateShapeRect returns null when no visuals exist, which would throw on a
                // shape never generated.
                Rectangle rc = GetAnnotateShapeRect();

                // Only an exact single AISG label colors the fill; anything else, including an
                // empty link, shows transparent.
                if(associatedPort == AISG_PORT_NAME.AISG_1)
                {
                    rc.Fill = (Brush)System.Windows.Application.Current.FindResource("AS_AISG1_BackBrush");
                    rc.Opacity = 0.4;
                }
                else if(associatedPort == AISG_PORT_NAME.AISG_2)
                {
                    rc.Fill = (Brush)System.Windows.Application.Current.FindResource("AS_AISG2_BackBrush");
                    rc.Opacity = 0.4;
                }
                else
                {
                    rc.Fill = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// When ProtocolMode chnages, the ConfigCanvas's COntent should be updated
        /// - Fill each AISG-Annotation port with corresponding color with opacity 0.5.
        /// </summary>
        private void ModeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Asks the parent canvas to refresh the UI status; nothing happens when the item is
            // not placed on a DesignerCanvas.
            if(this._DesignerItemObj != null)
            {
                DesignerCanvas cfgCanvas = this._DesignerItemObj.Parent as DesignerCanvas;
                if(cfgCanvas != null)
                {
                    // The DesignerCanvas will update the UI context according to the protocol change.
                    cfgCanvas.RaiseUIstatusChangedEvent(null);
                }
            }
        }

        /// <summary>
        /// Serialize the PortsAnnotateShape into an XML acceptable string
        /// </summary>
        /// <returns></returns>
        public string toXmlString()
        {
            return XmlSerializerT<PortsAnnotateShape>.Serialize(this);
        }

        public bool IsPortAISG()
        {
            bool bTargetShape = false;
            if (!string.IsNullOrEmpty(this._portLabelText))
            {
                if (_portLabelText.CompareTo(AISG_PORT_NAME.AISG_1) == 0 ||
                    _portLabelText.CompareTo(AISG_PORT_NAME.AISG_2) == 0)
                {
                    bTargetShape = true;
                }
            }
            return (bTargetShape);
        }

        public bool IsPortFREQ()
        {
            bool bTargetShape = false;
            if (!string.IsNullOrEmpty(this._portLabelText))
            {
                // Any non-empty label that is not an AISG name counts as frequency; an empty label
                // is neither AISG nor frequency.
                if ( (_portLabelText.CompareTo(AISG_PORT_NAME.AISG_1) != 0 && 
                      _portLabelText.CompareTo(AISG_PORT_NAME.AISG_2) != 0 )
                    )
                {
                    bTargetShape = true;
                }
            }
            return (bTargetShape);
        }

        public bool IsPortAISG1()
        {
            bool bTargetShape = false;
            if (!string.IsNullOrEmpty(this._portLabelText))
            {
                if (_portLabelText.CompareTo(AISG_PORT_NAME.AISG_1) == 0 )
                {
                    bTargetShape = true;
                }
            }
            return (bTargetShape);
        }

        public bool IsPortAISG2()
        {
            bool bTargetShape = false;
            if (!string.IsNullOrEmpty(this._portLabelText))
            {
                if (_portLabelText.CompareTo(AISG_PORT_NAME.AISG_2) == 0)
                {
                    bTargetShape = true;
                }
            }
            return (bTargetShape);
        }

        /// <summary>
        /// Set the-associated AISG-Port's port_mode.
        /// Non-AISG-port's Protocol Config(NGCR/AISG) associated with the AISG-port/PAS
        /// => two port/pas may be associated with each single aisg/freqPort
        /// </summary>
        /// <param name="proto_Mode">associated AISG-PortDevice.ProtocolMode</param>
        /// <param name="isReadOnly">true-disable the protocol mode selection</param>
        public void SetPortProtocolMode(PROTO_MODE_TYPE proto_Mode, bool isReadOnly)
        {
            if (this._ShapeCtrlContent != null && this.IsPortAISG())
            {
                Grid gridContent = _ShapeCtrlContent.Content as Grid;
                if (gridContent != null)
                {
                    foreach (var item in gridContent.Children)
                    {
                        if (item is ComboBox)
                        {
                            ComboBox cmbBox = item as ComboBox;
                            if (cmbBox != null && cmbBox.Items.Count > 0)
                            {
                                // Maps the enum to the combo index by subtracting one, so SRET
                                // must be one more than the invalid value and MRET follow it,
                                // matching the SRET, MRET item order.
                                cmbBox.SelectedIndex = (int)proto_Mode - 1; //offset one enum value
                                // Read-only only ever disables the combo box; passing false never
                                // re-enables it.
                                if (isReadOnly)
                                {
                                    cmbBox.IsEnabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void SetPortProtocolMode(PROTO_MODE_TYPE proto_Mode)
        {
            SetPortProtocolMode(proto_Mode, false);
        }

        /// <summary>
        /// Retrieve the AISG-port protocol mode for serialization into XML config file
        /// </summary>
        /// <returns></returns>
        public PROTO_MODE_TYPE GetPortProtocolMode()
        {
            // Returns PROTO_MODE_INVALID for non-AISG ports or before the visuals are generated.
            PROTO_MODE_TYPE proto_Mode = PROTO_MODE_TYPE.PROTO_MODE_INVALID;

            if (this._ShapeCtrlContent != null && this.IsPortAISG())
            {
                Grid gridContent = _ShapeCtrlContent.Content as Grid;
                if (gridContent != null)
                {
                    foreach (var item in gridContent.Children)
                    {
                        if (item is ComboBox)
                        {
                            ComboBox cmbBox = item as ComboBox;
                            if (cmbBox != null && cmbBox.Items.Count > 0)
                            {
                                // The cast throws if no item is selected; the combo box starts at
                                // index 0 so a selection normally exists.
                                string stringTag = (string)((ComboBoxItem)cmbBox.SelectedItem).Tag;
                                if (stringTag == "SRET")
                                {
                                    proto_Mode = PROTO_MODE_TYPE.PROTO_MODE_SRET;
                                }
                                else if (stringTag == "MRET")
                                {
                                    proto_Mode = PROTO_MODE_TYPE.PROTO_MODE_MRET;
                                }
                            }
                        }
                    }
                }
            }
            return (proto_Mode);
        }

        public void RemoveAssociatedPort(string removePort)
        {
            if (this.IsPortAISG())
            {               
                if (!string.IsNullOrEmpty(associatedPort))
                {
                    //if the associated port has two port associated with this one
                    //  -AISG aysnc mode (NGCR/805-980) + sync-Mode mode(AISG/698-806)
                    string[] strPortArray = associatedPort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    // The list is rebuilt without the removed label, keeping the others in their
                    // original order, e.g. "FREQ1;FREQ2" minus FREQ1 gives "FREQ2".
                    this.associatedPort = string.Empty;

                    if (strPortArray != null && strPortArray.Length > 0)
                    {
                        foreach (string portLabel in strPortArray)
                        {
                            if (portLabel != removePort)
                            {
                                if (string.IsNullOrEmpty(associatedPort))
                                {
                                    associatedPort = portLabel;
                                }
                                else
                                {
                                    associatedPort = String.Format("{0};{1}", associatedPort, portLabel);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A frequency port clears its link only on an exact match, then its fill is
                // refreshed either way.
                if (this.associatedPort == removePort)
                {
                    associatedPort = string.Empty;
                }

                FillFreqPortAnnotateShape();
            }
        }

        /// <summary>
        /// The member function determines if the port label shape should display a text when Association 
        ///   happens or not happened with a NGCR/AIS/PilotScan Device
        /// </summary>
        /// <param name="isON">true-show the shape's text, false-do not show the shape's text</param>
        public void SwitchPortLabelText(bool isON)
        {
            //Take care of nullptr case
            if (_ShapeCtrlContent == null)
            {
                return;
            }

            Grid gridContent = _ShapeCtrlContent.Content as Grid;
            TextBlock tbText = null;

            //Try to get the Grid if _ShapeCtrlContent contains a 'Grid' object
            if (gridContent != null)
            {
                foreach (var item in gridContent.Children)
                {
                    tbText = item as TextBlock;
                    if (tbText != null)
                    {
                        break;
                    }
                }
            }

            if (isON)
            {
                // The text block is added only once; a text block already in the grid is kept.
                if (tbText == null && gridContent != null)
                {
                    TextBlock tb = new TextBlock();
                    tb.Text = _portLabelText;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;
                    tb.Background = Brushes.Gray;
                    tb.Foreground = Brushes.White;

                    gridContent.Children.Add(tb);
                }
            }
            else if ((tbText != null) && (gridContent != null))
            {
                gridContent.Children.Remove(tbText);
            }
        }
     
        /// <summary>
        /// The member function to get the Annotate (or kind of) Shape reference (Rectangle) 
        ///   in order to give it some color when it is associated with a kind of device
        /// </summary>
        public Rectangle GetAnnotateShapeRect()
        {
            Rectangle rcShape = null;

            //Take care of nullptr case
            if (_ShapeCtrlContent == null)
            {
                return (rcShape);
            }

            Grid gridContent = _ShapeCtrlContent.Content as Grid;
            //Try to get the Grid if _ShapeCtrlContent contains a 'Grid' object
            if (gridContent != null)
            {
                foreach (var item in gridContent.Children)
                {
                    rcShape = item as Rectangle;
                    if (rcShape != null)
                    {
                        break;
                    }
                }
            }

            return (rcShape);
        }

        /// <summary>
        /// Get the AISG-Annotate-shape list when the annotateList is provided
        /// </summary>
        /// <param name="annotateList"></param>
        /// <returns></returns>
        public static List<PortsAnnotateShape> GetAISGAnnotateList(List<PortsAnnotateShape> annotateList)
        {
            if (annotateList == null)
            {
                return null;
            }
            List<PortsAnnotateShape> annotateAISGList = new List<PortsAnnotateShape>();
            foreach (PortsAnnotateShape annotateShape in annotateList)
            {
                if (annotateShape.IsPortAISG())
                {
                    annotateAISGList.Add(annotateShape);
                }
            }
            return (annotateAISGList);
        }

        public static List<PortsAnnotateShape> GetFreqAnnotateList(List<PortsAnnotateShape> annotateList)
        {
            if (annotateList == null)
            {
                return null;
            }
            List<PortsAnnotateShape> annotateFreqList = new List<PortsAnnotateShape>();
            foreach (PortsAnnotateShape annotateShape in annotateList)
            {
                if (annotateShape.IsPortFREQ())
                {
                    annotateFreqList.Add(annotateShape);
                }
            }
            return (annotateFreqList);

        }

        /// <summary>
        /// Get the annotate shape object whose LabelText = portLabel
        /// </summary>
        /// <param name="portLabel"></param>
        /// <returns></returns>
        public static PortsAnnotateShape GetAnnotateShapeObjectForName(List<PortsAnnotateShape> annotateList, string portLabel)
        {
            if (string.IsNullOrEmpty(portLabel) || annotateList == null)
            {
                return null;
            }
            // Label match is exact and case-sensitive; with duplicate labels the first shape in
            // list order is returned, and null when none match.
            return (annotateList.Where(item => item.PortLabelText == portLabel).FirstOrDefault());

        }
    } // End of class PortsAnnotateShape
} // End of namesapce AnnotateDataServices
