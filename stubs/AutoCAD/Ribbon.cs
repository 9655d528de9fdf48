// A stand-in for the AutoCAD host's .NET API (Autodesk.AutoCAD.Ribbon), not AutoCAD itself.
using System;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public static class RibbonServices
    {
        /// <summary>
        /// Null until the host creates the ribbon.
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        public static event EventHandler RibbonPaletteSetCreated;

        /// <summary>
        /// Host side: sets the palette set and raises RibbonPaletteSetCreated; null drops the
        /// palette set and every handler, as a host that starts anew.
        /// </summary>
        public static void SetRibbonPaletteSet(RibbonPaletteSet paletteSet)
        {
            RibbonPaletteSet = paletteSet;
            if (paletteSet == null)
            {
                RibbonPaletteSetCreated = null;
            }
            else if (RibbonPaletteSetCreated != null)
            {
                RibbonPaletteSetCreated(null, EventArgs.Empty);
            }
        }
    }

    public class RibbonPaletteSet
    {
        private readonly RibbonControl control = new RibbonControl();
        private bool visible;

        public event EventHandler VisibleChanged;

        public RibbonControl RibbonControl
        {
            get { return control; }
        }

        /// <summary>
        /// Shown or hidden by the host; each change raises VisibleChanged.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
