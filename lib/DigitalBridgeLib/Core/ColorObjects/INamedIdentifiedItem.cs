namespace WelroLio.Core.ColorObjects
{
    /// <summary>
    /// An item known by an id and a display name.
    /// </summary>
    public interface INamedIdentifiedItem
    {
        string ObjectId { get; }

        string Name { get; }
    }
}
