// Stand-in for Unity's profiler (outside code), only imported by the client: the namespace
// with one internal marker, since a namespace with no type does not reach another assembly.
namespace UnityEngine.Profiling
{
    internal static class Imported
    {
    }
}
