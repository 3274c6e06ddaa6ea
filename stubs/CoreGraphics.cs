// Stand-in for Mac Catalyst's CoreGraphics and CoreImage bindings: the CGRect that AppDelegate's objc_msgSend imports
// name, and the CoreImage namespace it imports (nothing of it is used).
namespace CoreGraphics
{
    public struct CGRect
    {
        public double X, Y, Width, Height;
    }
}

namespace CoreImage
{
    internal static class CoreImageNamespace { }
}
