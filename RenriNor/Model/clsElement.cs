/*
 * Holds the settings for one element on a badge design: image placement, text-box content and
 * styling, an image name, auto-size and designer size. The image and text settings share one
 * class.
 */
using System.Windows.Media;

namespace RenriNor.Model
{
    public class clsElement
    {
        public int type { get; set; }

        //for Image properties
        public bool isHCenter { get; set; }
        public bool isVCenter { get; set; }
        public bool isMaintainAspectRatio { get; set; }
        /// <summary>
        /// imagePath is a public field, unlike the other members, which are properties.
        /// </summary>
        public string imagePath;

        //for TextBox properties
        public string content { get; set; }
        public bool isStaticContent { get; set; }
        public double height { get; set; }
        public double width { get; set; }
        /// <summary>
        /// Font and foreground hold WPF objects directly rather than names or colour values.
        /// </summary>
        public FontFamily font { get; set; }
        public double fontSize { get; set; }
        /// <summary>
        /// fontStyle and textAlignment are stored as int codes, not WPF enum types.
        /// </summary>
        public int fontStyle { get; set; }
        public int textAlignment { get; set; }
        public Brush foreground { get; set; }

        //image name
        public string imageName { get; set; }

        //Auto Size
        public bool autoSize { get; set; }

        //DesignerSize
        public double designerHeight { get; set; }
        public double designerWidth { get; set; }
        /// <summary>
        /// Defaults to true, while every other bool here defaults to false.
        /// </summary>
        public bool isShowDesignerSize { get; set; } = true;
    }
}
