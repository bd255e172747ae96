/*
 * Logging sink through which DeviceManager reports all its status messages.
 */
namespace DeviceManager
{
    internal interface IDeviceManagerUserInterface
    {
        void Log(string message, bool invoke = true);
    }
}
