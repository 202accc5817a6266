// Namespaces that GlobalState.cs and IFileGatherer.cs import but use nothing from; declared here
// so that their using lines resolve.
namespace JALREVAN.WsJalrevanG10.WcfService
{
}

namespace JALREVAN.WsJalrevanG10.Timers
{
}

namespace JALREVAN.Common.FileSys
{
}

namespace JALREVAN.Common.Xml
{
}
