/*
 * Declares the contract for external document data: a document type and ID plus a collection of
 * named, typed string keys that can be reached by position or by name. It also defines enums for a
 * call mode and for the information included in an export.
 */
using System;
using System.Collections.Generic;

namespace ECMCommander
{
  public interface IExternalDocData
  {
    string DocumentType { get; set; }
    string DocumentID { get; set; }
    IExternalDocKeyCollection KeyData { get; }
  }

  public interface IExternalDocKeyCollection : System.Collections.ICollection
  {
    void Add(IExternalDocKey docKey);
    IExternalDocKey this[int index] { get; }
    IExternalDocKey this[string name] { get; }
    void Remove(IExternalDocKey docKey);
  }

  public interface IExternalDocKey
  {
    string Name { get; set; }
    string Type { get; set; }
    string Value { get;  set; }
  }

  /// <summary>
  /// The members are declared out of numeric order, so code relying on these values must use the
  /// numbers, not the declaration order.
  /// </summary>
  public enum DLLCallMode
  {
    Auto = 0,
    RunDLL = 2,
    Direct = 1,
    UseOutlook = 3
  }

  [Flags]
  public enum ExportInformation
  {
    None = 0,
    Base = 0x1,
    ActivityReminder = 0x2,
    StickyNotes = 0x4,
    Workflow = 0x8,
    DocHistory = 0x10,
    Report = 0x20,
    /// <summary>
    /// The members are distinct bits, so adding them equals OR-ing them: 1+2+4+8+16+32 = 0x3F.
    /// </summary>
    All = Base + ActivityReminder + StickyNotes + Workflow + DocHistory + Report
  }
}
