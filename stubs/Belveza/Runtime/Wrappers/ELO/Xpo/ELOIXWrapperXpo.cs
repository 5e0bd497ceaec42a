// Stand-in for the database-connected repository wrapper (Belveza.Runtime.Wrappers.ELO.Xpo): a
// repository reached by a connection string instead of an Index Server URL. In the stand-in both
// reach the same kind of store, keyed by the connection string.
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using EloixClient.Server;

namespace Belveza.Runtime.Wrappers.ELO.Xpo
{
    public class ELOIXWrapperXpo : ELOIXWrapper
    {
        /// <summary>With openAtOnce the database (the store of the connection string) is opened in the constructor; Login signs in.</summary>
        public ELOIXWrapperXpo(ELOIXConfigXpo config, bool openAtOnce) : base(config)
        {
            if (openAtOnce)
                IXRepository.Open(config.IndexServerURL, true);
        }
    }
}
