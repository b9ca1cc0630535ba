// Stand-in for FFImageLoading's RoundedTransformation: rounded corners of Radius, with the crop
// ratios the app sets. Nothing is drawn here, so the settings are only kept (and named by Key).
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : ITransformation
    {
        public double Radius { get; set; } = 30d;
        public double CropWidthRatio { get; set; } = 1d;
        public double CropHeightRatio { get; set; } = 1d;

        public string Key => string.Format(CultureInfo.InvariantCulture,
            "RoundedTransformation,radius={0},cropWidthRatio={1},cropHeightRatio={2}",
            Radius, CropWidthRatio, CropHeightRatio);
    }
}
