/*
 * Gives a keywording form access to a Paperless-ngx document folder. It exposes the client, picks
 * the document after the current one, and refreshes a given document.
 */
using Belveza.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Defines;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.ComServer;
using ECMCommander.UI;
using ECMCommander.UI.Preview;
using Belveza.ECM.PaperlessNGX;

namespace ECMCommander.Forms
{
  public interface INGXKeywordingFolderContext
  {
    PaperlessClient Client { get; }
    PaperlessDocument SelectNext(PaperlessDocument currentDocument);
    void RefreshDocument(PaperlessDocument document);
  }
}
