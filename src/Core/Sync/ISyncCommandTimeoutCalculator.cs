/*
 * Gives the device command timeout in milliseconds for uploading the file at a given path.
 */
namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncCommandTimeoutCalculator
    {
        int GetTimeoutMsForFileUpload(string filePath);
    }
}
