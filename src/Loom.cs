/*
 * Lets other threads hand actions to the per-frame Update loop. In puts an action on an immediate
 * list, or on a timed list with a due time taken from curTime when the delay is nonzero, and
 * Update runs both lists each frame. RunAsync runs work on the thread pool, sleeping while
 * maxThreads items are running. RunAction lowers that count even when the work throws.
 */
using System.Threading;
using System.Collections.Generic;
using System;
using UnityEngine;

public class Loom : TTSingleton<Loom>
{
	public struct DelayedQueueItem {
		public float time;
		public Action action;
	}

	private static int numThreads;

	private List<DelayedQueueItem> _delayed = new List<DelayedQueueItem>();
	private List<Action> _actions = new List<Action>();  
	private static int maxThreads = 8;
	// Engine time as of the last frame, so worker threads can queue delayed actions without reading Time.
	private float curTime;
	public Loom(){}
	public static void In(Action action)
	{
		In (action, 0);
	}
	public static void In(Action action,float time)
	{
		// A negative delay also goes to the timed list with a due time already past, so it runs on
		// the next Update after the immediate actions.
		if(time != 0)
		{
			lock(Instance._delayed) {
				Instance._delayed.Add(new DelayedQueueItem { time = Instance.curTime + time, action = action});
			}		
		}
		else
		{
			lock (Instance._actions) {
				Instance._actions.Add(action);
			}	
		}
	}

	public static Thread RunAsync(Action a) {
		while (numThreads >= maxThreads) {
			Thread.Sleep(1);
		}
		Interlocked.Increment(ref numThreads);
		ThreadPool.QueueUserWorkItem(RunAction, a);
		return null;
	}

	private static void RunAction(object action) {
		try   {
			((Action)action)();
		}
		catch (Exception e) {
			Debug.LogException(e);
		}
		finally {
			Interlocked.Decrement(ref numThreads);
		}

	}

	void Update() {
		curTime = Time.time;
		// Count is read before locking, so an item added just after this check runs on the next
		// frame. Actions run while the lock is held, and the lock can be re-entered by the same
		// thread, so an action that calls In from here is run in this same loop.
		if (_actions.Count > 0) {
			lock (_actions) {
				while (_actions.Count > 0) {
					Action action = _actions[0];
					_actions.RemoveAt(0);
					action();
				}
			}
		}
		if (_delayed.Count > 0) {
			lock(_delayed) {
				int i=0;
				while (i<_delayed.Count) {
					// After a removal i stays put, because the next item shifts into slot i.
					if (_delayed[i].time <= Time.time) {
						Action action = _delayed[i].action;
						_delayed.RemoveAt(i);
						action();
					}
					else {
						i++;
					}
				}
			}
		}
	}

	protected override void Init()
	{
		DontDestroyOnLoad(this.gameObject);
		curTime = Time.time;
	}
	public void Use(){} 

}
