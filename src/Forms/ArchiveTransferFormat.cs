namespace ECMCommander.Forms
{
  /// <summary>
  /// Format of an archive transfer
  /// </summary>
  public enum ArchiveTransferFormat
  {
    /// <summary>
    /// Numeric values may be stored by callers, so existing numbers must stay fixed.
    /// </summary>
    ECMCommander = 0,
    ELOLegacy = 1
  }
}
