/*
 * Forwards each integer that a subscribed observable publishes to the Updater delegate. Completion
 * is forwarded as 0, and errors are only traced.
 */
using System;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Workloads.Common.Objects
{
   public class TaskManagerObserver : IObserver<int>
   {
      #region private members
      private IDisposable _unsubscriber;
#endregion

      #region public properties and delegates
      public Action<Int32> Updater { get; set; }
      #endregion

      #region ctor and dtor
      public TaskManagerObserver()
      {

      }
      #endregion ctor and dtor

      #region subscribing and observable interfaces
      /// <summary>
      /// A null provider is ignored, and any earlier subscription token is kept.
      /// </summary>
      public virtual void Subscribe(IObservable<Int32> provider)
      {
         if (provider != null)
            _unsubscriber = provider.Subscribe(this);
      }

      public virtual void Unsubscribe()
      {
         _unsubscriber.Dispose();
      }
      #endregion

      #region IObserver methods

      public void OnNext(int value)
      {
         if(Updater != null)
            Updater(value);
      }

      /// <summary>
      /// Completion is reported to Updater as the value 0.
      /// </summary>
      public void OnCompleted()
      {
         if (Updater != null)
            Updater(0);
      }

      public void OnError(Exception error)
      {
         Tm.TraceException(Tm.TraceFm, error);
      }
      #endregion IObserver methods
   }
}
