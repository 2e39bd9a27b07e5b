namespace WelroLio.Core.ColorObjects
{
    /// <summary>
    /// A named, ordered set of colors: a fan deck or a set of measurements.
    /// </summary>
    public class Palette : NamedIdentifiedObjectBase
    {
        public Palette(PaletteTypes paletteType, IColorList colors)
        {
            PaletteType = paletteType;
            Colors = colors;
        }

        public PaletteTypes PaletteType { get; private set; }

        public IColorList Colors { get; private set; }

        /// <summary>
        /// The item (usually a palette) the colors of this palette are bridged to.
        /// </summary>
        public INamedIdentifiedItem BridgeToItem { get; private set; }

        public bool IsBridgeFixed { get; private set; }

        /// <summary>
        /// True once every color's bridged color has been looked up.
        /// </summary>
        public bool IsBridgeInfoComplete { get; set; }

        public void SetBridgeToItem(INamedIdentifiedItem bridgeToItem, bool isBridgeFixed)
        {
            BridgeToItem = bridgeToItem;
            IsBridgeFixed = isBridgeFixed;
        }
    }
}
