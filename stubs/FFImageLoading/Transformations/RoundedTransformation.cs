// Stand-in for FFImageLoading's RoundedTransformation: rounded corners of Radius, with the crop
// ratios the app sets. Nothing is drawn here, so the settings are only kept.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : ITransformation
    {
        public double Radius { get; set; } = 30d;
        public double CropWidthRatio { get; set; } = 1d;
        public double CropHeightRatio { get; set; } = 1d;
    }
}
