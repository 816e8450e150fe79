// Plain stand-in for the WpfAnimatedGif library (not served by any registry): the image shows the
// source's first frame, without animation.
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image obj, ImageSource value)
        {
            obj.Source = value;
        }
    }
}
