namespace WelroLio.Core.Utility
{
    public enum SpecialAppFolder
    {
        Documents
    }
}
