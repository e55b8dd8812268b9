namespace Gravity
{
    /// <summary>
    /// The direction in which a translation of a GUI element should happen
    /// </summary>
    public enum SlideDirection
    {
        /// <summary>
        /// None comes last, so the four real directions keep the values 0 to 3.
        /// </summary>
        Left,
        Right,
        Up,
        Down,
        None
    }
}
