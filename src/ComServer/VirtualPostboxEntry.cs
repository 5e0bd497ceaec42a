using System.ComponentModel;

namespace ECMCommander.ComServer
{
  /// <summary>
  /// Entry of a virtual postbox
  /// </summary>
  public class VirtualPostboxEntry
  {
    public string FileName { get; set; }
    public string Name { get; set; }
    public bool Selected { get; set; }

    /// <summary>
    /// Display text in bound lists is the file name, not Name.
    /// </summary>
    public override string ToString()
    {
      return FileName;
    }
  }

  /// <summary>
  /// Bindable list of virtual postbox entries
  /// </summary>
  public class VirtualPostboxEntryCollection : BindingList<VirtualPostboxEntry>
  {
  }
}
