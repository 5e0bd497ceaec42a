// Stand-in for the constant classes of the Index Server client API (EloixClient.IndexServer):
// the member selectors (…Z/…C), lock modes, access rights and object types.
namespace EloixClient.IndexServer
{
    /// <summary>Selects which members a call returns.</summary>
    public class SordZ
    {
        public long bset;
        public SordZ() { }
        public SordZ(long bset) { this.bset = bset; }
    }

    public class EditInfoZ
    {
        public long bset;
        public EditInfoZ() { }
        public EditInfoZ(long bset) { this.bset = bset; }
    }

    public class DocMaskZ
    {
        public long bset;
        public DocMaskZ(long bset) { this.bset = bset; }
    }

    public class AspectZ
    {
        public long bset;
        public AspectZ(long bset) { this.bset = bset; }
    }

    public class KeywordZ
    {
        public long bset;
        public KeywordZ(long bset) { this.bset = bset; }
    }

    /// <summary>Lock mode of a checkout or checkin.</summary>
    public class LockZ
    {
        public long bset;
        public LockZ(long bset) { this.bset = bset; }
        public bool IsLock => bset == 1;
    }

    public static class LockC
    {
        public static readonly LockZ NO = new LockZ(0);
        public static readonly LockZ YES = new LockZ(1);
    }

    public static class SordC
    {
        /// <summary>Object types below this are folders (levels), from here on documents.</summary>
        public const int LBT_DOCUMENT = 254;
        public const int LBT_ARCHIVE = 1;
        public const int LBT_FOLDER = 2;
        public static readonly SordZ mbOnlyId = new SordZ(1);
        public static readonly SordZ mbAll = new SordZ(-1);
    }

    public static class EditInfoC
    {
        public static readonly EditInfoZ mbSord = new EditInfoZ(1);
        public static readonly EditInfoZ mbAll = new EditInfoZ(-1);
    }

    public static class DocMaskC
    {
        public static readonly DocMaskZ mbAll = new DocMaskZ(-1);
    }

    public static class AspectC
    {
        public static readonly AspectZ mbAll = new AspectZ(-1);
    }

    public static class KeywordC
    {
        public static readonly KeywordZ mbView = new KeywordZ(1);
    }

    /// <summary>Rights of an ACL entry.</summary>
    public static class AccessC
    {
        public const int LUR_READ = 0x01;
        public const int LUR_WRITE = 0x02;
        public const int LUR_DELETE = 0x04;
        public const int LUR_EDIT = 0x08;
        public const int LUR_LIST = 0x10;
        public const int LUR_PERMISSION = 0x20;
        public const int LUR_ALL = 0x3F;
    }

    public static class UserInfoC
    {
        public const int TYPE_USER = 0;
        public const int TYPE_GROUP = 1;
        public const int ID_EVERYONE_GROUP = 9999;
        /// <summary>Flag bit of an administrator.</summary>
        public const int FLAG_ADMIN = 0x01;
    }

    public static class WFNodeC
    {
        public const int TYPE_BEGINNODE = 1;
        public const int TYPE_ENDNODE = 2;
        public const int TYPE_PERSONNODE = 3;
    }
}
