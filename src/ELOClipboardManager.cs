using System;
using System.ComponentModel;
using System.Linq;

namespace ECMCommander
{
    /// <summary>
    /// An entry of the clipboard: a repository object by its ID or GUID.
    /// </summary>
    public class ELOClipboardEntry
    {
        public ELOClipboardEntry(string objectId)
        {
            ObjectID = objectId;
        }

        public string ObjectID { get; private set; }

        public override string ToString()
        {
            return ObjectID;
        }
    }

    /// <summary>
    /// The clipboard of the session: repository objects the user has collected there.
    /// </summary>
    public class ELOClipboardManager : BindingList<ELOClipboardEntry>
    {
        private static readonly ELOClipboardManager m_current = new ELOClipboardManager();

        public static ELOClipboardManager GetCurrent()
        {
            return m_current;
        }

        public bool ContainsObjectID(string objectId)
        {
            return this.Any(e => string.Equals(e.ObjectID, objectId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
