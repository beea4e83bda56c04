using System.Collections.Generic;
using System.Windows;

namespace DiagramDesigner1
{
    public static class PathFinder
    {
        /// <summary>
        /// The rectangles of the port shapes on the canvas, refilled whenever a model is loaded.
        /// </summary>
        public static List<Rect> DesignItemsRectList = new List<Rect>();
    }
}
