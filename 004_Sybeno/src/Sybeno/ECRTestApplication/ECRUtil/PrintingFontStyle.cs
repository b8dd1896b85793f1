/*
 * Holds settable font name, size, colour, style and alignment for printed text, starting from
 * fixed defaults.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Sybeno.ECRTestApplication.ECRUtil
{
    public class PrintingFontStyle
    {
        public string _FontName { get; set; }
        public int _FontSize { get; set; }
        public Color _FontColor { get; set; }
        public FontStyle _FontStyle { get; set; }
        public HorizontalAlignment _HorizontalAlignment { get; set; }
        /// <summary>
        /// Defaults are 10-point regular black Courier New, left aligned.
        /// </summary>
        public PrintingFontStyle()
        {
            _FontName = "Courier New";
            _FontSize = 10;
            _FontColor = Color.Black;
            _FontStyle = FontStyle.Regular;
            _HorizontalAlignment = HorizontalAlignment.Left;
        }
    }
}
