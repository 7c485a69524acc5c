/*
 * Runs actions from any thread on the main thread. The constructor records its calling thread as
 * the main one and starts a coroutine. Once per frame, the coroutine moves queued actions to a
 * second list under a lock, then runs them outside the lock. Calls made from the main thread run
 * immediately, and calls from other threads are queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Zenmetor.AsyncOperations.Coroutines;

namespace Zenmetor.AsyncOperations
{
	public class MainThreadCallbackPump : IMainThreadCallbackPump
	{
		private Thread _mainThread = null;
		private IList<Action> _callbacks = new List<Action>();
		private IList<Action> _callbacksInProgress = new List<Action>();

        public MainThreadCallbackPump(ICoroutineStarter host)
        {
           _mainThread = Thread.CurrentThread;

			host.StartCoroutine(CallbackPump());
        }

        private IEnumerator CallbackPump()
		{
			while(true)
			{
				lock(_callbacks)
				{
					for (int i = 0; i < _callbacks.Count; ++i)
					{
						_callbacksInProgress.Add(_callbacks[i]);
					}
					_callbacks.Clear();
				}
				
				for (int i = 0; i < _callbacksInProgress.Count; ++i)
				{
					try{
					_callbacksInProgress[i]();
					}catch(Exception e){
						e.ToString(); //temp no use var to avoid warning. avoid catch clause is empty warning.
					}
				}
				_callbacksInProgress.Clear();
				
				yield return null;
			}
		}

		public void CallOnMainThread (Action callback)
		{
			if(_mainThread == Thread.CurrentThread)
			{
				callback();
			}
			else
			{
				lock(_callbacks)
				{
					if(callback != null)
					    _callbacks.Add(callback);
				}
			}
		}
	}
}
