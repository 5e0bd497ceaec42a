using System;

namespace ECMCommander.ComServer
{
  /// <summary>
  /// Describes feature that is not supported
  /// </summary>
  public class NotSupportedAttribute : Attribute
  {
    /// <summary>
    /// Ctor
    /// </summary>
    public NotSupportedAttribute()
    {
    }
  }
}
