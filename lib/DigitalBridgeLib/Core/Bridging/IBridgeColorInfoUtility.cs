using WelroLio.Core.ColorObjects;

namespace WelroLio.Core.Bridging
{
    public interface IBridgeColorInfoUtility
    {
        void SetFixedBridgeColor(Color color, Color bridgedColor);
    }
}
