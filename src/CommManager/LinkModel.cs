// Nothing in the program yet calls a member of the link or of the protocol, so they hold none.
namespace CommManager.CusCls
{
    public interface IMPTI { }

    public class LinkModel
    {
        public IMPTI MPTI { get; set; }
    }
}

namespace CommManager.CusCls.LXC7xxxModbus
{
    public class HostCmdNSC { }
    public class SlaveCmdNSC { }
    public class MPTINSC<THostCmd, TSlaveCmd> : IMPTI { }
}
