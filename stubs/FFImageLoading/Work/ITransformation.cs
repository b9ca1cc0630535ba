// Stand-in for FFImageLoading's ITransformation: an image transformation, named by its Key.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}
