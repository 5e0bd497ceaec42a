/*
 * Declares the shared enums of the COM server layer and two COM interface imports. ELOScriptEvents
 * pairs each event with a script event key through StringValue. ELOObjectStackTrace uses bit
 * values that can be combined, while ELOObjectStackType and ELOObjectLineDetail are plain
 * sequential enums. IClassFactory and IUnknown redeclare the standard COM interfaces by their
 * well-known IIDs, so managed code can call them on raw interface pointers.
 */
using System;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Defines;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using log4net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ECMCommander.ComServer
{
  public enum ELOScriptEvents
  {
    /// <summary>
    /// The StringValue attribute carries the event key string; the numeric values run from 0 to 31
    /// without gaps, 32 events in all.
    /// </summary>
    [StringValue("sEonTimer")]                  OnTimerEvent = 0,
    [StringValue("sEbeforeCollectPBox")]        BeforeCollectPostbox = 1,
    [StringValue("sEafterCollectPBox")]         AfterCollectPostbox = 2,
    [StringValue("sEbeforeCollectWv")]          BeforeCollectTasks = 3,
    [StringValue("sEafterCollectWv")]           AfterCollectTasks = 4,
    [StringValue("sEafterScan")]                AfterScan = 5,
    [StringValue("sEafterBarcode")]             AfterBarcodeRecognition = 6,
    [StringValue("sEafterOCR")]                 AfterOCR = 7,
    [StringValue("sEafterSearch")]              AfterSearch = 8,
    [StringValue("sEafterChangeArcDepth")]      AfterArcLevelChange = 9,
    [StringValue("sEonReworkBarcode")]          ReworkBarcode = 10,
    [StringValue("sEafterMovePBox")]            AfterPostboxMove = 11,
    [StringValue("sEonClickEntry")]             OnEntryClick = 12,
    [StringValue("sEonWorkWv")]                 OnKeywordingEdit = 13,
    [StringValue("sEbeforeMovePBox")]           BeforePostboxMove = 14,
    [StringValue("sEonEnterArc")]               OnEnterArchive = 15,
    [StringValue("sEonLeaveArc")]               OnLeaveArchive = 16,
    [StringValue("sEonLoadSaveUser")]           OnLoadSaveUser = 17,
    [StringValue("sEafterInsertNewDoc")]        AfterInsertNewDocument = 18,
    [StringValue("sEafterSaveWv")]              AfterSaveReminder = 19,
    [StringValue("sEbeforeDeleteWv")]           BeforeDeleteReminder = 20,
    [StringValue("sEbeforeExImportEntry")]      BeforeImportExportEntry = 21,
    [StringValue("sEbeforeShowDoc")]            BeforeShowDocument = 22,
    [StringValue("sEonCheckInOutDoc")]          BeforeCheckInOutDoc = 23,
    [StringValue("sEeditNote")]                 OnEditNote = 24,
    [StringValue("sEinsertRef")]                OnInsertReference = 25,
    [StringValue("sEcollectList")]              BeforeCollectList = 26,
    [StringValue("sEreadwriteActivity")]        OnReadWriteActivity = 27,
    [StringValue("sEviewerExport")]             OnViewerExport = 28,
    [StringValue("sEbeforeSearch")]             BeforeSearch = 29,
    [StringValue("sEbatchStore")]               OnBatchStore = 30,
    [StringValue("sEhtmlView")]                 BeforeHTMLPreview = 31
  }

  /// <summary>
  /// Every value except None is a distinct single bit, so callers can OR them to select several
  /// parts at once, for example ShortName | Keys gives 0x09.
  /// </summary>
  public enum ELOObjectStackTrace
  {
    None = 0x00,
    ShortName = 0x01,
    Memo = 0x02,
    DocMask = 0x04,
    Keys = 0x08,
    Type = 0x10,
    InsertDate = 0x20,
    ExternalDate = 0x40,
    AclItems = 0x80
  }

  public enum ELOObjectStackType
  {
    None,
    RepNode,
    DocMask
  }

  public enum ELOObjectLineDetail
  {
    Name, 
    Caption,
    Min,
    Max,
    Type,
    Flags
  };

  [ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  interface IClassFactory
  {
    /// <summary>
    /// PreserveSig returns the HRESULT as an int instead of turning failures into exceptions;
    /// ppvObject receives a raw pointer that, by COM rules, the caller must Release.
    /// </summary>
    [PreserveSig]
    int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

    [PreserveSig]
    int LockServer(bool fLock);
  }

  [ComImport, Guid("00000000-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(false)]
  public interface IUnknown
  {
    /// <summary>
    /// Without PreserveSig, a failing HRESULT surfaces as an exception and the interface pointer
    /// comes back as the return value.
    /// </summary>
    IntPtr QueryInterface(ref Guid riid);

    /// <summary>
    /// AddRef and Release return the new reference count and keep the raw HRESULT-free signature.
    /// </summary>
    [PreserveSig]
    uint AddRef();

    [PreserveSig]
    uint Release();
  }
}
