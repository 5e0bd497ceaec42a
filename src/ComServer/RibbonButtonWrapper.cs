/*
 * Adapts a DevExpress bar item and one of its links to the IRibbonButton interface. Caption, hint,
 * images, visibility, tag and name act on the BarItem, while BeginGroup acts on the link, where
 * DevExpress keeps group separators. Clicks reach callers through the single handler set by
 * HookButtonClicked.
 */
using DevExpress.XtraBars;
using ECMCommander.Interfaces;
using System;

#nullable disable
namespace ECMCommander.ComServer
{
  public class RibbonButtonWrapper : IRibbonButton
  {
    private BarItem m_button = null;
    private EventHandler m_eventHandler = null;
    private BarItemLink m_itemLink = null;

    internal RibbonButtonWrapper(BarItem bbi, BarItemLink bil)
    {
      this.m_button = bbi;
      this.m_itemLink = bil;
    }

    public bool BeginGroup
    {
      get => this.m_itemLink.BeginGroup;
      set => this.m_itemLink.BeginGroup = value;
    }

    public string Caption
    {
      get => this.m_button.Caption;
      set => this.m_button.Caption = value;
    }

    public bool Checked
    {
      get
      {
        // Only a BarCheckItem carries a checked state; other item types read as unchecked and
        // ignore writes.
        return this.m_button is BarCheckItem && ((BarCheckItem) this.m_button).Checked;
      }
      set
      {
        if (!(this.m_button is BarCheckItem))
          return;
        ((BarCheckItem) this.m_button).Checked = value;
      }
    }

    public string Tooltip
    {
      get => this.m_button.Hint;
      set => this.m_button.Hint = value;
    }

    public System.Drawing.Image SmallImage
    {
      get => this.m_button.Glyph;
      set => this.m_button.Glyph = value;
    }

    public System.Drawing.Image LargeImage
    {
      get => this.m_button.LargeGlyph;
      set => this.m_button.LargeGlyph = value;
    }

    public bool Visible
    {
      // Any visibility other than Always, such as OnlyInCustomizing, reads as not visible; writing
      // false sets Never.
      get => this.m_button.Visibility == BarItemVisibility.Always;
      set
      {
        this.m_button.Visibility = value ? BarItemVisibility.Always : BarItemVisibility.Never;
      }
    }

    public object Tag
    {
      get => this.m_button.Tag;
      set => this.m_button.Tag = value;
    }

    public string Name
    {
      get => this.m_button.Name;
      set => this.m_button.Name = value;
    }

    public event EventHandler ButtonClicked;

    /// <summary>
    /// Keeps only the latest handler. Removing before adding leaves exactly one ItemClick
    /// subscription per wrapper, so repeated calls never make one click invoke the handler twice.
    /// </summary>
    public void HookButtonClicked(EventHandler handler)
    {
      this.m_eventHandler = handler;
      this.m_button.ItemClick -= new ItemClickEventHandler(this.m_button_ItemClick);
      this.m_button.ItemClick += new ItemClickEventHandler(this.m_button_ItemClick);
    }

    private void m_button_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (this.m_eventHandler == null)
        return;
      // Passes the wrapper, not the bar item, as sender, along with the original
      // ItemClickEventArgs.
      this.m_eventHandler(this, e);
    }
  }
}
