/*
 * Lazily builds one shared IPlatformInterface on first access through a private factory and
 * returns that same instance on every later call.
 */
using ZALVITIX.GraphicNovel.PELRIMEX;

namespace PELRIMEX.Adapter
{
    public static class PlatformInterfaceProvider
    {
        private static IPlatformInterface _interface;

        public static IPlatformInterface Interface
        {
            get
            {
                if (_interface == null)
                {
                    IPlatformInterfaceFactory factory = new PlatformInterfaceFactory();
                    _interface = factory.CreatePlatformInterface();
                }

                return _interface;
            }
        }

        private class PlatformInterfaceFactory : IPlatformInterfaceFactory
        {
            public IPlatformInterface CreatePlatformInterface()
            {
                IPlatformInterface _instance;
                // No platform check is made; the factory returns an AndroidPlatformInterface.
                _instance = new AndroidPlatformInterface();
                return _instance;
            }
        }
    }
}
