/*
 * Compares version strings: whether one is newer, which of several is newest, and whether one is
 * valid.
 */
namespace WelroLio.Capsure.Core.Sync
{
    public interface IVersionComparer
    {
        bool IsVersionNewer(string version1, string version2);
        string GetNewestVersion(params string[] versions);
        bool IsVersionValid(string version);
    }
}
