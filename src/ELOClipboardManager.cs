using System;
using System.ComponentModel;
using System.Linq;

namespace ECMCommander
{
    /// <summary>
    /// Ein Eintrag der Ablage (Klemmbrett): ein Repository-Objekt ueber seine ID oder GUID.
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
    /// Die Ablage der Sitzung: Repository-Objekte, die der Benutzer dort gesammelt hat.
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
