/// <summary>Namespace of shared Unity helpers imported by UIAdaptor, UIAdaptorAttribute and UIDragScrollObject.</summary>
namespace u3d_std
{
    internal static class Namespace
    {
    }
}
