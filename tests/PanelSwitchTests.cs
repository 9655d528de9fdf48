/*
 * Drives the plug-in through the console host without a console: Type restarts the host with Start
 * and runs the given lines, and the helpers read the SHENTU tab back from the palette set. State
 * lists the visible tool panels followed by the selector's current item id, using the tab and
 * selector ids from PanelSwitch. The tests cover loading with and without the menu group and the
 * tab, keeping the selector in step on tab activation and on ribbon show and hide, the switch
 * commands and activeshentu. Because Start clears the queue, each test reads only what it queued
 * itself.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using example;
using Xunit;

namespace panelswitch.Tests
{
    // The stand-in's state is static, so every test is in this one class and they run one after another.
    public class PanelSwitchTests
    {
        private static List<string> Queued
        {
            get { return Application.DocumentManager.MdiActiveDocument.Queued; }
        }

        // Starts the host and runs the typed lines.
        private static void Type(params string[] lines)
        {
            Host.Start();
            foreach (string line in lines)
            {
                Host.Run(line);
            }
        }

        /// <summary>
        /// This assumes RIBBON has run; with no palette set it throws a NullReferenceException.
        /// </summary>
        private static RibbonTab Tab()
        {
            return RibbonServices.RibbonPaletteSet.RibbonControl.Tabs.Find(t => t.Id == PanelSwitch.SHENTU_TAB_ID);
        }

        // Shows only the named tool panel, as a user would without the switch commands.
        private static void ShowOnly(string panelId)
        {
            // No panel Id equals null, so ShowOnly(null) hides every tool panel.
            foreach (RibbonPanel panel in Tab().Panels)
            {
                if (panel.Source.Id != PanelSwitch.PANAL_ID_SWITCH)
                {
                    panel.IsVisible = panel.Source.Id == panelId;
                }
            }
        }

        // The tool panels shown, then the selector's current item.
        private static List<string> State()
        {
            List<string> state = new List<string>();
            foreach (RibbonPanel panel in Tab().Panels)
            {
                if (panel.Source.Id != PanelSwitch.PANAL_ID_SWITCH && panel.IsVisible)
                {
                    state.Add(panel.Source.Id);
                }
            }
            // Panels[0] is the selector panel, because the host builds it first, and its first
            // item is the split button.
            RibbonItem current = ((RibbonSplitButton)Tab().Panels[0].Source.Items[0]).Current;
            state.Add(current == null ? null : current.Id);
            return state;
        }

        [Fact]
        public void LoadWithoutTheGroupQueuesCuiLoad()
        {
            Type("CUIUNLOAD", "NETLOAD");
            // The group was removed before loading, so the plug-in is expected to turn CMDECHO off
            // and queue a CUILOAD whose setvar turns it back on.
            Assert.Equal(0, Application.GetSystemVariable("CMDECHO"));
            Assert.Equal(new[] { "(command \"_.CUILOAD\" \"ShenTu.cuix\")(setvar \"CMDECHO\" 1)(princ) " }, Queued);
        }

        [Fact]
        public void LoadWithTheTabSyncsTheSelectorAndKeepsItInStepOnActivation()
        {
            // The tab exists before the load, so the selector is synced at once: shown panel
            // RBNU_1179 gives MMU_0042. After the user shows RBNU_1126, activating the tab moves
            // the selector to MMU_0044, and nothing is queued.
            Type("RIBBON", "NETLOAD");
            Assert.Equal(new[] { "RBNU_1179", "MMU_0042" }, State());
            ShowOnly("RBNU_1126");
            Tab().IsActive = true;
            Assert.Equal(new[] { "RBNU_1126", "MMU_0044" }, State());
            Assert.Empty(Queued);
        }

        [Fact]
        public void LoadWithTheGroupButNoTabReloadsTheMenu()
        {
            Type("RIBBON");
            // Removing the tab leaves the SHENTU group loaded with no tab, which makes NETLOAD
            // queue a CUIUNLOAD followed by a CUILOAD.
            RibbonServices.RibbonPaletteSet.RibbonControl.Tabs.Clear();
            Host.Run("NETLOAD");
            Assert.Equal(2, Queued.Count);
            Assert.StartsWith("(command \"_.CUIUNLOAD\" \"SHENTU\")", Queued[0]);
            Assert.StartsWith("(command \"_.CUILOAD\" \"ShenTu.cuix\")", Queued[1]);
        }

        [Fact]
        public void RibbonCreatedAfterLoadSyncsOnShowAndHide()
        {
            // Here the ribbon is created after the load. Hiding it with RIBBONCLOSE resyncs the
            // selector to the shown panel RBNU_0909, which gives MMU_0043.
            Type("NETLOAD", "RIBBON");
            Assert.Equal(new[] { "RBNU_1179", "MMU_0042" }, State());
            ShowOnly("RBNU_0909");
            Host.Run("RIBBONCLOSE");
            Assert.Equal(new[] { "RBNU_0909", "MMU_0043" }, State());
        }

        [Fact]
        public void ActiveShenTuShowsAndActivatesTheTab()
        {
            Type("NETLOAD", "RIBBON", "activeshentu");
            Assert.True(Tab().IsVisible && Tab().IsActive);

            // With the group loaded but its tab missing it reloads the menu.
            Type("RIBBON");
            RibbonServices.RibbonPaletteSet.RibbonControl.Tabs.Clear();
            new PanelSwitch().activeshentu();
            Assert.Equal(2, Queued.Count);
            Assert.StartsWith("(command \"_.CUIUNLOAD\"", Queued[0]);
            Assert.StartsWith("(command \"_.CUILOAD\"", Queued[1]);

            // Before the ribbon exists it still loads the menu.
            Type("CUIUNLOAD");
            new PanelSwitch().activeshentu();
            Assert.Single(Queued);
        }

        [Fact]
        public void SwitchCommandsShowOnlyTheirPanelAndSetTheSelector()
        {
            Type("NETLOAD", "RIBBON");
            Host.Run("switch2board");
            Assert.Equal(new[] { "RBNU_0909", "MMU_0043" }, State());
            Host.Run("switch2column");
            Assert.Equal(new[] { "RBNU_1126", "MMU_0044" }, State());
            Host.Run("switch2wall");
            Assert.Equal(new[] { "RBNU_1152", "MMU_0045" }, State());
            Host.Run("switch2beam");
            Assert.Equal(new[] { "RBNU_1179", "MMU_0042" }, State());
        }

        [Fact]
        public void SwitchBeforeTheRibbonExistsThrowsNothing()
        {
            // Only Start runs, so no ribbon exists; the test passes if switch2wall throws nothing.
            Type();
            new PanelSwitch().switch2wall();
        }

        [Fact]
        public void GroupNameMatchesWhateverItsCase()
        {
            Host.Start();
            ((AcadMenuGroups)Application.MenuGroups)[0].Name = "ShenTu";
            Host.Run("RIBBON");
            Host.Run("NETLOAD");
            Host.Run("activeshentu");
            Assert.Empty(Queued);
        }

        [Fact]
        public void WithNoToolPanelShownTheSelectorKeepsItsItem()
        {
            Type("NETLOAD", "RIBBON");
            // With every tool panel hidden before RIBBONCLOSE, State holds only the selector,
            // which keeps MMU_0042 from the sync done when the ribbon was created.
            ShowOnly(null);
            Host.Run("RIBBONCLOSE");
            Assert.Equal(new[] { "MMU_0042" }, State());
        }
    }
}
