/*
 * Builder that lets async methods return ETTask. Start runs the state machine at once. Only a
 * method that really suspends makes the first AwaitOnCompleted or AwaitUnsafeOnCompleted create
 * the completion source and one cached resume delegate; later awaits reuse both. SetResult,
 * SetException and the Task getter share the tcs and moveNext fields, so a method that finishes
 * without suspending hands back ETTask.CompletedTask and allocates nothing.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;

namespace ETModel
{
	public struct AsyncETTaskMethodBuilder
	{
		private ETTaskCompletionSource tcs;
		private Action moveNext;

		[DebuggerHidden]
		public static AsyncETTaskMethodBuilder Create()
		{
			return new AsyncETTaskMethodBuilder();
		}

		[DebuggerHidden]
		public ETTask Task
		{
			get
			{
				// A source made earlier by an await or by SetException wins, so a faulted or
				// pending task is never replaced.
				if (this.tcs != null)
				{
					return this.tcs.Task;
				}
				// No moveNext means the method never suspended, so it finished synchronously.
				if (this.moveNext == null)
				{
					return ETTask.CompletedTask;
				}
				this.tcs = new ETTaskCompletionSource();
				return this.tcs.Task;
			}
		}

		[DebuggerHidden]
		public void SetException(Exception exception)
		{
			// A method that throws before its first await has no source yet, so one is made here
			// to carry the fault.
			if (this.tcs == null)
			{
				this.tcs = new ETTaskCompletionSource();
			}
			// OperationCanceledException ends the task as cancelled rather than faulted.
			if (exception is OperationCanceledException ex)
			{
				this.tcs.TrySetCanceled(ex);
				return;
			}
			this.tcs.TrySetException(exception);
		}

		[DebuggerHidden]
		public void SetResult()
		{
			// With no moveNext the method completed synchronously and the Task getter already
			// yields CompletedTask, so nothing is set.
			if (this.moveNext != null)
			{
				if (this.tcs == null)
				{
					this.tcs = new ETTaskCompletionSource();
				}
				this.tcs.TrySetResult();
			}
		}

		[DebuggerHidden]
		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion
			where TStateMachine : IAsyncStateMachine
		{
			// Only the first await builds the runner; later awaits pass the same delegate again.
			if (this.moveNext == null)
			{
				if (this.tcs == null)
				{
					this.tcs = new ETTaskCompletionSource();
				}
				MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
				this.moveNext = moveNextRunner.Run;
				moveNextRunner.StateMachine = stateMachine;
			}
			awaiter.OnCompleted(this.moveNext);
		}

		[DebuggerHidden]
		[SecuritySafeCritical]
		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion
			where TStateMachine : IAsyncStateMachine
		{
			if (this.moveNext == null)
			{
				if (this.tcs == null)
				{
					this.tcs = new ETTaskCompletionSource();
				}
				MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
				this.moveNext = moveNextRunner.Run;
				moveNextRunner.StateMachine = stateMachine;
			}
			awaiter.UnsafeOnCompleted(this.moveNext);
		}

		[DebuggerHidden]
		public void Start<TStateMachine>(ref TStateMachine stateMachine)
			where TStateMachine : IAsyncStateMachine
		{
			stateMachine.MoveNext();
		}

		[DebuggerHidden]
		public void SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}
	}
}
