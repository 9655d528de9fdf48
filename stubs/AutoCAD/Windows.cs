// A stand-in for the AutoCAD host's .NET API (Autodesk.Windows), not AutoCAD itself.
using System;
using System.Collections.Generic;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        private readonly List<RibbonTab> tabs = new List<RibbonTab>();

        public List<RibbonTab> Tabs
        {
            get { return tabs; }
        }
    }

    public class RibbonTab
    {
        private readonly List<RibbonPanel> panels = new List<RibbonPanel>();
        private bool active;

        /// <summary>
        /// Raised, with the tab as sender, when IsActive turns true.
        /// </summary>
        public event EventHandler Activated;

        public string Id { get; set; }

        public bool IsVisible { get; set; }

        public List<RibbonPanel> Panels
        {
            get { return panels; }
        }

        public bool IsActive
        {
            get { return active; }
            set
            {
                bool turnsActive = value && !active;
                active = value;
                if (turnsActive && Activated != null)
                {
                    Activated(this, EventArgs.Empty);
                }
            }
        }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }

        public bool IsVisible { get; set; }
    }

    public class RibbonPanelSource
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        public string Id { get; set; }

        public List<RibbonItem> Items
        {
            get { return items; }
        }
    }

    public class RibbonItem
    {
        public string Id { get; set; }
    }

    public class RibbonSplitButton : RibbonItem
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        public List<RibbonItem> Items
        {
            get { return items; }
        }

        /// <summary>
        /// The item the button names; null until one is set.
        /// </summary>
        public RibbonItem Current { get; set; }
    }
}
