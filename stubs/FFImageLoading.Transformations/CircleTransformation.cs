// Stand-in for the FFImageLoading.Transformations package: crops an image to a circle with an optional border.
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public CircleTransformation() : this(0d, null)
        {
        }

        public CircleTransformation(double borderSize, string borderHexColor)
        {
            BorderSize = borderSize;
            BorderHexColor = borderHexColor;
        }

        /// <summary>Border width around the circle; 0 draws none.</summary>
        public double BorderSize { get; set; }

        /// <summary>Border colour as #RGB, #RRGGBB or #AARRGGBB.</summary>
        public string BorderHexColor { get; set; }

        public string Key => string.Format(CultureInfo.InvariantCulture, "CircleTransformation,borderSize={0},borderHexColor={1}", BorderSize, BorderHexColor);
    }
}
