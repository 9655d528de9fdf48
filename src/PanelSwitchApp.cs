/*
 * Runs when the extension is loaded: it makes sure the customization group is loaded and wires
 * ribbon events that keep the tab's split button in step with whichever content panel is visible.
 * When the group is present but its tab is missing, the file is unloaded and loaded again; when
 * the group is absent, it is only loaded. The events chain: palette set creation adds a
 * VisibleChanged handler, that handler re-syncs the selector and attaches an Activated handler to
 * the tab, and each activation re-syncs through FindSwitchItem.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.Windows;

namespace panelswitch{
    public class PanelSwitchApp: IExtensionApplication
    {
        public void Initialize()
        {
            AcadMenuGroups mgroups = (AcadMenuGroups)Application.MenuGroups;

            //查找加载的组中是否有SHENTU组
            bool bHave = false;
            foreach (AcadMenuGroup mgroup in mgroups)
            {
                if (mgroup.Name.Equals(PanelSwitch.GROUP_NAME, StringComparison.CurrentCultureIgnoreCase))
                {
                    bHave = true;
                    break;
                }
            }

            if(bHave)
            {
                //假设组以及被加载，检查选项板是否创建
                try
                {
                    bool bSetCreate = false;
                    // The creation handler is attached before the tab search, so it stays attached
                    // even when that search throws.
                    RibbonServices.RibbonPaletteSetCreated += new System.EventHandler(this.PaletteSetCreated);
                    // If the palette set is null, this access throws NullReferenceException, which
                    // the catch swallows; bHave then stays true and no load is queued.
                    foreach (RibbonTab tab in RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
                    {
                        //创建选项板
                        if (tab.Id == PanelSwitch.SHENTU_TAB_ID)
                        {
                            bSetCreate = true;
                            FindSwitchItem(tab);
                            tab.Activated += new System.EventHandler(this.ShenTuActive);
                            break;
                        }
                    }

                    if(!bSetCreate)
                    {
                        //选项板还没有创建，需要重新加载CUI
                        PanelSwitch.UnloadMyCui();
                        // Clearing bHave sends control into the load below, so the queued unload
                        // is followed by a queued load.
                        bHave = false;
                    }
                }
                catch(System.Exception)
                {
                    //没有主面板
                }
                
            }

            if(!bHave)
            {
                //没有加载CUI，需要加载
                PanelSwitch.LoadMyCui();
                
            }
        }

        public void PaletteSetCreated(System.Object sender, System.EventArgs e)
        {
            //创建完以后增加隐藏显示事件
            RibbonServices.RibbonPaletteSet.VisibleChanged += new System.EventHandler(this.PaletteSetVisibleChanged);
        }

        /// <summary>
        /// Syncs the selector on each show and hide, and keeps one Activated handler on the tab.
        /// </summary>
        public void PaletteSetVisibleChanged(System.Object sender, System.EventArgs e)
        {
            foreach (RibbonTab tab in RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
            {
                //创建选项板
                if (tab.Id == PanelSwitch.SHENTU_TAB_ID)
                {
                    FindSwitchItem(tab);
                    // Delegates compare equal by target and method, so removing a fresh instance
                    // detaches an earlier matching one, if any, before it is added again.
                    tab.Activated -= new System.EventHandler(this.ShenTuActive);
                    tab.Activated += new System.EventHandler(this.ShenTuActive);
                    break;
                }

            }
        }

        public void ShenTuActive(System.Object sender, System.EventArgs e)
        {
            // The sender is the tab the handler was attached to in Initialize or
            // PaletteSetVisibleChanged.
            FindSwitchItem((RibbonTab) sender);
        }

        public void FindSwitchItem(RibbonTab tab)
        {
            // The first pass maps the first visible content panel, in tab order, to its selector
            // item; if none is visible, findid stays null and only an item whose Id is null can
            // match.
            string findid = null;

            foreach (RibbonPanel panel in tab.Panels)
            {
                string id = panel.Source.Id;
                if (id == PanelSwitch.PANAL_ID_BEAM && panel.IsVisible)
                {
                    findid = PanelSwitch.PANAL_SWITCH_ID_BEAM;
                    break;
                }
                else if (id == PanelSwitch.PANAL_ID_BOARD && panel.IsVisible)
                {
                    findid = PanelSwitch.PANAL_SWITCH_ID_BOARD;
                    break;
                }
                else if (id == PanelSwitch.PANAL_ID_COLUMN && panel.IsVisible)
                {
                    findid = PanelSwitch.PANAL_SWITCH_ID_COLUMN;
                    break;
                }
                else if(id == PanelSwitch.PANAL_ID_WALL && panel.IsVisible)
                {
                    findid = PanelSwitch.PANAL_SWITCH_ID_WALL;
                    break;
                }
            }

            foreach (RibbonPanel panel in tab.Panels)
            {
                RibbonPanelSource source = panel.Source;
                string id = source.Id;

                if(id == PanelSwitch.PANAL_ID_SWITCH)
                {
                    // The same precondition as in switchpanel applies: the first item must be a
                    // RibbonSplitButton or the cast throws.
                    RibbonSplitButton SplitBtn = (RibbonSplitButton)source.Items[0];
                    foreach(RibbonItem item in SplitBtn.Items)
                    {
                        if(item.Id == findid)
                        {
                            SplitBtn.Current = item;
                            break;
                        }
                    }
                }
            }
        }

        public void Terminate()
        {

        }
    }
}
