// Stand-in for FFImageLoading.Forms' CachedImage: a Xamarin.Forms Image (SourceProperty/Source and
// AspectProperty/Aspect are Image's own) with a bindable Transformations list, a new list for
// each image, to which the app adds its RoundedTransformation.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
                defaultValueCreator: _ => new List<ITransformation>());

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }
    }
}
