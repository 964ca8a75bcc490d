/*
 * Creates the IPlatformInterface instance used to reach the platform layer.
 */
namespace ZALVITIX.GraphicNovel.PELRIMEX
{
    public interface IPlatformInterfaceFactory
    {
        IPlatformInterface CreatePlatformInterface();
    }
}
