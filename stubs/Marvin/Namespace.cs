// Stand-in for the Marvin library (outside code), only imported by the client: the namespace
// with one internal marker, since a namespace with no type does not reach another assembly.
namespace Marvin
{
    internal static class Imported
    {
    }
}
