// Part of the Silverlight stand-in: namespaces that the parts import and use nothing from. Each has
// one empty type, so that the `using` compiles.
namespace System.Windows.Ink
{
    public class DrawingAttributes
    {
    }
}

namespace System.Windows.Documents
{
    public class LineBreak
    {
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
    }
}

namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
    }
}
