using System;

namespace ECMCommander.ComServer
{
  /// <summary>
  /// Describes feature has partial support
  /// </summary>
  public class PartiallySupportedAttribute : Attribute
  {
    /// <summary>
    /// Holds whatever the constructor or setter gives, including null.
    /// </summary>
    private string m_reason = String.Empty;

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="reason"></param>
    public PartiallySupportedAttribute(string reason)
    {
      m_reason = reason;
    }

    /// <summary>
    /// Gets/Sets reason for partial support
    /// </summary>
    public string Reason
    {
      get { return m_reason; }
      set { m_reason = value; }
    }
  }

}
