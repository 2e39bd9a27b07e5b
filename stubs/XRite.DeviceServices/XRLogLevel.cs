// Stand-in for the X-Rite Device Services SDK: the level of the SDK's own log.
namespace XRite.DeviceServices
{
    public enum XRLogLevel
    {
        LOG_DEBUG,
        LOG_INFO
    }
}
