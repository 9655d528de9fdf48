/*
 * Provides AutoCAD commands that load the customization file, bring its ribbon tab forward and
 * choose which of four content panels on that tab is shown. The load and unload helpers queue LISP
 * strings on the active document, so they take effect only after the calling command returns.
 * activeshentu loads the file when its menu group is absent, then looks up the tab by ID. The four
 * switch2 commands each pass a panel ID and its paired selector item ID to switchpanel, which
 * hides the other three panels and sets the split button to the same choice.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Interop;
using Autodesk.Windows;


namespace panelswitch
{
    public class PanelSwitch
    {
        /// <summary>
        /// GROUP_NAME is matched against loaded menu groups and passed to CUIUNLOAD, while
        /// CUIX_NAME is the file passed to CUILOAD.
        /// </summary>
        public const String GROUP_NAME = "SHENTU";
        public const String CUIX_NAME = "ShenTu.cuix";
        //panel tab 
        public const String SHENTU_TAB_ID = "SHENTU.RBNU_0001";
        //panel panel ID
        public const String PANAL_ID_BEAM = "RBNU_1179";
        public const String PANAL_ID_BOARD = "RBNU_0909";
        public const String PANAL_ID_COLUMN = "RBNU_1126";
        public const String PANAL_ID_WALL = "RBNU_1152";
        public const String PANAL_ID_SWITCH = "RBNU_0862";

        //switch panel id
        public const String PANAL_SWITCH_ID_BEAM = "MMU_0042";
        /// <summary>
        /// Each selector item pairs with the content panel ID of the same suffix above, and
        /// switchpanel and FindSwitchItem both depend on that pairing.
        /// </summary>
        public const String PANAL_SWITCH_ID_BOARD = "MMU_0043";
        public const String PANAL_SWITCH_ID_COLUMN = "MMU_0044";
        public const String PANAL_SWITCH_ID_WALL = "MMU_0045";
        

        public static void LoadMyCui()
        {
            // CMDECHO is read before being set to 0 so the queued string can restore it after
            // CUILOAD; a value of 1 makes the string end with (setvar "CMDECHO" 1).
            var originalValue = Application.GetSystemVariable("CMDECHO");
            Application.SetSystemVariable("CMDECHO", 0);
            string sendstring = "(command \"_.CUILOAD\" \"" + CUIX_NAME + "\")(setvar \"CMDECHO\" " + originalValue + ")(princ) ";
            // The string is only queued, so the file is not loaded yet when this returns; the
            // false arguments leave the document unactivated and the string unechoed.
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(sendstring, false, false, false);
        }

        public static void UnloadMyCui()
        {
            var originalValue = Application.GetSystemVariable("CMDECHO");
            Application.SetSystemVariable("CMDECHO", 0);
            string sendstring = "(command \"_.CUIUNLOAD\" \"" + GROUP_NAME + "\")(setvar \"CMDECHO\" " + originalValue + ")(princ) ";
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(sendstring, false, false, false);
        }
        

        [CommandMethod("activeshentu")]
        public void activeshentu()
        {
            // Group names are compared ignoring case, so a group registered as shentu also counts
            // as loaded.
            AcadMenuGroups mgroups = (AcadMenuGroups)Application.MenuGroups;

            //查找加载的组中是否有SHENTU组
            bool bHave = false;
            foreach (AcadMenuGroup mgroup in mgroups)
            {
                if (mgroup.Name.Equals(GROUP_NAME, StringComparison.CurrentCultureIgnoreCase))
                {
                    bHave = true;
                    break;
                }
            }

            if (!bHave)
            {
                //需要加载
                LoadMyCui();
                
            }

            // The palette set is null until the ribbon has been created, so there is no tab to show yet.
            if(RibbonServices.RibbonPaletteSet == null)
            {
                return;
            }

            bool bSetCreate = false;
            foreach (RibbonTab tab in RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
            {
                //创建桌面
                if (tab.Id == SHENTU_TAB_ID)
                {
                    bSetCreate = true;
                    tab.IsVisible = true;
                    tab.IsActive = true;
                    break;
                }

            }

            // Only a group that was loaded already is reloaded. The unload and load are only queued,
            // so this second search normally runs before they take effect and can still miss the tab.
            if(bHave && !bSetCreate)
            {
                //需要重新卸载加载，防止第一次选项板没有隐藏
                UnloadMyCui();
                // Both strings go onto the same queue, so the unload runs before the load of the
                // same file.
                LoadMyCui();

                foreach (RibbonTab tab in RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
                {
                    //创建桌面
                    if (tab.Id == SHENTU_TAB_ID)
                    {
                        bSetCreate = true;
                        tab.IsVisible = true;
                        tab.IsActive = true;
                        break;
                    }
                }
            }
        }

        [CommandMethod("switch2beam")]
        public void switch2beam()
        {
            // For switch2beam the panel to show is RBNU_1179 and the selector item to make current
            // is MMU_0042; the other three commands follow the same pattern.
            switchpanel(PanelSwitch.PANAL_ID_BEAM, PanelSwitch.PANAL_SWITCH_ID_BEAM);
        }

        [CommandMethod("switch2board")]
        public void switch2board()
        {
            switchpanel(PanelSwitch.PANAL_ID_BOARD, PanelSwitch.PANAL_SWITCH_ID_BOARD);
        }

        [CommandMethod("switch2column")]
        public void switch2column()
        {
            switchpanel(PanelSwitch.PANAL_ID_COLUMN, PanelSwitch.PANAL_SWITCH_ID_COLUMN);
        }

        [CommandMethod("switch2wall")]
        public void switch2wall()
        {
            switchpanel(PanelSwitch.PANAL_ID_WALL, PanelSwitch.PANAL_SWITCH_ID_WALL);
        }

        //切换选项板
        private void switchpanel(string cur_panel_id, string cur_Btn_id)
        {
            if(RibbonServices.RibbonPaletteSet == null)
            {
                return;
            }

            foreach (RibbonTab tab in RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
            {
                //创建桌面
                if (tab.Id == SHENTU_TAB_ID)
                {
                    foreach (RibbonPanel panel in tab.Panels)
                    {
                        RibbonPanelSource source = panel.Source;
                        string id = source.Id;
                        if(id == PanelSwitch.PANAL_ID_SWITCH)
                        {
                            // The switch panel's first item must be a RibbonSplitButton or the
                            // cast throws InvalidCastException; if no item Id matches, Current is
                            // left unchanged.
                            RibbonSplitButton SplitBtn = (RibbonSplitButton)source.Items[0];
                            foreach(RibbonItem item in SplitBtn.Items)
                            {
                                if(item.Id == cur_Btn_id)
                                {
                                    SplitBtn.Current = item;
                                    break;
                                }
                            }
                        }
                        else if (id == PanelSwitch.PANAL_ID_BEAM || 
                            id == PanelSwitch.PANAL_ID_BOARD || 
                            id == PanelSwitch.PANAL_ID_COLUMN || 
                            id == PanelSwitch.PANAL_ID_WALL)
                        {
                            // For switch2column, RBNU_1126 becomes visible and RBNU_1179,
                            // RBNU_0909 and RBNU_1152 are hidden, while panels with any other ID
                            // are left as they are.
                            panel.IsVisible = (id == cur_panel_id);  
                        }
                    }
                    // Only the first tab carrying the ID is processed.
                    break;
                }

            }
        }

    }
}
