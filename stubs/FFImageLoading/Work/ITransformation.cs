// Stand-in for FFImageLoading's ITransformation: an image transformation.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
