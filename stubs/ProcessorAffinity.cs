// Stand-in for Thread.SetProcessorAffinity, which only the Xbox 360 .NET Compact Framework has (it pinned a thread
// to one of the console's hardware threads). Here it has no effect: the operating system schedules the thread.
namespace System.Threading
{
    public static class ThreadProcessorAffinityExtensions
    {
        /// <summary>No effect (Xbox 360 only).</summary>
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
