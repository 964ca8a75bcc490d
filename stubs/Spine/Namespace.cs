// Stand-in for Spine's Unity runtime (outside code), only imported by the client: the namespace
// with one internal marker, since a namespace with no type does not reach another assembly.
namespace Spine.Unity
{
    internal static class Imported
    {
    }
}
