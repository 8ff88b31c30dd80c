using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// Holds an async method's state machine once it first suspends; Run resumes it.
    /// </summary>
    public class MoveNextRunner<T> where T : IAsyncStateMachine
    {
        public T StateMachine;

        public void Run()
        {
            this.StateMachine.MoveNext();
        }
    }
}
