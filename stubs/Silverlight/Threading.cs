// Part of the Silverlight stand-in: System.Windows.Threading. There is one Dispatcher, whose clock
// moves only when the browser lets time pass.
using System;
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly List<Tuple<TimeSpan, long, Action>> work = new List<Tuple<TimeSpan, long, Action>>();
        private long sequence;

        internal static Dispatcher Current { get; } = new Dispatcher();

        /// <summary>
        /// This is a virtual clock that starts at zero and moves only when RunNext reaches later
        /// work or when the browser waits, unlike Silverlight's dispatcher, which follows real
        /// time.
        /// </summary>
        internal TimeSpan Now { get; set; }

        /// <summary>Runs the work after the current work.</summary>
        public void BeginInvoke(Action a)
        {
            // This returns nothing, while Silverlight's BeginInvoke returns a DispatcherOperation.
            this.Schedule(TimeSpan.Zero, a);
        }

        internal void Schedule(TimeSpan delay, Action a)
        {
            this.work.Add(Tuple.Create(this.Now + delay, this.sequence++, a));
        }

        /// <summary>Runs the earliest work that is due by then, moving the clock to it.</summary>
        internal bool RunNext(TimeSpan until)
        {
            Tuple<TimeSpan, long, Action> next = null;
            foreach (Tuple<TimeSpan, long, Action> item in this.work)
            {
                if (item.Item1 <= until && (next == null || item.Item1 < next.Item1 || (item.Item1 == next.Item1 && item.Item2 < next.Item2)))
                {
                    next = item;
                }
            }
            if (next == null) return false;
            this.work.Remove(next);
            if (next.Item1 > this.Now) this.Now = next.Item1;
            try
            {
                next.Item3();
            }
            catch (Exception error)
            {
                Application.Report(error);
            }
            return true;
        }

        internal void Clear()
        {
            this.work.Clear();
        }
    }

    /// <summary>Ticks once each Interval while it is started.</summary>
    public class DispatcherTimer
    {
        private int generation;

        public event EventHandler Tick;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }

        public void Start()
        {
            if (this.IsEnabled) return;
            this.IsEnabled = true;
            this.ScheduleTick(++this.generation);
        }

        public void Stop()
        {
            this.IsEnabled = false;
            this.generation++;
        }

        private void ScheduleTick(int run)
        {
            Dispatcher.Current.Schedule(this.Interval, delegate
            {
                if (run != this.generation) return;
                this.ScheduleTick(run);
                if (this.Tick != null) this.Tick(this, EventArgs.Empty);
            });
        }
    }
}
