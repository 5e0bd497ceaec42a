/*
 * Declares a three-level ribbon contract. A ribbon creates and lists tabs, each tab creates and
 * lists groups, and each group creates and lists plain or check buttons, so callers build the
 * ribbon top-down through the Add methods. GetSpecialTab returns one of the fixed pages named by
 * SpecialRibbonTabs.
 */
using System;
using System.Collections.Generic;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// The fixed pages of the ribbon; a page is named "tab" + name (e.g. tabStart).
    /// </summary>
    public enum SpecialRibbonTabs
    {
        Start,
        Document,
        Archive,
        Postbox,
        Tasks,
        Administration,
        View,
        Search
    }

    public interface IRibbon
    {
        IRibbonTab AddTab();
        IEnumerable<IRibbonTab> Tabs { get; }
        IRibbonTab GetSpecialTab(SpecialRibbonTabs tab);
    }

    public interface IRibbonTab
    {
        IRibbonGroup AddGroup();
        string Caption { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Tag holds any object the caller attaches, at tab, group and button level alike.
        /// </summary>
        object Tag { get; set; }
        IEnumerable<IRibbonGroup> Groups { get; }
    }

    public interface IRibbonGroup
    {
        IRibbonButton AddButton();
        /// <summary>
        /// Returns the same button interface as AddButton; its Checked property carries the toggle
        /// state.
        /// </summary>
        IRibbonButton AddCheckButton();
        string Caption { get; set; }
        string Name { get; set; }
        object Tag { get; set; }
        IEnumerable<IRibbonButton> Buttons { get; }
    }

    public interface IRibbonButton
    {
        bool BeginGroup { get; set; }
        string Caption { get; set; }
        bool Checked { get; set; }
        string Tooltip { get; set; }
        System.Drawing.Image SmallImage { get; set; }
        System.Drawing.Image LargeImage { get; set; }
        bool Visible { get; set; }
        object Tag { get; set; }
        string Name { get; set; }
        event EventHandler ButtonClicked;
        void HookButtonClicked(EventHandler handler);
    }
}
