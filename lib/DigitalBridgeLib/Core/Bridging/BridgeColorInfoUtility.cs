using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;

namespace WelroLio.Core.Bridging
{
    [InjectedSingleton]
    public class BridgeColorInfoUtility : IBridgeColorInfoUtility
    {
        /// <summary>
        /// Bridges the color to the given fan deck color for good: it takes that color's name.
        /// </summary>
        public void SetFixedBridgeColor(Color color, Color bridgedColor)
        {
            color.BridgedColor = bridgedColor;
            color.Name = bridgedColor.Name;
        }
    }
}
