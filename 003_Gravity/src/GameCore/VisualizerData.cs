using Gravity.Editing.Widgets;

namespace Gravity
{
    /// <summary>
    /// Parameter used in deciding how visualizer results should be sorted in
    /// a visualizer listing.
    /// </summary>
    public enum VisualizerSortParameter
    {
        /// <summary>
        /// Name is 0, so an unset sort parameter sorts by name.
        /// </summary>
        Name,
        Author,
    }
}
