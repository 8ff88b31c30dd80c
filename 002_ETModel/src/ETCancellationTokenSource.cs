using System.Threading;

namespace ETModel
{
    /// <summary>
    /// A cancellation source owned by a component (EtComponentEx.CreateCancelTokenSouce, taken
    /// from the component pool). Disposing it cancels what still waits on its token.
    /// </summary>
    [HideInHierarchy]
    public class ETCancellationTokenSource : EtComponent
    {
        private CancellationTokenSource cancellationTokenSource;

        private CancellationTokenSource Source
        {
            get
            {
                return this.cancellationTokenSource ?? (this.cancellationTokenSource = new CancellationTokenSource());
            }
        }

        public CancellationToken Token => this.Source.Token;

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            CancellationTokenSource source = this.cancellationTokenSource;
            this.cancellationTokenSource = null;
            if (source != null)
            {
                if (!source.IsCancellationRequested)
                {
                    source.Cancel();
                }
                source.Dispose();
            }
            base.Dispose();
        }
    }
}
