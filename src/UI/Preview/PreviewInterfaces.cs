using System;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// A preview in the main window: shows the file FileName; Unload releases the file again.
    /// </summary>
    public interface IPreviewControl
    {
        string FileName { get; set; }
        void Unload();
    }

    /// <summary>
    /// A preview with pages (images, PDF).
    /// </summary>
    public interface IPageablePreviewControl : IPreviewControl
    {
        /// <summary>The displayed page, from 0.</summary>
        int PageIndex { get; set; }
        int PageCount { get; }
        /// <summary>Zoom in tenths (10 = 100 %).</summary>
        int Zoom { get; set; }
        /// <summary>Rotates the displayed page by 90 degrees clockwise.</summary>
        void RotatePage();
        event EventHandler<PageIndexChangedEventArgs> PageIndexChanged;
    }

    /// <summary>
    /// A preview in which the file can be edited (only in the checkout folder).
    /// </summary>
    public interface IEditControl
    {
        bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Host of the preview controls (the main window): reports the active preview.
    /// </summary>
    public interface IViewerSite
    {
        IPreviewControl ActiveViewerControl { get; }
        event EventHandler ActiveViewerControlChanged;
    }

    public class PageIndexChangedEventArgs : EventArgs
    {
        public PageIndexChangedEventArgs(int pageIndex, bool isInternal)
        {
            PageIndex = pageIndex;
            IsInternal = isInternal;
        }

        public int PageIndex { get; private set; }

        /// <summary>True if the preview changed the page itself (e.g. by paging with the mouse).</summary>
        public bool IsInternal { get; private set; }
    }
}
