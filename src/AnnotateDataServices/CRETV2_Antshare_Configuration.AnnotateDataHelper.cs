using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DiagramDesigner1;
using Serialization;

namespace AnnotateDataServices
{
    public static class AnnotateDataHelper
    {
        /// <summary>
        /// The model's picture becomes the canvas's ImageBrush background, and the canvas takes the
        /// picture's size so that port shapes sit on it at their StartLocation. A missing or bad
        /// file throws.
        /// </summary>
        public static void LoadFileImageToCanvas(DesignerCanvas canvas, string imageFile)
        {
            BitmapImage picture = new BitmapImage();
            picture.BeginInit();
            picture.CacheOption = BitmapCacheOption.OnLoad;
            picture.UriSource = new Uri(Path.GetFullPath(imageFile));
            picture.EndInit();

            canvas.Background = new ImageBrush(picture);
            canvas.Width = picture.PixelWidth;
            canvas.Height = picture.PixelHeight;
        }

        /// <summary>
        /// Reads a model's .ANNOTD_ file, the XML of a List of PortsAnnotateShape. A missing or
        /// malformed file throws; the result is never null.
        /// </summary>
        public static List<PortsAnnotateShape> LoadFromXMLFile(string annotFile)
        {
            List<PortsAnnotateShape> annotateShapes = XmlSerializerT<List<PortsAnnotateShape>>.Deserialize(File.ReadAllText(annotFile));
            if (annotateShapes == null)
            {
                throw new InvalidDataException(string.Format("No port annotations in {0}", annotFile));
            }
            return annotateShapes;
        }

        /// <summary>
        /// The connector's side after its DesignerItem's rotation: each quarter turn clockwise moves
        /// Left to Top, Top to Right, Right to Bottom and Bottom to Left.
        /// </summary>
        public static ConnectorOrientation GetTransformedOrientation(Connector connector)
        {
            ConnectorOrientation[] clockwise = { ConnectorOrientation.Left, ConnectorOrientation.Top, ConnectorOrientation.Right, ConnectorOrientation.Bottom };
            int side = Array.IndexOf(clockwise, connector.Orientation);
            DesignerItem item = connector.ParentDesignerItem;
            RotateTransform rotation = (item != null) ? item.RenderTransform as RotateTransform : null;
            if (side < 0 || rotation == null)
            {
                return connector.Orientation;
            }

            int quarterTurns = (int)Math.Round(rotation.Angle / 90.0);
            return clockwise[((side + quarterTurns) % 4 + 4) % 4];
        }
    }
}
