// Stand-in for the Android main looper: one UI thread whose queue the host (or a test) pumps.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.StandIn
{
	public sealed class UiLoop : SynchronizationContext
	{
		private readonly object _gate = new object();
		private readonly LinkedList<Item> _items = new LinkedList<Item>();
		private long _sequence;

		private sealed class Item
		{
			public DateTime Due;
			public long Sequence;
			public SendOrPostCallback Callback;
			public object State;
			public object Token;
		}

		public int ThreadId { get; private set; } = -1;

		public bool IsUiThread => Environment.CurrentManagedThreadId == ThreadId;

		/// <summary>Makes the calling thread the UI thread.</summary>
		public void Attach()
		{
			ThreadId = Environment.CurrentManagedThreadId;
			SetSynchronizationContext(this);
		}

		/// <summary>
		/// Queues the callback on this loop's own queue; the base SynchronizationContext.Post would
		/// run it on the thread pool instead.
		/// </summary>
		public override void Post(SendOrPostCallback d, object state) => Enqueue(d, state, TimeSpan.Zero, null);

		/// <summary>
		/// From a thread other than the UI thread this blocks until the loop runs the callback,
		/// then rethrows its exception; the base Send simply calls the delegate on the calling
		/// thread.
		/// </summary>
		public override void Send(SendOrPostCallback d, object state)
		{
			if (IsUiThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
				done.Wait();
				if (error != null)
					throw error;
			}
		}

		/// <summary>
		/// Returns this same instance, unlike the base SynchronizationContext, which returns a new
		/// context.
		/// </summary>
		public override SynchronizationContext CreateCopy() => this;

		public void Post(Action action, TimeSpan delay, object token = null) => Enqueue(_ => action(), null, delay, token);

		private void Enqueue(SendOrPostCallback d, object state, TimeSpan delay, object token)
		{
			lock (_gate)
			{
				var item = new Item { Due = DateTime.UtcNow + delay, Sequence = _sequence++, Callback = d, State = state, Token = token };
				var n = _items.Last;
				while (n != null && n.Value.Due > item.Due)
					n = n.Previous;
				if (n == null)
					_items.AddFirst(item);
				else
					_items.AddAfter(n, item);
				Monitor.PulseAll(_gate);
			}
		}

		private Item TakeDue(DateTime until, out DateTime? nextDue)
		{
			lock (_gate)
			{
				nextDue = _items.First?.Value.Due;
				var first = _items.First;
				if (first == null || first.Value.Due > until)
					return null;
				_items.RemoveFirst();
				return first.Value;
			}
		}

		/// <summary>Runs every item due now; returns how many ran.</summary>
		public int RunPending()
		{
			var count = 0;
			var now = DateTime.UtcNow;
			Item item;
			while ((item = TakeDue(now, out _)) != null)
			{
				Run(item);
				count++;
			}
			return count;
		}

		/// <summary>Pumps until nothing is due for <paramref name="quiet"/> (or <paramref name="max"/> has passed).</summary>
		public void RunUntilIdle(TimeSpan quiet, TimeSpan max)
		{
			var end = DateTime.UtcNow + max;
			var idleSince = DateTime.UtcNow;
			while (DateTime.UtcNow < end)
			{
				if (RunPending() > 0)
				{
					Device.AfterWork();
					idleSince = DateTime.UtcNow;
					continue;
				}
				if (DateTime.UtcNow - idleSince >= quiet)
					return;
				Wait(TimeSpan.FromMilliseconds(20));
			}
		}

		/// <summary>Pumps for the whole of <paramref name="time"/>.</summary>
		public void RunFor(TimeSpan time)
		{
			var end = DateTime.UtcNow + time;
			while (DateTime.UtcNow < end)
			{
				if (RunPending() > 0)
					Device.AfterWork();
				else
					Wait(TimeSpan.FromMilliseconds(20));
			}
		}

		private void Wait(TimeSpan max)
		{
			lock (_gate)
			{
				var first = _items.First?.Value.Due;
				var wait = first.HasValue ? first.Value - DateTime.UtcNow : max;
				if (wait > max)
					wait = max;
				if (wait > TimeSpan.Zero)
					Monitor.Wait(_gate, wait);
			}
		}

		private static void Run(Item item)
		{
			try
			{
				item.Callback(item.State);
			}
			catch (Exception e)
			{
				Device.ReportCrash(e);
			}
		}
	}
}
