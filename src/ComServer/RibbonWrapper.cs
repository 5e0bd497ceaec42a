/*
 * Wraps DevExpress ribbon objects behind the IRibbon, IRibbonTab and IRibbonGroup interfaces. The
 * ribbon wrapper adds and lists pages, each tab wrapper adds and lists groups, and each group
 * wrapper adds plain or check buttons and lists its items. Wrappers hold only a reference to the
 * control they wrap, so property reads and writes go straight to the DevExpress object.
 * Enumerations build new wrapper objects on every call instead of caching them.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using ECMCommander.Interfaces;
using System;
using System.Collections.Generic;

namespace ECMCommander.ComServer
{
  public class RibbonGroupWrapper : IRibbonGroup
  {
    private RibbonPageGroup m_pageGroup = null;
    internal RibbonGroupWrapper(RibbonPageGroup pageGroup)
    {
      m_pageGroup = pageGroup;
    }

    public RibbonPageGroup InnerGroup
    {
      get { return m_pageGroup; }
    }

    public IRibbonButton AddButton()
    {
      // The new item is linked into this group, and both the item and its link are handed to the
      // button wrapper.
      BarButtonItem item = new BarButtonItem();
      BarItemLink l = m_pageGroup.ItemLinks.Add(item);
      return new RibbonButtonWrapper(item, l);
    }

    public IRibbonButton AddCheckButton()
    {
      BarCheckItem item = new BarCheckItem();
      // Shows the check box before the caption text, so the item reads as a toggle inside the
      // group.
      item.CheckBoxVisibility = CheckBoxVisibility.BeforeText;
      BarItemLink l = m_pageGroup.ItemLinks.Add(item);
      return new RibbonButtonWrapper(item, l);
    }

    public string Caption
    {
      get
      {
        return m_pageGroup.Text;
      }
      set
      {
        m_pageGroup.Text = value;
      }
    }

    public string Name
    {
      get
      {
        return m_pageGroup.Name;
      }
      set
      {
        m_pageGroup.Name = value;
      }
    }

    public object Tag
    {
      get
      {
        return m_pageGroup.Tag;
      }
      set
      {
        m_pageGroup.Tag = value;
      }
    }

    public IEnumerable<IRibbonButton> Buttons
    {
      get
      {
        // The array is sized to all item links, but only button and check items are wrapped; slots
        // for any other item kind stay null, so callers walking Buttons must expect null entries.
        IRibbonButton[] list = new IRibbonButton[(int)m_pageGroup.ItemLinks.Count];
        for (int i = 0; i < list.Length; i++)
        {
          BarItemLink itemLink = m_pageGroup.ItemLinks[i];
          BarItem item = m_pageGroup.ItemLinks[i].Item;
          if (item is BarButtonItem || item is BarCheckItem)
            list[i] = new RibbonButtonWrapper(item, itemLink);
        }
        return list;
      }
    }
  }

  public class RibbonTabWrapper : IRibbonTab
  {
    private RibbonPage m_page = null;
    internal RibbonTabWrapper(RibbonPage page)
    {
      m_page = page;
    }

    internal RibbonPage InnerPage
    {
      get { return m_page; }
    }

    public IRibbonGroup AddGroup()
    {
      // Creates a new empty page group and appends it to this page; the returned wrapper refers to
      // that same group.
      RibbonGroupWrapper group = new RibbonGroupWrapper(new RibbonPageGroup());
      m_page.Groups.Add(group.InnerGroup);

      return group;
    }

    public string Caption
    {
      get
      {
        return m_page.Text;
      }
      set
      {
        m_page.Text = value;
      }
    }

    public string Name
    {
      get
      {
        return m_page.Name;
      }
      set
      {
        m_page.Name = value;
      }
    }

    public object Tag
    {
      get
      {
        return m_page.Tag;
      }
      set
      {
        m_page.Tag = value;
      }
    }

    public IEnumerable<IRibbonGroup> Groups
    {
      get 
      {
        IRibbonGroup[] list = new IRibbonGroup[(int)m_page.Groups.Count];
        for (int i = 0; i < list.Length; i++)
          list[i] = new RibbonGroupWrapper(m_page.Groups[i]);
        return list;
      }

    }
  }

  public class RibbonWrapper : IRibbon
  {
    private RibbonControl m_ctl = null;
    internal RibbonWrapper(RibbonControl ctl)
    {
      m_ctl = ctl;
    }

    public IRibbonTab AddTab()
    {
      // Creates a new empty page and appends it to the ribbon; InnerPage exposes that page for the
      // Add call.
      RibbonTabWrapper page = new RibbonTabWrapper(new RibbonPage());
      m_ctl.Pages.Add(page.InnerPage);
      return page;
    }

    public IEnumerable<IRibbonTab> Tabs
    {
      get 
      { 
        // Takes a snapshot of the pages at call time; pages added later are not reflected in an
        // array already returned.
        IRibbonTab[] list = new IRibbonTab[(int)m_ctl.Pages.Count];
        for (int i = 0; i < list.Length; i++)
          list[i] = new RibbonTabWrapper(m_ctl.Pages[i]);
        return list; 
      }
    }

    public IRibbonTab GetSpecialTab(SpecialRibbonTabs tab)
    {
      IRibbonTab retVal = null;
      // Matching uses the page's control Name, not its caption, and ignores case: an enum value
      // named Foo finds a page named tabFoo or TABFOO. It returns null when no page matches.
      string tabName = "tab" + tab.ToString();

      foreach (RibbonPage page in m_ctl.Pages)
      {
        if (String.Compare(page.Name, tabName, true) == 0)
        {
          retVal = new RibbonTabWrapper(page);
          break;
        }
      }
      return retVal;
    }
  }
}
