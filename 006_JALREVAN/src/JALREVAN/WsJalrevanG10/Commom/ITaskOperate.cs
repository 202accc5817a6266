/*
 * Exposes a background Task together with its CancellationTokenSource, its token and a
 * ManualResetEvent, plus the Start, Set, Pause and Cancel controls that act on them.
 */
using System.Threading;
using System.Threading.Tasks;
using log4net;
using JALREVAN.WsJalrevanG10.Commom;

namespace JALREVAN.WsJalrevanG10.Commom
{
    public interface ITaskOperate
    {
        Task OperateTask { get; set; }

        CancellationToken TaskToken { get; set; }

        ManualResetEvent ResetEvent { get; set; }

        CancellationTokenSource TokenSource { get; set; }

        void Start();

        void Set();

        void Pause();

        void Cancel();
    }
}
