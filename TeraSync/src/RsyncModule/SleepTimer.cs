/*
 * Blocks a caller until a one-shot timeout elapses or another thread breaks the wait. SetTimer
 * arms a single-fire Timer and a fresh AutoResetEvent. StartTimer then waits on that event and
 * returns true if the timeout callback fired, or false if timerBreak released it first.
 */
using System.Threading;

namespace RsyncModule
{
	internal class SleepTimer
	{
		#region private
		
		private TimerCallback dgtTimer;
		private Timer timer;
		private AutoResetEvent TimerFinish;
		
		private bool Result;
		
		#endregion
		
		#region public
		
		public SleepTimer()
		{
		}
		
		public bool SetTimer(int _msec)
		{
			TimerFinish = new AutoResetEvent(false);
			dgtTimer = new TimerCallback(TimeOutCallback);
			// Reset before the timer starts so an early break returns false.
			Result = false;

			// A period of -1 makes the callback fire once, after _msec milliseconds.
			timer = new Timer(dgtTimer, this, _msec, -1);
			return true;
		}
		
		//タイマ処理開始
		public bool StartTimer()
		{
			TimerFinish.WaitOne();
			return Result;
		}

		//タイマ処理終了
		public void ClearTimer()
		{
			dgtTimer = null;
			timer.Dispose();
			timer = null;
			TimerFinish.Close();
			TimerFinish = null;
		}
		
		public void timerBreak()
		{
			//タイマー停止
			timer.Dispose();
			
			TimerFinish.Set();//Waitの解除
		}
		
		#endregion
		
		#region this instance methods

		private void TimeOutCallback(object _obj)
		{
			//タイマー毎回実行処理
			SleepTimer d = (SleepTimer) _obj;
			// Result is set before the event is signalled, so the released waiter reads true.
			d.Result = true;
			d.TimerFinish.Set(); //Waitの解除
		}
		
		#endregion
	}
}
