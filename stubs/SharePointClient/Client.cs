// Stand-in for the Microsoft.SharePoint.Client (CSOM) types that src uses: a document library
// (List) and a folder in it (Folder). Belveza.Sharepoint fills them from its local store.
namespace Microsoft.SharePoint.Client
{
    /// <summary>A document library.</summary>
    public class List
    {
        public string Title { get; set; }

        public Folder RootFolder { get; set; }
    }

    /// <summary>A folder of a site; the root folder of the site has no parent.</summary>
    public class Folder
    {
        public string Name { get; set; }

        public string ServerRelativeUrl { get; set; }

        public Folder ParentFolder { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
