/*
 * Tests slot interrupts and backplane timers through managed callbacks that native code calls.
 * Slot interrupts are raised on demand with Stub.Raise, so their counts can be checked at once.
 * Timers fire by themselves, so that test counts with Interlocked, reads with Volatile and waits
 * with bounded spins. Each test unregisters or kills what it set up in finally, so a failed
 * assertion leaves no callback behind.
 */
using System;
using System.Threading;
using Xunit;

namespace PACNET.Tests
{
    public class InterruptTests : DeviceTest
    {
        [Fact]
        public void SlotInterrupts()
        {
            const byte slot = 0;
            int calls = 0;
            // The check right after Raise expects the count to be bumped already, so the callback
            // runs before Raise returns.
            PAC_CALLBACK_FUNC callback = () => ++calls;
            Assert.True(Interrupt.RegisterSlotInterrupt(slot, callback));
            try
            {
                Interrupt.EnableSlotInterrupt(slot, true);
                Stub.Raise(slot, 7);
                Assert.Equal((1, 7u), (calls, Interrupt.GetSlotInterruptID(slot)));
                // InterruptDone resets the pending ID to 0, as the next check shows, before the
                // slot is raised again.
                Interrupt.InterruptDone(slot);
                Assert.Equal(0u, Interrupt.GetSlotInterruptID(slot));
                Stub.Raise(slot, 9);
                Assert.Equal((2, 9u), (calls, Interrupt.GetSlotInterruptID(slot)));

                Interrupt.EnableSlotInterrupt(slot, false);
                Stub.Raise(slot, 11);
                Assert.Equal(2, calls);
                // Disabling the slot stops delivery but keeps the registration, so a second
                // register still fails until UnregisterSlotInterrupt runs.
                Assert.False(Interrupt.RegisterSlotInterrupt(slot, callback));
                Assert.Equal(ErrCode.PAC_ERR_SLOT_REGISTERED, LastError());
            }
            finally
            {
                Interrupt.UnregisterSlotInterrupt(slot);
            }
        }

        [Fact]
        public void BackplaneTimers()
        {
            int ticks = 0, edges = 0;
            // Timer callbacks run off the test thread, so both counters are changed only through
            // Interlocked.
            PAC_CALLBACK_FUNC tick = () => Interlocked.Increment(ref ticks), edge = () => Interlocked.Increment(ref edges);
            uint started = BPTimer.GetBPTimerTimeTick_ms();
            try
            {
                Assert.True(BPTimer.SetBPTimer(BPTimer.TIMER1, 1000, tick));
                Assert.False(BPTimer.SetBPTimer(BPTimer.TIMER1, 1000, tick));
                Assert.Equal(ErrCode.PAC_ERR_BPTIMER_REGISTERED, LastError());
                // Waits up to 5000 ms for more than three ticks, and returns false if the timer
                // never gets there.
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref ticks) > 3, 5000));
                BPTimer.KillBPTimer(BPTimer.TIMER1);
                // After KillBPTimer the count must stay the same over a 20 ms sleep, which shows
                // that no callback runs after the kill.
                int stopped = Volatile.Read(ref ticks);
                Thread.Sleep(20);
                Assert.Equal(stopped, Volatile.Read(ref ticks));

                Assert.True(BPTimer.SetBPTimerOut(500, 1500, edge));
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref edges) >= 2, 5000));
                Assert.True(BPTimer.GetBPTimerTimeTick_ms() > started);
            }
            finally
            {
                BPTimer.KillBPTimer(BPTimer.TIMER1);
                BPTimer.KillBPTimer(BPTimer.TIMEROUT);
                // Native code keeps only function pointers to these delegates, so they are kept
                // reachable until both timers are killed.
                GC.KeepAlive(tick);
                GC.KeepAlive(edge);
            }
        }
    }
}
