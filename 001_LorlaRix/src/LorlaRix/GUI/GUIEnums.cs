namespace LorlaRix.GUI
{
    /// <summary>
    /// Horizontal alignment of a label's text lines
    /// </summary>
    public enum TextAlign
    {
        Left,
        Center,
        Right,
    }

    /// <summary>
    /// Vertical alignment of a label's block of text
    /// </summary>
    public enum VerticalAlign
    {
        Top,
        Middle,
        Bottom,
    }

    /// <summary>
    /// How a label divides its text into lines
    /// </summary>
    public enum NewLineMode
    {
        /// <summary>One line, optionally cut off with ellipses</summary>
        None,

        /// <summary>Split on the new line characters ("\n" or "[n]")</summary>
        Manual,

        /// <summary>Word wrap to the width of the label</summary>
        Auto,
    }

    /// <summary>
    /// Which of a frame's drawing passes draw a control
    /// </summary>
    public enum DefferedMode
    {
        /// <summary>Drawn in Frame.Draw only</summary>
        NormalRenderOnly = 0,

        /// <summary>Drawn in Frame.DrawDeferredChildControls only</summary>
        DefferedRenderOnly,

        /// <summary>Drawn in Frame.Draw, then again in Frame.DrawDeferredChildControls</summary>
        Post,
    }

    /// <summary>
    /// The events a control raises through ControlEvent and GlobalControlEvent
    /// </summary>
    public enum ControlEvents
    {
        Click,
        Scroll,
        Enter,
        Exit,
    }

    /// <summary>
    /// Index into Control.AdjacentControls: top, right, bottom, left
    /// </summary>
    public enum Orientation
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3,
    }

    public enum SortDirection
    {
        Ascending,
        Descending,
    }

    /// <summary>
    /// What control the cells of a table column hold
    /// </summary>
    public enum TableColumnType
    {
        Label,
        TextBox,
        Button,
        CheckBox,
    }

    public enum ColorSelectorOrientation
    {
        Horizontal = 0,
        Vertical,
    }

    public enum TrackBarFillDirection
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop,
    }

    public enum TrackBarMode
    {
        Fill,
        Point,
    }

    public delegate void TableCellEventHandler(TableCell cell, ControlEvents controlEvent);

    public delegate void TableColumnHeaderEventHandler(TableColumn column, ControlEvents controlEvent);
}
