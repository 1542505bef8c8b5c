/*
 * Serializable value type holding an autosampler position as tray and vial indices, plus the
 * tray's grid dimensions and shape.
 */
using System;
using BrimerelFisher.Foundation.Data;
namespace BrimerelFisher.Foundation.Devices
{
    [Serializable()]
    public struct AutoSamplerInfo
    {
        public int TrayIndex;
        public int VialIndex;
        public int VialsPerTrayX;
        /// <summary>
        /// Derived from the grid counts rather than stored, so it always matches them, e.g. 8 by 6
        /// gives 48.
        /// </summary>
        public int VialsPerTray {
            get { return VialsPerTrayX * VialsPerTrayY; }
        }
        public int VialsPerTrayY;
        public TrayShape TrayShape;
    }
}
