/*
 * Parses a named DeviceSettingsSet from either a file path or a string of file content.
 */
namespace WelroLio.Capsure.Core.Sync
{
    public interface IDeviceSettingsReader
    {
        DeviceSettingsSet ReadFromFile(string settingsName, string filePath);
        DeviceSettingsSet ReadFromString(string settingsName, string fileContent);
    }
}
