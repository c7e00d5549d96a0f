// Stand-in for MvvmCross namespaces that 003 names only in using lines (no type from them is used): each holds
// one internal type, so that the namespace exists. Own code.
namespace MvvmCross.Binding.BindingContext
{
    internal static class UsingOnly
    {
    }
}

namespace MvvmCross.Plugin.Visibility
{
    internal static class UsingOnly
    {
    }
}

namespace MvvmCross.Presenters.Attributes
{
    internal static class UsingOnly
    {
    }
}

namespace MvvmCross.Presenters.Hints
{
    internal static class UsingOnly
    {
    }
}

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    internal static class UsingOnly
    {
    }
}
