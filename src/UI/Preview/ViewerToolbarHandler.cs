/*
 * Builds the preview toolbar in a fixed order and keeps its page controls in step with whichever
 * viewer the site reports as active. The constructor adds the optional host buttons, then the
 * paging group, the zoom and rotate group and the notes toggle, and finally attaches to the
 * current viewer, attaching again on every ActiveViewerControlChanged. attach moves the
 * PageIndexChanged subscription from the old pageable control to the new one. updatePageDisplay
 * then rewrites the spin value, the count caption and the enabled state from that control. A guard
 * flag lets updatePageDisplay set the spin value without its change handler turning that write
 * into a page jump.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Fills the preview toolbar: paging, zoom and rotation act
    /// directly on the host's active preview; print, e-mail, save as and
    /// switching the PDF viewer are reported to the host as ButtonClicked (recognized
    /// by the name ending: print, email, saveas, togglepreview).
    /// </summary>
    public class ViewerToolbarHandler
    {
        private readonly Bar m_bar;
        private readonly IViewerSite m_site;
        private readonly BarEditItem m_pageSpin;
        private readonly RepositoryItemSpinEdit m_pageSpinRepository;
        private readonly BarStaticItem m_pageCount;
        /// <summary>
        /// Holds first, previous, spin, next and last; these are enabled only while the attached
        /// control has more than one page.
        /// </summary>
        private readonly BarItem[] m_pageItems;
        /// <summary>
        /// Holds zoom in, zoom out, 100 % and rotate; only EnableViewerCommands switches these,
        /// page changes leave them alone.
        /// </summary>
        private readonly BarItem[] m_viewerItems;
        private readonly BarButtonItem m_notesButton;
        /// <summary>
        /// The active viewer when it supports paging, otherwise null; every command checks it
        /// before use.
        /// </summary>
        private IPageablePreviewControl m_pageable;
        /// <summary>
        /// True while updatePageDisplay writes the spin value, so pageSpin_EditValueChanged ignores
        /// that write.
        /// </summary>
        private bool m_updatingSpin;

        /// <summary>A button for the host was clicked.</summary>
        public event ItemClickEventHandler ButtonClicked;

        /// <param name="withFileCommands">Offer print, e-mail, save as and PDF viewer.</param>
        public ViewerToolbarHandler(Bar bar, IViewerSite site, bool withFileCommands)
        {
            m_bar = bar;
            m_site = site;

            if (withFileCommands)
            {
                addSiteButton("bbiViewerPrint", "Drucken", false);
                addSiteButton("bbiViewerEmail", "E-Mail", false);
                addSiteButton("bbiViewerSaveAs", "Speichern unter", false);
                BarButtonItem toggle = addSiteButton("bbiViewerTogglePreview", "PDF-Betrachter", false);
                // Check style keeps the button pressed after a click until it is clicked again.
                toggle.ButtonStyle = BarButtonStyle.Check;
                toggle.Hint = "PDF mit dem PDF-Betrachter statt als Seitenbilder anzeigen";
            }

            BarButtonItem first = addButton("bbiViewerFirstPage", "|<", true, (s, e) => goToPage(0));
            // Previous and next step from the current index and leave the range check to goToPage,
            // so on the first page -1 becomes 0 and on the last page the index stays at PageCount
            // - 1.
            BarButtonItem prev = addButton("bbiViewerPrevPage", "<", false, (s, e) => goToPage(m_pageable == null ? 0 : m_pageable.PageIndex - 1));
            // The spin shows 1-based page numbers while PageIndex is 0-based; its range starts as
            // 1..1 and updatePageDisplay widens MaxValue once a control is attached.
            m_pageSpinRepository = new RepositoryItemSpinEdit { IsFloatValue = false, MinValue = 1, MaxValue = 1 };
            m_pageSpin = new BarEditItem(bar.Manager, m_pageSpinRepository) { Name = "beiViewerPage", Caption = "Seite", EditValue = 1, Width = 60 };
            m_pageSpin.EditValueChanged += pageSpin_EditValueChanged;
            m_bar.ItemLinks.Add(m_pageSpin);
            m_pageCount = new BarStaticItem { Name = "bsiViewerPageCount", Caption = "/ 0" };
            m_bar.ItemLinks.Add(m_pageCount);
            BarButtonItem next = addButton("bbiViewerNextPage", ">", false, (s, e) => goToPage(m_pageable == null ? 0 : m_pageable.PageIndex + 1));
            BarButtonItem last = addButton("bbiViewerLastPage", ">|", false, (s, e) => goToPage(m_pageable == null ? 0 : m_pageable.PageCount - 1));
            m_pageItems = new BarItem[] { first, prev, m_pageSpin, next, last };

            m_viewerItems = new BarItem[]
            {
                addButton("bbiViewerZoomIn", "Vergrößern", true, (s, e) => zoom(2)),
                addButton("bbiViewerZoomOut", "Verkleinern", false, (s, e) => zoom(-2)),
                addButton("bbiViewerZoom100", "100 %", false, (s, e) => { if (m_pageable != null) m_pageable.Zoom = 10; }),
                addButton("bbiViewerRotate", "Drehen", false, (s, e) => { if (m_pageable != null) m_pageable.RotatePage(); })
            };

            m_notesButton = addButton("bbiViewerNotes", "Notizen", true, notes_ItemClick);
            m_notesButton.ButtonStyle = BarButtonStyle.Check;
            // The button starts down; notes_ItemClick copies its state to the image control after
            // the check style has toggled it.
            m_notesButton.Down = true;

            // A new active viewer that is not pageable detaches the handler, which then shows "/
            // 0" with the paging items disabled.
            m_site.ActiveViewerControlChanged += (s, e) => attach(m_site.ActiveViewerControl as IPageablePreviewControl);
            // The viewer that is already active raised no change event, so the handler attaches to
            // it here.
            attach(m_site.ActiveViewerControl as IPageablePreviewControl);
        }

        /// <summary>Sets the page display to the first page of the active preview.</summary>
        public void ResetPageSpin()
        {
            // attach returns early when the control is unchanged, so updatePageDisplay is called
            // again to read the current index and count.
            attach(m_site.ActiveViewerControl as IPageablePreviewControl);
            updatePageDisplay();
        }

        /// <summary>Offer or disable the note commands.</summary>
        public void EnableAnnotCommands(bool enabled)
        {
            m_notesButton.Enabled = enabled;
        }

        /// <summary>Offer or disable the commands for paging, zooming and rotating.</summary>
        public void EnableViewerCommands(bool enabled)
        {
            foreach (BarItem item in m_viewerItems)
                item.Enabled = enabled;
            // Paging needs both the flag and more than one page, e.g. a one-page document keeps
            // these items disabled even when enabled is true.
            foreach (BarItem item in m_pageItems)
                item.Enabled = enabled && m_pageable != null && m_pageable.PageCount > 1;
        }

        private BarButtonItem addSiteButton(string name, string caption, bool beginGroup)
        {
            return addButton(name, caption, beginGroup, (s, e) => ButtonClicked?.Invoke(s, e));
        }

        private BarButtonItem addButton(string name, string caption, bool beginGroup, ItemClickEventHandler handler)
        {
            BarButtonItem item = new BarButtonItem(m_bar.Manager, caption) { Name = name };
            item.ItemClick += handler;
            m_bar.ItemLinks.Add(item, beginGroup);
            return item;
        }

        private void attach(IPageablePreviewControl pageable)
        {
            // Attaching the same control again does nothing, which keeps exactly one
            // PageIndexChanged subscription.
            if (m_pageable == pageable)
                return;
            // Unsubscribing the old control stops its page changes from updating this toolbar.
            if (m_pageable != null)
                m_pageable.PageIndexChanged -= pageable_PageIndexChanged;
            m_pageable = pageable;
            if (m_pageable != null)
                m_pageable.PageIndexChanged += pageable_PageIndexChanged;
            updatePageDisplay();
        }

        private void pageable_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            updatePageDisplay();
        }

        private void updatePageDisplay()
        {
            int count = m_pageable != null ? m_pageable.PageCount : 0;
            // Writing EditValue raises EditValueChanged, which without the flag would call
            // goToPage for a value that was only read from the control.
            m_updatingSpin = true;
            try
            {
                // MaxValue is set before EditValue so the new page number fits the new range; with
                // zero pages the range stays 1..1.
                m_pageSpinRepository.MaxValue = Math.Max(1, count);
                // Index 4 is shown as page 5.
                m_pageSpin.EditValue = m_pageable != null ? m_pageable.PageIndex + 1 : 1;
            }
            finally
            {
                m_updatingSpin = false;
            }
            m_pageCount.Caption = "/ " + count;
            // This enables the paging items by page count alone, regardless of what
            // EnableViewerCommands set last.
            foreach (BarItem item in m_pageItems)
                item.Enabled = count > 1;
        }

        private void pageSpin_EditValueChanged(object sender, EventArgs e)
        {
            // Writes made by updatePageDisplay and edits made while no viewer is attached are
            // ignored.
            if (m_updatingSpin || m_pageable == null)
                return;
            int page;
            // The edit value is converted to text and parsed, so any value that is not an integer
            // is ignored; e.g. 5 goes to index 4.
            if (int.TryParse(Convert.ToString(m_pageSpin.EditValue), out page))
                goToPage(page - 1);
        }

        private void goToPage(int index)
        {
            // With zero pages the clamp below would still produce index 0, so the method returns
            // before it.
            if (m_pageable == null || m_pageable.PageCount == 0)
                return;
            // The index is clamped into range, e.g. with 10 pages, 12 becomes 9 and -1 becomes 0.
            m_pageable.PageIndex = Math.Max(0, Math.Min(m_pageable.PageCount - 1, index));
            // The display is refreshed here as well, so the spin shows the clamped page even if
            // the control raises no PageIndexChanged.
            updatePageDisplay();
        }

        private void zoom(int delta)
        {
            // No limit is applied here; any range for Zoom is left to the control.
            if (m_pageable != null)
                m_pageable.Zoom = m_pageable.Zoom + delta;
        }

        private void notes_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only image previews take the notes state; for other viewers the toggle changes only
            // the button.
            PreviewImageControl image = m_site.ActiveViewerControl as PreviewImageControl;
            if (image != null)
                image.ShowNotes = m_notesButton.Down;
        }
    }
}
