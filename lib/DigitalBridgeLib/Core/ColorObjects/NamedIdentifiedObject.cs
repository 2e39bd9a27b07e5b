namespace WelroLio.Core.ColorObjects
{
    /// <summary>
    /// A plain id and name pair (e.g. a fan deck chosen for sync), serializable to XML.
    /// </summary>
    public class NamedIdentifiedObject : NamedIdentifiedObjectBase
    {
        public NamedIdentifiedObject()
        {
        }

        public NamedIdentifiedObject(string objectId, string name)
        {
            ObjectId = objectId;
            Name = name;
        }
    }
}
