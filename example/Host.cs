// A short host that plays the AutoCAD host's part for the plug-in: NETLOAD, RIBBON, RIBBONCLOSE,
// CUIUNLOAD and the plug-in's typed commands. It is not AutoCAD.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;

namespace example
{
    public static class Host
    {
        /// <summary>
        /// Keyed without regard to case, so "switch2board" and "SWITCH2BOARD" find the same method;
        /// a later NETLOAD that registers the same name replaces the earlier entry.
        /// </summary>
        private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Each application is kept in the order it was created, and Stop calls Terminate on them
        /// in that same order.
        /// </summary>
        private static readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();
        /// <summary>
        /// Counts how many entries of the active document's Queued list have already been echoed.
        /// Run prints only the entries from this index on, so each queued string shows once; Start
        /// resets it to 0 and clears the list at the same time.
        /// </summary>
        private static int printed;

        /// <summary>
        /// Reads typed lines until end of input, where ReadLine returns null, and runs each one
        /// through Run after a "Command: " prompt.
        /// </summary>
        public static void Main()
        {
            Start();
            Console.Write("Command: ");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // With piped input, nothing the user types appears on screen, so the line is
                // echoed to keep each command beside its output in the transcript.
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine(line);
                }
                Run(line.Trim());
                Console.Write("Command: ");
            }
            // Ends the last prompt's line before Stop terminates the loaded applications.
            Console.WriteLine();
            Stop();
        }

        /// <summary>
        /// AutoCAD's state after ShenTu.cuix was loaded in an earlier session: the SHENTU group
        /// is loaded, the ribbon is not created yet, CMDECHO is 1 and nothing is queued.
        /// </summary>
        public static void Start()
        {
            commands.Clear();
            applications.Clear();
            AcadMenuGroups groups = (AcadMenuGroups)Application.MenuGroups;
            groups.Clear();
            groups.Add(new AcadMenuGroup { Name = "SHENTU" });
            Application.SetSystemVariable("CMDECHO", 1);
            // The queue is cleared together with resetting printed, so printed can never point
            // past the end of the list.
            Application.DocumentManager.MdiActiveDocument.Queued.Clear();
            printed = 0;
            // With null, the stub also drops every RibbonPaletteSetCreated handler, so a plug-in
            // loaded before this Start does not react to a ribbon built after it.
            RibbonServices.SetRibbonPaletteSet(null);
        }

        /// <summary>
        /// Runs one typed command, then prints what the plug-in queued and the SHENTU tab's state.
        /// </summary>
        public static void Run(string line)
        {
            // A failing command is reported rather than rethrown, and Run still prints the queue
            // and tab state afterwards. A command invoked by reflection throws
            // TargetInvocationException, so InnerException gives the plug-in's own message.
            try
            {
                Execute(line);
            }
            catch (System.Exception e)
            {
                Console.WriteLine((e.InnerException ?? e).Message);
            }
            List<string> queued = Application.DocumentManager.MdiActiveDocument.Queued;
            for (; printed < queued.Count; printed++)
            {
                Console.WriteLine("Queued: " + queued[printed]);
            }
            // With no ribbon yet, or no SHENTU tab in it, only the queued lines are printed.
            RibbonTab tab = FindTab();
            if (tab == null)
            {
                return;
            }
            List<string> shown = new List<string>();
            RibbonItem current = null;
            foreach (RibbonPanel panel in tab.Panels)
            {
                // The selector panel is reported by its split button's Current item, not as a tool
                // panel.
                if (panel.Source.Id == "RBNU_0862")
                {
                    current = ((RibbonSplitButton)panel.Source.Items[0]).Current;
                }
                else if (panel.IsVisible)
                {
                    shown.Add(panel.Source.Id);
                }
            }
            // For example, right after RIBBON with no plug-in loaded, this prints "SHENTU tab:
            // visible False, active False; tool panels shown: RBNU_1179; selector: none".
            Console.WriteLine("SHENTU tab: visible " + tab.IsVisible + ", active " + tab.IsActive
                + "; tool panels shown: " + string.Join(" ", shown) + "; selector: " + (current == null ? "none" : current.Id));
        }

        /// <summary>
        /// Calls Terminate on each loaded application, as AutoCAD does when it closes.
        /// </summary>
        public static void Stop()
        {
            foreach (IExtensionApplication application in applications)
            {
                application.Terminate();
            }
        }

        /// <summary>
        /// The host's own commands are matched after ToUpperInvariant, so they ignore case. Any
        /// other line is looked up in commands, so plug-in commands work only after NETLOAD.
        /// </summary>
        private static void Execute(string line)
        {
            AcadMenuGroups groups = (AcadMenuGroups)Application.MenuGroups;
            switch (line.ToUpperInvariant())
            {
                // An empty line does nothing, but Run still prints the state.
                case "":
                    return;
                case "NETLOAD":
                    // The plug-in's DLL is expected in the host executable's own folder.
                    NetLoad(Path.Combine(AppContext.BaseDirectory, "PanelSwitch.dll"));
                    return;
                case "RIBBON":
                    // Only the first RIBBON builds the palette set, and it adds the SHENTU tab
                    // only while a SHENTU group is loaded. SetRibbonPaletteSet runs after the tab
                    // is added, so RibbonPaletteSetCreated handlers already find it. A later
                    // RIBBON only shows the palette set again; Visible raises VisibleChanged only
                    // when it actually changes.
                    if (RibbonServices.RibbonPaletteSet == null)
                    {
                        RibbonPaletteSet paletteSet = new RibbonPaletteSet();
                        if (groups.Exists(IsShenTu))
                        {
                            paletteSet.RibbonControl.Tabs.Add(BuildShenTuTab());
                        }
                        RibbonServices.SetRibbonPaletteSet(paletteSet);
                    }
                    RibbonServices.RibbonPaletteSet.Visible = true;
                    return;
                case "RIBBONCLOSE":
                    // RIBBONCLOSE hides the palette set but keeps it and its tab; before any
                    // RIBBON it does nothing.
                    if (RibbonServices.RibbonPaletteSet != null)
                    {
                        RibbonServices.RibbonPaletteSet.Visible = false;
                    }
                    return;
                case "CUIUNLOAD":
                    // The group and the tab are removed, but the palette set stays, so a later
                    // RIBBON does not rebuild the tab.
                    groups.RemoveAll(IsShenTu);
                    RibbonTab tab = FindTab();
                    if (tab != null)
                    {
                        RibbonServices.RibbonPaletteSet.RibbonControl.Tabs.Remove(tab);
                    }
                    return;
            }
            MethodInfo command;
            if (!commands.TryGetValue(line, out command))
            {
                Console.WriteLine("Unknown command \"" + line + "\".");
                return;
            }
            // An instance command gets a fresh object from the type's parameterless constructor on
            // every call; a static one is invoked with no target. No arguments are passed in
            // either case.
            command.Invoke(command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType), null);
        }

        /// <summary>
        /// Creates and initializes each IExtensionApplication in the assembly, and registers each
        /// [CommandMethod] method under its name.
        /// </summary>
        private static void NetLoad(string path)
        {
            // For each type, its public command methods are registered first, and only then is the
            // type created and initialized if it is an IExtensionApplication. Initialize therefore
            // runs before commands of later types are registered. A second NETLOAD creates and
            // initializes the applications again.
            foreach (Type type in Assembly.LoadFrom(path).GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute attribute = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (attribute != null)
                    {
                        commands[attribute.GlobalName] = method;
                    }
                }
                if (typeof(IExtensionApplication).IsAssignableFrom(type))
                {
                    IExtensionApplication application = (IExtensionApplication)Activator.CreateInstance(type);
                    applications.Add(application);
                    application.Initialize();
                }
            }
        }

        /// <summary>
        /// The SHENTU tab as AutoCAD builds it from ShenTu.cuix: the selector panel, whose split
        /// button holds one item a tool panel, then the four tool panels, only the first shown.
        /// </summary>
        private static RibbonTab BuildShenTuTab()
        {
            // This Id must match the one FindTab searches for. The tab's IsVisible and IsActive
            // are left false.
            RibbonTab tab = new RibbonTab { Id = "SHENTU.RBNU_0001" };
            RibbonSplitButton selector = new RibbonSplitButton();
            // The selector items are in the same order as the tool panels added below: MMU_0042
            // pairs with RBNU_1179, MMU_0043 with RBNU_0909, MMU_0044 with RBNU_1126 and MMU_0045
            // with RBNU_1152. Current is left null.
            foreach (string id in new[] { "MMU_0042", "MMU_0043", "MMU_0044", "MMU_0045" })
            {
                selector.Items.Add(new RibbonItem { Id = id });
            }
            RibbonPanelSource source = new RibbonPanelSource { Id = "RBNU_0862" };
            source.Items.Add(selector);
            tab.Panels.Add(new RibbonPanel { Source = source, IsVisible = true });
            foreach (string id in new[] { "RBNU_1179", "RBNU_0909", "RBNU_1126", "RBNU_1152" })
            {
                tab.Panels.Add(new RibbonPanel { Source = new RibbonPanelSource { Id = id }, IsVisible = id == "RBNU_1179" });
            }
            return tab;
        }

        // Menu group names are matched whatever their case, as AutoCAD does.
        private static bool IsShenTu(AcadMenuGroup group)
        {
            return string.Equals(group.Name, "SHENTU", StringComparison.OrdinalIgnoreCase);
        }

        private static RibbonTab FindTab()
        {
            // This returns null both before the first RIBBON and after CUIUNLOAD removed the tab;
            // Run and CUIUNLOAD rely on that.
            if (RibbonServices.RibbonPaletteSet == null)
            {
                return null;
            }
            return RibbonServices.RibbonPaletteSet.RibbonControl.Tabs.Find(t => t.Id == "SHENTU.RBNU_0001");
        }
    }
}
