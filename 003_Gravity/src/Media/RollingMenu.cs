/*
 * Implements a vertically rolling list control for media and session menus: rows are drawn around
 * the selected entry, fading and curving away from it, with a title, loading progress and button
 * hints. Entry text, tags, colours and alt-font flags live in four parallel arrays. Their size
 * comes from a bound source (song, artist, genre, playlist or album collections, a single artist,
 * network sessions or visualizers) or from SetSize. Update fills them lazily, one entry every
 * other frame, once the menu is fully opaque. UpdateInput steps the selection only when the spin
 * animation has settled and sets m_fSpinOffset to plus or minus one, and Update decays it back to
 * zero, so hold time governs scroll speed. Draw records static extents and opacities shared by
 * every instance, and RenderBackSurface reads and resets them to paint a dark panel behind
 * screen-left or screen-right menus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;


namespace Gravity
{
    public partial class RollingMenu : Control
    {
        /// <summary>
        /// Scale applied to measured and drawn text; at 1.0 it leaves font measurements unchanged.
        /// </summary>
        private const float mc_fTextScale = 1.0f;
        /// <summary>
        /// Maximum horizontal slide in pixels during a fade, used by GetSlidingOffset; it is also
        /// subtracted from the title and loading line X position.
        /// </summary>
        private const float mc_fMaxSlideDist = 20.0f;
        /// <summary>
        /// Used both as the spin decay rate in rows per second and as a pixel distance: the nudge
        /// of the selected row, the PlacedLeft start inset and the back panel padding.
        /// </summary>
        private const float mc_fSpinOffsetSpeed = 10.0f;
        /// <summary>
        /// Fraction of the bounds width a PlacedRight entry may occupy before Draw trims it and
        /// appends "...".
        /// </summary>
        private const float mc_fMaxRightPlacedEntrySizePerc = 0.85f;

        /// <summary>
        /// Static extents shared by all instances: every Draw of a screen-aligned menu widens them,
        /// and RenderBackSurface reads them and resets the X values.
        /// </summary>
        private static float ms_fMaxXRender = 0.0f;
        private static float ms_fMinXRender = Single.MaxValue;
        private static bool ms_bLeftAlignRendered = false;
        private static bool ms_bRightAlignRendered = false;

        /// <summary>
        /// Highest opacity among left and right screen menus drawn since the last
        /// RenderBackSurface, scaling the panel alpha; ms_bRenderedLastFrame is set at the end of
        /// Draw and cleared once the panel is painted.
        /// </summary>
        private static float ms_fLeftMaxOpacity = 0.0f;
        private static float ms_fRightMaxOpacity = 0.0f;
        private static bool ms_bRenderedLastFrame = false;

        /// <summary>
        /// Frames Update waits between progressive loads; the counter is compared with &gt;=, so
        /// with 1 one entry loads every second frame.
        /// </summary>
        private const int m_nEntryLoadingDelay = 1;
        /// <summary>
        /// Seconds over which the loading line slides away and the title slides back down after the
        /// last entry loads.
        /// </summary>
        private const float mc_fMaxEntryLoadedSmoothTime = 0.5f;

        /// <summary>
        /// Parallel per-entry arrays indexed by row and sized together by SourceCollection or
        /// SetSize; a null or empty string marks an entry as not loaded yet.
        /// </summary>
        private string[] m_aszEntries;
        private object[] m_aoTags;
        private Nullable<Color>[] m_aoColors;
        private Nullable<bool>[] m_aoAltFont;
        private int m_nNumEntries;
        private int m_nCurrentIndex;
        /// <summary>
        /// Row selected before the latest single step, used by Draw to hand the nudge and selection
        /// marker over to the new row while m_fSpinOffset decays.
        /// </summary>
        private int m_nPreviousIndex;
        /// <summary>
        /// Animation offset in rows, between -1 and 1: set to 1 on a step up and -1 on a step down,
        /// then decayed to 0 by Update; UpdateInput only steps while it is exactly 0.
        /// </summary>
        private float m_fSpinOffset;
        private bool m_bSorted;
        /// <summary>
        /// True when an alternate action string was supplied, enabling the X button hint.
        /// </summary>
        private bool m_bShowPlayAll;
        private RollingMenu m_oPreviousMenu;
        /// <summary>
        /// Direction given to FadeIn or FadeOut, which chooses the sign of GetSlidingOffset.
        /// </summary>
        private SlideDirection m_eSlideDirection;

        /// <summary>
        /// Seconds a vertical direction has been held, accumulated in UpdateInput and turned into
        /// scroll speed in Update.
        /// </summary>
        private float m_fTimeDirectionHeld;
        /// <summary>
        /// Rotation in radians of the selection marker, advancing only while no spin is in
        /// progress.
        /// </summary>
        private float m_fSelectedPointRotation;

        /// <summary>
        /// Bound source object; the setter points at most one of the typed references below at it,
        /// and GetTagAtIndex reads from whichever is set.
        /// </summary>
        private object m_oSourceCollection;
        /// <summary>
        /// Position progressive loading scans from next; once it reaches NumEntries loading counts
        /// as complete.
        /// </summary>
        private int m_nEntryLoadingIndex;

        private RollingMenuAlignment m_eRollingMenuAlignment;
        /// <summary>
        /// Derived from the alignment in the constructors: left alignments draw text starting at
        /// the start point, right alignments draw text ending at it.
        /// </summary>
        private TextAlign m_eTextAlign;

        /// <summary>
        /// Pad that made the last A or X activation; keyboard activations leave it unchanged.
        /// </summary>
        private PlayerIndex m_eLastInputIndex;

        /// <summary>
        /// Typed views of the bound source, cleared together whenever SourceCollection is assigned.
        /// </summary>
        private SongCollection m_oSongCollection;
        private ArtistCollection m_oArtistCollection;
        private GenreCollection m_oGenreCollection;
        private PlaylistCollection m_oPlaylistCollection;
        private AlbumCollection m_oAlbumCollection;
        private Artist m_oArtist;
        private List<AvailableNetworkSession> m_oNetworkSessionCollection;
        private List<IVisualizer> m_oVisList;


        // Events
        public event MenuItemActivatedHandler MenuItemActivated;
        /// <summary>
        /// Raised on X or RightShift; receives -1 and null when the current index is not a valid
        /// row.
        /// </summary>
        public event MenuItemActivatedHandler MenuItemActivatedSecondary;
        /// <summary>
        /// Raised with the index and tag whenever the selection changes by stepping, held-direction
        /// scrolling, the CurrentIndex setter, the end-of-list reset in Update or binding a source.
        /// </summary>
        public event SelectedMenuItemChangedHandler SelectedItemChanged;


        /// <summary>
        /// The Title setter compares against m_nMaxEntryLength but keeps m_nMaxTitleLength
        /// characters when it truncates.
        /// </summary>
        public int m_nMaxEntryLength = 30;
        public int m_nMaxTitleLength = 30;

        /// <summary>
        /// Rows drawn above and below the selection, and the divisor for row fading;
        /// UpdateFromConfig recomputes it for placed menus.
        /// </summary>
        public int m_nExtentEntries = 10;

        private string m_szTitle = "";
        private string m_szAcceptString = "";
        private string m_szCancelString = "";
        private string m_szAltString = "";
        /// <summary>
        /// Multiplier on the spin decay rate, chosen in Update from how long a direction has been
        /// held.
        /// </summary>
        private float m_fSpinSpeedBoost = 1.0f;

        /// <summary>
        /// Frames since the last progressive load; any load resets it to 0.
        /// </summary>
        private int m_nFramesSinceLastEntryLoad;

        /// <summary>
        /// Starts at the maximum so the loading-completion animation does not play until loading
        /// actually finishes; Update sets it to 0 at that moment.
        /// </summary>
        private float m_fTimeSinceAllEntriesLoaded = mc_fMaxEntryLoadedSmoothTime;


        public PlayerIndex LastInputIndex
        {
            get { return m_eLastInputIndex; }
        }

        public RollingMenu PreviousMenu
        {
            get { return m_oPreviousMenu; }
            set { m_oPreviousMenu = value; }
        }

        public bool Sorted
        {
            get { return m_bSorted; }
            set { m_bSorted = value; }
        }

        public string Title
        {
            get { return m_szTitle; }
            set 
            {
                m_szTitle = value;
                // Requires a non-null value, since Trim is called on it. Example with both limits
                // at 30: a trimmed title of 35 characters becomes its first 30 characters plus
                // "...", 33 characters in all.
                m_szTitle = m_szTitle.Trim();
                if (m_szTitle.Length > m_nMaxEntryLength)
                {
                    m_szTitle = m_szTitle.Substring(0, m_nMaxTitleLength) + "...";
                }
            }
        }

        public string AcceptString
        {
            get { return m_szAcceptString; }
            set { m_szAcceptString = value; }
        }

        public string CancelString
        {
            get { return m_szCancelString; }
            set { m_szCancelString = value; }
        }

        public string AltString
        {
            get { return m_szAltString; }
            set { m_szAltString = value; }
        }

        public int NumEntries
        {
            get { return m_nNumEntries; }
        }

        public string[] Entries
        {
            // Returns the live array, so callers can fill entries directly and Draw shows them on
            // the next frame.
            get { return m_aszEntries; }
        }

        public object[] Tags
        {
            // Returns the live array; GetTagAtIndex only fills null slots, so tags set here by
            // callers are kept.
            get { return m_aoTags; }
        }

        public Nullable<Color>[] Colors
        {
            get { return m_aoColors; }
        }

        public Nullable<bool>[] AltFont
        {
            get { return m_aoAltFont; }
        }

        public RollingMenuAlignment RollingMenuAlignment
        {
            get { return m_eRollingMenuAlignment; }
        }

        public object SourceCollection
        {
            get { return m_oSourceCollection; }
            set
            {
                m_oSourceCollection = value;

                // Every typed reference is cleared first, so GetTagAtIndex cannot read from a
                // previously bound source after the new one is assigned.
                m_oSongCollection = null;
                m_oArtistCollection = null;
                m_oGenreCollection = null;
                m_oPlaylistCollection = null;
                m_oAlbumCollection = null;
                m_oArtist = null;
                m_oNetworkSessionCollection = null;
                m_oVisList = null;

                if (m_oSourceCollection != null)
                {
                    // Resets the selection to 0 and the loading index to the start, so the new
                    // entries load progressively from the top.
                    this.ClearEntries();

                    // Each branch allocates the four arrays to the source's count; entries start
                    // null and are filled later by loading or by Draw.
                    if (m_oSourceCollection is SongCollection)
                    {
                        m_oSongCollection = m_oSourceCollection as SongCollection;
                        m_nNumEntries = m_oSongCollection.Count;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }
                    else if (m_oSourceCollection is ArtistCollection)
                    {
                        m_oArtistCollection = m_oSourceCollection as ArtistCollection;
                        m_nNumEntries = m_oArtistCollection.Count;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }
                    else if (m_oSourceCollection is GenreCollection)
                    {
                        m_oGenreCollection = m_oSourceCollection as GenreCollection;
                        m_nNumEntries = m_oGenreCollection.Count;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }
                    else if (m_oSourceCollection is PlaylistCollection)
                    {
                        m_oPlaylistCollection = m_oSourceCollection as PlaylistCollection;
                        m_nNumEntries = m_oPlaylistCollection.Count;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }
                    else if (m_oSourceCollection is AlbumCollection)
                    {
                        m_oAlbumCollection = m_oSourceCollection as AlbumCollection;
                        m_nNumEntries = m_oAlbumCollection.Count;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }
                    else if (m_oSourceCollection is Artist)
                    {
                        m_oArtist = m_oSourceCollection as Artist;
                        // One extra row: index 0 stands for all of the artist's songs and index i
                        // for album i-1, matching GetTagAtIndex. Example: an artist with 3 albums
                        // gives 4 rows.
                        m_nNumEntries = m_oArtist.Albums.Count + 1;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }
                    else if (m_oSourceCollection is List<AvailableNetworkSession>)
                    {
                        m_oNetworkSessionCollection = m_oSourceCollection as List<AvailableNetworkSession>;
                        m_nNumEntries = m_oNetworkSessionCollection.Count;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }
                    else if (m_oSourceCollection is List<IVisualizer>)
                    {
                        m_oVisList = m_oSourceCollection as List<IVisualizer>;
                        m_nNumEntries = m_oVisList.Count;
                        m_aszEntries = new string[m_nNumEntries];
                        m_aoTags = new object[m_nNumEntries];
                        m_aoAltFont = new Nullable<bool>[m_nNumEntries];
                        m_aoColors = new Nullable<Color>[m_nNumEntries];
                    }

                    // Notifies with index 0 and the first row's tag, fetched on demand; with an
                    // empty source the tag is null.
                    if (SelectedItemChanged != null)
                    {
                        SelectedItemChanged(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                    }
                }
                else
                {
                    // A null source leaves an empty menu with no rows to draw.
                    this.ClearEntries();
                    m_nNumEntries = 0;
                }
            }
        }

        /// <summary>
        /// Sizes the arrays for a menu whose entries and tags callers fill themselves through
        /// Entries, Tags, Colors and AltFont.
        /// </summary>
        public void SetSize(int nSize)
        {
            this.ClearEntries();
            m_nNumEntries = nSize;
            m_aszEntries = new string[m_nNumEntries];
            m_aoTags = new object[m_nNumEntries];
            m_aoAltFont = new Nullable<bool>[m_nNumEntries];
            m_aoColors = new Nullable<Color>[m_nNumEntries];
            // Moving the loading index to the end means Update does no progressive loading and
            // AreAllEntriesLoaded is true at once.
            m_nEntryLoadingIndex = m_nNumEntries;
        }

        public bool AreAllEntriesLoaded()
        {
            // Also true for a menu with zero entries.
            return m_nEntryLoadingIndex >= this.NumEntries;
        }

        public int GetEntryLoadingIndex()
        {
            return m_nEntryLoadingIndex;
        }

        /// <summary>
        /// Loads one entry on demand with the same scan Update uses: it finds the first null or
        /// empty entry at or after the loading index, calls GetStringAtIndex and GetTagAtIndex for
        /// it, and moves the index one past it. If no empty entry remains the index still advances
        /// by one.
        /// </summary>
        public void LoadNextEntry()
        {
            // Only the string array is created here; the other arrays come from SourceCollection
            // or SetSize.
            if (m_aszEntries == null)
            {
                m_aszEntries = new string[this.NumEntries];
            }

            for (int ii = m_nEntryLoadingIndex; ii < this.NumEntries; ii++)
            {
                if (m_aszEntries[ii] == null ||
                    m_aszEntries[ii] == "")
                {
                    GetStringAtIndex(ii);
                    GetTagAtIndex(ii);

                    m_nEntryLoadingIndex = ii;
                    break;
                }
            }

            m_nEntryLoadingIndex++;
            // Resetting the frame counter makes Update wait its usual delay before its own next
            // load.
            m_nFramesSinceLastEntryLoad = 0;
        }

        /// <summary>
        /// Restarts from index 0 and repeats the single-entry scan until the index reaches
        /// NumEntries, so every entry still null or empty is requested in this one call. The entry
        /// array must exist, since unlike LoadNextEntry there is no null check.
        /// </summary>
        public void LoadAllEntries()
        {
            m_nEntryLoadingIndex = 0;

            while (m_nEntryLoadingIndex < this.NumEntries)
            {
                for (int ii = m_nEntryLoadingIndex; ii < this.NumEntries; ii++)
                {
                    if (m_aszEntries[ii] == null ||
                        m_aszEntries[ii] == "")
                    {
                        GetStringAtIndex(ii);
                        GetTagAtIndex(ii);

                        m_nEntryLoadingIndex = ii;
                        break;
                    }
                }

                m_nEntryLoadingIndex++;
            }
        }


        public int CurrentIndex
        {
            get
            {
                return m_nCurrentIndex;
            }
            set
            {
                // Out-of-range values are ignored silently. A valid value moves the selection
                // directly with no spin animation and leaves m_nPreviousIndex unchanged.
                if (value >= 0 &&
                    value < this.NumEntries)
                {
                    m_nCurrentIndex = value;

                    if (SelectedItemChanged != null)
                    {
                        SelectedItemChanged(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                    }
                }
            }
        }


        #region Public Functions

        /// <summary>
        /// Bounds are one pixel wide and span the full drawing height, 75 pixels in from the left
        /// or right edge; Draw positions rows from the right edge and vertical centre. Example:
        /// with a 1280-pixel drawing width, ScreenRight puts the control at X 1205.
        /// </summary>
        public RollingMenu(string szTitle, string szAcceptString, string szCancelString, string szAltString, RollingMenuAlignment eAlignment)
            : base(new Rectangle((eAlignment == RollingMenuAlignment.ScreenLeft ? 75 : (GameCore.mFixedDrawingWidth - 75)), 0, 1, GameCore.mFixedDrawingHeight))
        {
            this.Title = szTitle;
            this.AcceptString = szAcceptString;
            this.CancelString = szCancelString;
            m_bSorted = false;
            // A null alt string hides the X hint; any other value shows it.
            m_bShowPlayAll = szAltString != null;
            m_szAltString = szAltString;
            m_eRollingMenuAlignment = eAlignment;

            switch (m_eRollingMenuAlignment)
            {
                case RollingMenuAlignment.ScreenLeft:
                    m_eTextAlign = TextAlign.Left;
                    break;
                case RollingMenuAlignment.ScreenRight:
                    m_eTextAlign = TextAlign.Right;
                    break;
                case RollingMenuAlignment.PlacedLeft:
                    m_eTextAlign = TextAlign.Left;
                    break;
                case RollingMenuAlignment.PlacedRight:
                    m_eTextAlign = TextAlign.Right;
                    break;
            }

            // Starts hidden; FadeIn makes it visible and starts the fader.
            this.IsVisible = false;
            this.ControlAnimator = new ControlFader(0.5f);
        }

        /// <summary>
        /// Same setup as the other constructor, with bounds supplied by the caller instead of
        /// derived from the alignment.
        /// </summary>
        public RollingMenu(string szTitle, string szAcceptString, string szCancelString, string szAltString, RollingMenuAlignment eAlignment, Rectangle oBounds)
            : base(oBounds)
        {
            this.Title = szTitle;
            this.AcceptString = szAcceptString;
            this.CancelString = szCancelString;
            m_bSorted = false;
            m_bShowPlayAll = szAltString != null;
            m_szAltString = szAltString;
            m_eRollingMenuAlignment = eAlignment;

            switch (m_eRollingMenuAlignment)
            {
                case RollingMenuAlignment.ScreenLeft:
                    m_eTextAlign = TextAlign.Left;
                    break;
                case RollingMenuAlignment.ScreenRight:
                    m_eTextAlign = TextAlign.Right;
                    break;
                case RollingMenuAlignment.PlacedLeft:
                    m_eTextAlign = TextAlign.Left;
                    break;
                case RollingMenuAlignment.PlacedRight:
                    m_eTextAlign = TextAlign.Right;
                    break;
            }

            this.IsVisible = false;
            this.ControlAnimator = new ControlFader(0.5f);
        }

        /// <summary>
        /// For placed menus, fits the row count to the control height: height divided by the font's
        /// line height, times 0.75 for the spacing Draw uses, minus one row. Example: a 400-pixel
        /// height with a 20-pixel line gives 20, then 15, then an extent of 14 rows each side.
        /// </summary>
        public override void UpdateFromConfig(ControlConfig oConfig)
        {
            base.UpdateFromConfig(oConfig);

            if (m_eRollingMenuAlignment == RollingMenuAlignment.PlacedLeft ||
                m_eRollingMenuAlignment == RollingMenuAlignment.PlacedRight)
            {
                float fPlayerStringHeight = GameCore.mBasicFont.MeasureString("X").Y * mc_fTextScale;
                float fSize = ((float)this.Bounds.Height / fPlayerStringHeight) * mc_fTextScale;
                fSize *= 0.75f;
                fSize -= 1.0f;
                m_nExtentEntries = (int)fSize;
            }
        }

        /// <summary>
        /// Resets selection, animation and loading progress and drops entries and tags; colour and
        /// alt-font arrays keep their contents until a resize replaces them.
        /// </summary>
        public void ClearEntries()
        {
            m_nCurrentIndex = 0;
            m_nPreviousIndex = 0;
            m_fSpinOffset = 0.0f;
            m_nEntryLoadingIndex = 0;
            m_aszEntries = null;
            m_aoTags = null;
        }

        /// <summary>
        /// Horizontal pixel offset for the fade animation, read from the ControlFader. With no fade
        /// in progress it is (1 - PercentFaded) * 20, positive for Left and negative otherwise;
        /// while fading out it is PercentFaded * 20 with the opposite sign; any other fade state
        /// gives 0. Example: Left, no fade, PercentFaded 0.25 gives 15.
        /// </summary>
        public float GetSlidingOffset()
        {
            if (((ControlFader)this.ControlAnimator).FadeDirection == FadeDirection.None)
            {
                if (m_eSlideDirection == SlideDirection.Left)
                {
                    return mc_fMaxSlideDist * (1.0f - ((ControlFader)this.ControlAnimator).PercentFaded);
                }
                else
                {
                    return -mc_fMaxSlideDist * (1.0f - ((ControlFader)this.ControlAnimator).PercentFaded);
                }
            }
            else if (((ControlFader)this.ControlAnimator).FadeDirection == FadeDirection.Out)
            {
                if (m_eSlideDirection == SlideDirection.Left)
                {
                    return -mc_fMaxSlideDist * ((ControlFader)this.ControlAnimator).PercentFaded;
                }
                else
                {
                    return mc_fMaxSlideDist * ((ControlFader)this.ControlAnimator).PercentFaded;
                }
            }

            return 0.0f;
        }

        /// <summary>
        /// Paints a translucent black panel behind screen-left and screen-right menus from the
        /// extents recorded by Draw calls made before it, then resets those extents. If no menu has
        /// drawn since the previous call it does nothing.
        /// </summary>
        public static void RenderBackSurface()
        {
            if (ms_bRenderedLastFrame == true)
            {
                if (ms_bLeftAlignRendered == true)
                {
                    // Alpha is 150 out of 255 at full opacity, scaled by the most opaque left
                    // menu; example: opacity 0.5 gives 75.
                    float fAlpha = (150.0f * ms_fLeftMaxOpacity);
                    Color oColor = new Color((byte)(0), (byte)(0), (byte)(0), (byte)fAlpha);
                    // The left panel runs from x 0 to the rightmost recorded extent plus 10
                    // pixels.
                    GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle(0, 0, (int)(ms_fMaxXRender + mc_fSpinOffsetSpeed), GameCore.mFixedDrawingHeight), null, oColor, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
                    ms_fMaxXRender = 0.0f;
                    ms_fLeftMaxOpacity = 0.0f;
                }

                if (ms_bRightAlignRendered == true)
                {
                    float fAlpha = (150.0f * ms_fRightMaxOpacity);
                    Color oColor = new Color((byte)(0), (byte)(0), (byte)(0), (byte)fAlpha);
                    // The right panel starts 10 pixels left of the leftmost extent, and its width,
                    // W - (minX - 10) + 10, carries it 10 pixels past the right edge. Example: W
                    // 1280 and minX 900 give x 890 and width 400.
                    GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle((int)ms_fMinXRender - 10, 0, (int)(GameCore.mFixedDrawingWidth - (ms_fMinXRender - mc_fSpinOffsetSpeed) + mc_fSpinOffsetSpeed), GameCore.mFixedDrawingHeight), null, oColor, 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);
                    ms_fMinXRender = Single.MaxValue;
                    ms_fRightMaxOpacity = 0.0f;
                }

                ms_bRenderedLastFrame = false;
            }
        }

        /// <summary>
        /// Draws the title block, separators, button hints and the visible window of rows, then
        /// records this menu's extents for RenderBackSurface.
        /// </summary>
        public override void Draw()
        {
            // Hidden or fully transparent menus draw nothing and record no extents.
            if (this.IsVisible == false ||
                this.Opacity == 0.0f)
            {
                return;
            }

            // Marks which side needs a back panel; placed menus get none.
            switch (m_eRollingMenuAlignment)
            {
                case RollingMenuAlignment.ScreenLeft:
                    ms_bLeftAlignRendered = true;
                    break;
                case RollingMenuAlignment.ScreenRight:
                    ms_bRightAlignRendered = true;
                    break;
            }
            
            // Bounds
            int nShortestBound = m_nCurrentIndex - m_nExtentEntries;
            // Example: selection 3, extent 10 and 50 entries give rows 0 through 13. With zero
            // entries the upper bound becomes -1 and no rows are drawn.
            int nLongestBound = m_nCurrentIndex + m_nExtentEntries;

            if (nShortestBound < 0)
            {
                nShortestBound = 0;
            }

            if (nLongestBound >= this.NumEntries)
            {
                nLongestBound = this.NumEntries - 1;
            }

            // Sliding
            int nOffset = (int)this.GetSlidingOffset();


            // Character size
            float fPlayerStringHeight = GameCore.mBasicFont.MeasureString("X").Y * mc_fTextScale;


            // Positioning
            Vector2 vStartPos = new Vector2((((Control)this).FinalBounds.Right + nOffset), ((((Control)this).FinalBounds.Center.Y) - fPlayerStringHeight * 0.5f));
            // The start point is the bounds' right edge plus the slide offset, centred vertically
            // on one line height; placed menus then shift it 10 pixels right for PlacedLeft or 30
            // pixels left for PlacedRight.
            switch (m_eRollingMenuAlignment)
            {
                case RollingMenuAlignment.PlacedLeft:
                    vStartPos.X += mc_fSpinOffsetSpeed;
                    break;
                case RollingMenuAlignment.PlacedRight:
                    vStartPos.X -= 30;
                    break;
            }

            // Rows and the upper separator use 75% of the line height as spacing, closer than the
            // font's own line height.
            fPlayerStringHeight *= 0.75f;


            // Title
            string szTitle = m_szTitle;
            // True while entries are still loading, and for 0.5 seconds after the last one loads
            // so the title animation can finish.
            bool bEntriesLoading = false;

            if (m_nEntryLoadingIndex < this.NumEntries ||
                m_fTimeSinceAllEntriesLoaded < mc_fMaxEntryLoadedSmoothTime)
            {
                bEntriesLoading = true;
            }

            // Separators are at least 250 pixels long and grow to the title width plus 70.
            float fLineEndX = 250.0f;
            // The title, loading line and separators are drawn only for screen-aligned menus, at a
            // fixed Y of 70.
            if (m_eRollingMenuAlignment == RollingMenuAlignment.ScreenLeft ||
                m_eRollingMenuAlignment == RollingMenuAlignment.ScreenRight)
            {
                Vector2 vTitleSize = new Vector2(0.0f, 0.0f);
                int nYPos = 70;
                if (m_eRollingMenuAlignment == RollingMenuAlignment.PlacedLeft ||
                    m_eRollingMenuAlignment == RollingMenuAlignment.PlacedRight)
                {
                    nYPos = ((Rectangle)base.FinalBounds).Top + 40;
                }

                try
                {
                    vTitleSize = GameCore.mBasicFont.MeasureString(szTitle) * mc_fTextScale;

                    // Right-aligned text is shifted left by its own width so it ends at the start
                    // point.
                    int nXOffset = (m_eTextAlign == TextAlign.Right ? (int)(-vTitleSize.X) : 0);

                    int nEntryLoadingOffset = 0;
                    if (bEntriesLoading == true)
                    {
                        // Example: loading index 25 of 100 entries shows 25%.
                        int nPercentLoaded = (int)((float)m_nEntryLoadingIndex / (float)NumEntries * 100.0f);
                        string szLoaded = "  " + Strings.GameLoading + " " + nPercentLoaded + "%";

                        // While loading is incomplete fPercent and the slide are forced to 0, so
                        // the loading line is opaque and in place. After completion fPercent rises
                        // from 0 to 1 over 0.5 seconds, sliding the loading line left by up to one
                        // title height and fading it out.
                        float fPercent = m_fTimeSinceAllEntriesLoaded / mc_fMaxEntryLoadedSmoothTime;
                        int nSlide = -(int)(fPercent * vTitleSize.Y);

                        if (m_nEntryLoadingIndex < this.NumEntries)
                        {
                            fPercent = 0.0f;
                            nSlide = 0;
                        }

                        // While loading, the title sits one title height above the loading line.
                        nEntryLoadingOffset = - (int)(vTitleSize.Y);

                        Vector2 vEntryLoadingSize = GameCore.mBasicFont.MeasureString(szLoaded) * mc_fTextScale;
                        GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                         szLoaded,
                                                         new Vector2(vStartPos.X - mc_fMaxSlideDist + nSlide + nXOffset, nYPos - 6),
                                                         UtilityFunctions.ApplyMultiplierToColor(this.ApplyOpacityToColor(new Color(new Vector4(1.0f, 1.0f, 1.0f, 1.0f))), 1.0f - fPercent, true),
                                                         0.0f,
                                                         Vector2.Zero,
                                                         mc_fTextScale,
                                                         SpriteEffects.None,
                                                         0.0f);

                        // Separators widen to the loading line when it is longer than the title.
                        if (vEntryLoadingSize.X > vTitleSize.X)
                        {
                            vTitleSize.X = vEntryLoadingSize.X;
                        }
                    }

                    // After completion the title moves back down as the timer runs. Example: 0.25
                    // seconds in, fPercent is 0.5 and the title sits half a title height above its
                    // resting place.
                    if (m_fTimeSinceAllEntriesLoaded < mc_fMaxEntryLoadedSmoothTime)
                    {
                        float fPercent = m_fTimeSinceAllEntriesLoaded / mc_fMaxEntryLoadedSmoothTime;
                        nEntryLoadingOffset = (int)((1.0f - fPercent) * -vTitleSize.Y);
                    }

                    GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                     szTitle,
                                                     new Vector2(vStartPos.X - mc_fMaxSlideDist + nXOffset, nYPos - 6 + nEntryLoadingOffset),
                                                     this.ApplyOpacityToColor(new Color(new Vector4(1.0f, 1.0f, 1.0f, 1.0f))),
                                                     0.0f,
                                                     Vector2.Zero,
                                                     mc_fTextScale,
                                                     SpriteEffects.None,
                                                     0.0f);
                }
                catch
                {
                    // Reached when measuring or drawing the title throws, as a SpriteFont does for
                    // characters it lacks; the title is replaced by red InvalidCharacters text,
                    // and the loading line is placed using that text's width.
                    vTitleSize = GameCore.mBasicFont.MeasureString(Strings.InvalidCharacters) * mc_fTextScale;

                    int nXOffset = (m_eTextAlign == TextAlign.Right ? (int)(-vTitleSize.X) : 0);

                    if (bEntriesLoading == true)
                    {
                        int nPercentLoaded = (int)((float)m_nEntryLoadingIndex / (float)NumEntries * 100.0f);
                        string szLoaded = "  " + Strings.GameLoading + " " + nPercentLoaded + "%";

                        float fPercent = m_fTimeSinceAllEntriesLoaded / mc_fMaxEntryLoadedSmoothTime;
                        int nSlide = -(int)(fPercent * vTitleSize.Y);

                        if (m_nEntryLoadingIndex < this.NumEntries)
                        {
                            fPercent = 0.0f;
                            nSlide = 0;
                        }

                        Vector2 vEntryLoadingSize = GameCore.mBasicFont.MeasureString(szLoaded) * mc_fTextScale;
                        GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                         szLoaded,
                                                         new Vector2(vStartPos.X - mc_fMaxSlideDist + nSlide + nXOffset, nYPos - 6),
                                                         UtilityFunctions.ApplyMultiplierToColor(this.ApplyOpacityToColor(new Color(new Vector4(1.0f, 1.0f, 1.0f, 1.0f))), 1.0f - fPercent, true),
                                                         0.0f,
                                                         Vector2.Zero,
                                                         mc_fTextScale,
                                                         SpriteEffects.None,
                                                         0.0f);

                        if (vEntryLoadingSize.X > vTitleSize.X)
                        {
                            vTitleSize.X = vEntryLoadingSize.X;
                        }
                    }

                    GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                     Strings.InvalidCharacters,
                                                     new Vector2(vStartPos.X - mc_fMaxSlideDist, nYPos - 6),
                                                     this.ApplyOpacityToColor(Color.Red),
                                                     0.0f,
                                                     Vector2.Zero,
                                                     mc_fTextScale,
                                                     SpriteEffects.None,
                                                     0.0f);
                }

                if ((vTitleSize.X + 70.0f) > fLineEndX)
                {
                    fLineEndX = vTitleSize.X + 70.0f;
                }

                switch (m_eRollingMenuAlignment)
                {
                    case RollingMenuAlignment.ScreenLeft:
                        // Two 2-pixel rules from x 0: one under the title and one 100 pixels above
                        // the bottom, framing the button hints; their right end is recorded for
                        // the back panel.
                        GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                                            new Rectangle(0, (int)(70.0f + fPlayerStringHeight + 5.0f), (int)(fLineEndX + nOffset), 2),
                                            this.ApplyOpacityToColor(Color.White));

                        GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                                                   new Rectangle(0, (GameCore.mFixedDrawingHeight - 100), (int)(fLineEndX + nOffset), 2),
                                                    this.ApplyOpacityToColor(Color.White));

                        if (ms_fMaxXRender < (fLineEndX + nOffset))
                        {
                            ms_fMaxXRender = fLineEndX + nOffset;
                        }

                        if (ms_fLeftMaxOpacity < this.Opacity)
                        {
                            ms_fLeftMaxOpacity = this.Opacity;
                        }

                        break;
                    case RollingMenuAlignment.ScreenRight:
                        // Mirror of the left case: rules start at the drawing width minus the line
                        // length, and their left end is recorded as the panel's minimum X.
                        GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                                                   new Rectangle((GameCore.mFixedDrawingWidth - (int)fLineEndX + nOffset), (int)(70.0f + fPlayerStringHeight + 5.0f), (int)(fLineEndX + nOffset) + 50, 2),
                                                    this.ApplyOpacityToColor(Color.White));

                        GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                                                   new Rectangle((GameCore.mFixedDrawingWidth - (int)fLineEndX + nOffset), (GameCore.mFixedDrawingHeight - 100), (int)(fLineEndX + nOffset) + 50, 2),
                                                    this.ApplyOpacityToColor(Color.White));

                        if (ms_fMinXRender > ((GameCore.mFixedDrawingWidth - fLineEndX) + nOffset))
                        {
                            ms_fMinXRender = (GameCore.mFixedDrawingWidth - fLineEndX) + nOffset;
                        }

                        if (ms_fRightMaxOpacity < this.Opacity)
                        {
                            ms_fRightMaxOpacity = this.Opacity;
                        }

                        break;
                    case RollingMenuAlignment.PlacedRight:
                        GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                                                   new Rectangle(((Rectangle)base.FinalBounds).Right - Bounds.Width, ((Rectangle)base.FinalBounds).Top + (int)(40.0f + fPlayerStringHeight + 5.0f), Bounds.Width, 2),
                                                    this.ApplyOpacityToColor(Color.White));

                        GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                                                   new Rectangle(((Rectangle)base.FinalBounds).Right - Bounds.Width, ((Rectangle)base.FinalBounds).Bottom - (100 - 30), Bounds.Width, 2),
                                                    this.ApplyOpacityToColor(Color.White));

                        break;
                }
            }


            // Button Guide
            switch (m_eRollingMenuAlignment)
            {
                // Screen-left hints sit at fixed offsets above the bottom rule: B with the cancel
                // text at left, A with the accept text to its right, and X with the alt text one
                // row lower when enabled; all move with the slide offset.
                case RollingMenuAlignment.ScreenLeft:
                    GameCore.mSpriteBatch.Draw(Globals.mButtonATexture,
                                        new Rectangle((155 + Rectangle.Empty.X) + nOffset + 5, GameCore.mFixedDrawingHeight - 99, 32, 32),
                                        this.ApplyOpacityToColor(Color.White));

                    GameCore.mSpriteBatch.Draw(Globals.mButtonBTexture,
                                        new Rectangle((50 + Rectangle.Empty.X) + nOffset, GameCore.mFixedDrawingHeight - 99, 32, 32),
                                        this.ApplyOpacityToColor(Color.White));

                    GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                     m_szAcceptString,
                                                     new Vector2((195 + Rectangle.Empty.X) + nOffset, (GameCore.mFixedDrawingHeight - 99) + 3),
                                                     this.ApplyOpacityToColor(Color.White),
                                                     0.0f,
                                                     Vector2.Zero,
                                                     0.75f,
                                                     SpriteEffects.None,
                                                     0.0f);

                    GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                     m_szCancelString,
                                                     new Vector2((85 + Rectangle.Empty.X) + nOffset, (GameCore.mFixedDrawingHeight - 99) + 3),
                                                     this.ApplyOpacityToColor(Color.White),
                                                     0.0f,
                                                     Vector2.Zero,
                                                     0.75f,
                                                     SpriteEffects.None,
                                                     0.0f);

                    if (m_bShowPlayAll == true)
                    {
                        GameCore.mSpriteBatch.Draw(Globals.mButtonXTexture,
                                            new Rectangle((92 + Rectangle.Empty.X) + nOffset, GameCore.mFixedDrawingHeight - 73, 32, 32),
                                            this.ApplyOpacityToColor(Color.White));

                        GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                         m_szAltString,
                                                         new Vector2((127 + Rectangle.Empty.X) + nOffset, (GameCore.mFixedDrawingHeight - 73) + 3),
                                                         this.ApplyOpacityToColor(Color.White),
                                                         0.0f,
                                                         Vector2.Zero,
                                                         0.75f,
                                                         SpriteEffects.None,
                                                         0.0f);
                    }
                    break;
                case RollingMenuAlignment.ScreenRight:
                    // Screen-right hints are placed relative to nX, the left end of the separator
                    // lines.
                    int nX = GameCore.mFixedDrawingWidth - (int)fLineEndX + nOffset;
                    GameCore.mSpriteBatch.Draw(Globals.mButtonATexture,
                                        new Rectangle((90 + Rectangle.Empty.X) + nX + nOffset, GameCore.mFixedDrawingHeight - 99, 32, 32),
                                        this.ApplyOpacityToColor(Color.White));

                    GameCore.mSpriteBatch.Draw(Globals.mButtonBTexture,
                                        new Rectangle(Rectangle.Empty.X + nX + nOffset, GameCore.mFixedDrawingHeight - 99, 32, 32),
                                        this.ApplyOpacityToColor(Color.White));

                    GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                     m_szAcceptString,
                                                     new Vector2((125 + Rectangle.Empty.X) + nX + nOffset, (GameCore.mFixedDrawingHeight - 99) + 3),
                                                     this.ApplyOpacityToColor(Color.White),
                                                     0.0f,
                                                     Vector2.Zero,
                                                     0.75f,
                                                     SpriteEffects.None,
                                                     0.0f);

                    GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                     m_szCancelString,
                                                     new Vector2((35 + Rectangle.Empty.X) + nX + nOffset, (GameCore.mFixedDrawingHeight - 99) + 3),
                                                     this.ApplyOpacityToColor(Color.White),
                                                     0.0f,
                                                     Vector2.Zero,
                                                     0.75f,
                                                     SpriteEffects.None,
                                                     0.0f);

                    if (m_bShowPlayAll == true)
                    {
                        GameCore.mSpriteBatch.Draw(Globals.mButtonXTexture,
                                            new Rectangle((42 + Rectangle.Empty.X) + nX + nOffset, GameCore.mFixedDrawingHeight - 73, 32, 32),
                                            this.ApplyOpacityToColor(Color.White));

                        GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont,
                                                         m_szAltString,
                                                         new Vector2((77 + Rectangle.Empty.X) + nX + nOffset, (GameCore.mFixedDrawingHeight - 73) + 3),
                                                         this.ApplyOpacityToColor(Color.White),
                                                         0.0f,
                                                         Vector2.Zero,
                                                         0.75f,
                                                         SpriteEffects.None,
                                                         0.0f);
                    }
                    break;
            }


            // Rolling menu display
            for (int ii = nShortestBound; ii <= nLongestBound; ii++)
            {
                // Row position relative to the centre: rows before the selection get positive
                // values and are drawn higher. Example: extent 10, spin 0 and a row 5 after the
                // selection give -5, fMulti -0.5, opacity 0.5 and a Y five spacings below the
                // start.
                float fPosition = (float)(m_nCurrentIndex - ii + m_fSpinOffset);
                float fMulti = fPosition / (float)m_nExtentEntries;
                // Opacity falls linearly to 0 at the extent; the window never reaches further, so
                // it stays non-negative except during a spin.
                float fOpacity = 1.0f - Math.Abs(fMulti);


                // Positions
                float fXPos = vStartPos.X;
                float fYPos = (vStartPos.Y - (fPosition * fPlayerStringHeight));
                if (m_eTextAlign == TextAlign.Left)
                {
                    // Rows curve back by 40 * fMulti squared, 10 pixels halfway out. The selected
                    // row is nudged forward by up to 10 pixels scaled by 1 - |spin| and the
                    // previous row by |spin|, so the nudge passes from old to new selection as the
                    // spin decays.
                    fXPos -= (Math.Abs((fMulti * fMulti)) * 40.0f);
                    if (m_nCurrentIndex == ii)
                    {
                        fXPos += mc_fSpinOffsetSpeed * (1.0f - Math.Abs(m_fSpinOffset));
                    }
                    else if (m_nPreviousIndex == ii)
                    {
                        fXPos += mc_fSpinOffsetSpeed * Math.Abs(m_fSpinOffset);
                    }
                }
                else
                {
                    // Mirror of the left-aligned curve and nudge for right-aligned text.
                    fXPos += (Math.Abs((fMulti * fMulti)) * 40.0f);
                    if (m_nCurrentIndex == ii)
                    {
                        fXPos -= mc_fSpinOffsetSpeed * (1.0f - Math.Abs(m_fSpinOffset));
                    }
                    else if (m_nPreviousIndex == ii)
                    {
                        fXPos -= mc_fSpinOffsetSpeed * Math.Abs(m_fSpinOffset);
                    }
                }

                fXPos += nOffset;
                

                // Text
                Vector2 vSize = Vector2.Zero;
                int nXOffset = 0;
                // Rows default to white faded by their position; a colour set in m_aoColors
                // replaces the white but keeps the fade.
                Color oOutputColor = this.ApplyOpacityToColor(new Color(new Vector4(Color.White.ToVector3(), fOpacity)));
                SpriteFont oSpriteFont = GameCore.mBasicFont;


                // Get Tag
                this.GetTagAtIndex(ii);


                // Check if colour or alt font exists
                if (m_aoColors[ii] != null)
                {
                    oOutputColor = this.ApplyOpacityToColor(new Color(new Vector4(((Color)m_aoColors[ii]).ToVector3(), fOpacity)));
                }

                // An alt-font flag of true switches the row to the bold italic game font.
                if (m_aoAltFont[ii] != null &&
                    (bool)m_aoAltFont[ii] == true)
                {
                    oSpriteFont = Globals.mGameFontBoldItalic;
                }


                // Delata string
                string szOutputString = m_aszEntries[ii];


                // Delayed load support
                if (ii == m_nCurrentIndex &&
                    (szOutputString == null ||
                     szOutputString == "") &&
                     Opacity == 1.0f)
                {
                    // The selected row fetches its string immediately rather than waiting for
                    // progressive loading, but only once the fade-in has finished.
                    szOutputString = this.GetStringAtIndex(ii);
                }


                // Try/catch incase a character is not supported by the SpriteFont
                try
                {
                    // Rows not loaded yet show the MediaReadingData placeholder in yellow.
                    if (szOutputString == null ||
                        szOutputString == "")
                    {
                        vSize = oSpriteFont.MeasureString(Strings.MediaReadingData) * mc_fTextScale;
                        nXOffset = (m_eTextAlign == TextAlign.Right ? (int)(-vSize.X) : 0);

                        GameCore.mSpriteBatch.DrawString(oSpriteFont,
                                                         Strings.MediaReadingData,
                                                         new Vector2(fXPos + nXOffset, fYPos),
                                                         this.ApplyOpacityToColor(new Color(new Vector4(Color.Yellow.ToVector3(), fOpacity))),
                                                         0.0f,
                                                         Vector2.Zero,
                                                         1.0f,
                                                         SpriteEffects.None,
                                                         0.0f);
                    }
                    else
                    {
                        vSize = oSpriteFont.MeasureString(szOutputString) * mc_fTextScale;

                        if (m_eRollingMenuAlignment == RollingMenuAlignment.PlacedRight)
                        {
                            // Example: a 200-pixel bounds width allows 170 pixels. Characters are
                            // dropped one at a time until the text plus "..." fits, and the
                            // trimmed form with "..." is stored back so later frames measure a
                            // string that already fits and skip the loop.
                            if (vSize.X > (mc_fMaxRightPlacedEntrySizePerc * Bounds.Width))
                            {
                                while (vSize.X > (mc_fMaxRightPlacedEntrySizePerc * Bounds.Width))
                                {
                                    szOutputString = szOutputString.Substring(0, szOutputString.Length - 1);
                                    vSize = oSpriteFont.MeasureString(szOutputString + "...") * mc_fTextScale;
                                }

                                m_aszEntries[ii] = szOutputString + "...";
                            }
                        }

                        nXOffset = (m_eTextAlign == TextAlign.Right ? (int)(-vSize.X) : 0);

                        GameCore.mSpriteBatch.DrawString(oSpriteFont,
                                                         szOutputString,
                                                         new Vector2(fXPos + nXOffset, fYPos),
                                                         oOutputColor,
                                                         0.0f,
                                                         Vector2.Zero,
                                                         1.0f,
                                                         SpriteEffects.None,
                                                         0.0f);
                    }
                }
                catch
                {
                    // Rows the font cannot render show red InvalidCharacters text in the same
                    // place.
                    vSize = oSpriteFont.MeasureString(Strings.InvalidCharacters) * mc_fTextScale;
                    nXOffset = (m_eTextAlign == TextAlign.Right ? (int)(-vSize.X) : 0);

                    GameCore.mSpriteBatch.DrawString(oSpriteFont,
                                                     Strings.InvalidCharacters,
                                                     new Vector2(fXPos + nXOffset, fYPos),
                                                     this.ApplyOpacityToColor(new Color(new Vector4(Color.Red.ToVector3(), fOpacity))),
                                                     0.0f,
                                                     Vector2.Zero,
                                                     1.0f,
                                                     SpriteEffects.None,
                                                     0.0f);
                }


                // Selection Point
                if (m_nCurrentIndex == ii ||
                    (m_nPreviousIndex == ii && m_fSpinOffset != 0.0f))
                {
                    // The marker is drawn on the selected row and, mid-spin, on the previous row;
                    // the current marker's opacity rises with 1 - |spin| while the previous one's
                    // falls with |spin|.
                    float fPointOpacity = 1.0f;
                    if (m_nCurrentIndex == ii)
                    {
                        fPointOpacity = 1.0f - Math.Abs(m_fSpinOffset);
                    }
                    else if (m_nPreviousIndex == ii)
                    {
                        fPointOpacity = Math.Abs(m_fSpinOffset);
                    }

                    // The marker sits 12 pixels before the row's start point, on the side facing
                    // away from the text, at the text's vertical middle, rotated by
                    // m_fSelectedPointRotation.
                    int nPointXOffset = 12;
                    if (m_eTextAlign == TextAlign.Right)
                    {
                        nPointXOffset = -12;
                    }

                    GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                                        new Rectangle((int)fXPos - nPointXOffset, (int)(fYPos + (vSize.Y * 0.5f)), 9, 9),
                                        null,
                                        this.ApplyOpacityToColor(new Color((byte)255, (byte)255, (byte)255, (byte)(255.0f * fPointOpacity))),
                                        m_fSelectedPointRotation,
                                        new Vector2(0.5f, 0.5f),
                                        SpriteEffects.None,
                                        0.0f);
                }

                switch (m_eRollingMenuAlignment)
                {
                    case RollingMenuAlignment.ScreenLeft:
                        // Left menus record the right end of each row for the panel; right menus
                        // record the left end, since right-aligned text ends at fXPos.
                        if (ms_fMaxXRender < (fXPos + vSize.X))
                        {
                            ms_fMaxXRender = fXPos + vSize.X;
                        }

                        if (ms_fLeftMaxOpacity < this.Opacity)
                        {
                            ms_fLeftMaxOpacity = this.Opacity;
                        }

                        break;
                    case RollingMenuAlignment.ScreenRight:
                        if (ms_fMinXRender > (fXPos - vSize.X))
                        {
                            ms_fMinXRender = fXPos - vSize.X;
                        }

                        if (ms_fRightMaxOpacity < this.Opacity)
                        {
                            ms_fRightMaxOpacity = this.Opacity;
                        }

                        break;
                }
            }

            DrawBorderToScreen();
            // Tells the next RenderBackSurface call that extents were recorded.
            ms_bRenderedLastFrame = true;
        }

        /// <summary>
        /// Returns the cached tag for a row, filling it on first access from whichever source is
        /// bound; a missing tag array or an out-of-range index gives null. Without a bound source,
        /// tags stay whatever callers placed in Tags.
        /// </summary>
        public object GetTagAtIndex(int nIndex)
        {
            if (m_aoTags != null &&
                nIndex >= 0 &&
                nIndex < m_aoTags.Length)
            {
                if (m_aoTags[nIndex] == null)
                {
                    if (m_oSongCollection != null)
                    {
                        m_aoTags[nIndex] = m_oSongCollection[nIndex];
                    }
                    else if (m_oAlbumCollection != null)
                    {
                        m_aoTags[nIndex] = m_oAlbumCollection[nIndex];
                    }
                    else if (m_oArtistCollection != null)
                    {
                        m_aoTags[nIndex] = m_oArtistCollection[nIndex];
                    }
                    else if (m_oGenreCollection != null)
                    {
                        m_aoTags[nIndex] = m_oGenreCollection[nIndex];
                    }
                    else if (m_oPlaylistCollection != null)
                    {
                        m_aoTags[nIndex] = m_oPlaylistCollection[nIndex];
                    }
                    else if (m_oArtist != null)
                    {
                        // Row 0 maps to the artist's full song collection and row i to album i-1,
                        // matching the extra row counted by the SourceCollection setter.
                        if (nIndex == 0)
                        {
                            m_aoTags[nIndex] = m_oArtist.Songs;
                        }
                        else
                        {
                            m_aoTags[nIndex] = m_oArtist.Albums[nIndex - 1];
                        }
                    }
                    else if (m_oNetworkSessionCollection != null)
                    {
                        m_aoTags[nIndex] = m_oNetworkSessionCollection[nIndex];
                    }
                    else if (m_oVisList != null)
                    {
                        m_aoTags[nIndex] = (IVisualizer)m_oVisList[nIndex];
                    }
                }

                return m_aoTags[nIndex];
            }

            return null;
        }

        /// <summary>
        /// Runs once per frame while visible: hides the menu when a fade-out ends, paces
        /// progressive loading, advances the title timer, turns hold time into scroll speed, decays
        /// the spin and keeps the selection in range.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (this.IsVisible == false)
            {
                return;
            }

            base.Update(gameTime);

            // A fade-out only ends here: once opacity reaches 0 the menu hides itself.
            if (Opacity == 0.0f)
            {
                this.IsVisible = false;
                return;
            }

            // Loading runs only while the menu is fully opaque. With a delay of 1 it alternates
            // idle and loading frames, so 100 entries take about 200 frames.
            if (m_nEntryLoadingIndex < this.NumEntries &&
                this.Opacity == 1.0f)
            {
                if (m_nFramesSinceLastEntryLoad >= m_nEntryLoadingDelay)
                {
                    for (int ii = m_nEntryLoadingIndex; ii < this.NumEntries; ii++)
                    {
                        if (m_aszEntries[ii] == null ||
                            m_aszEntries[ii] == "")
                        {
                            GetStringAtIndex(ii);
                            GetTagAtIndex(ii);

                            m_nEntryLoadingIndex = ii;
                            break;
                        }
                    }

                    m_nEntryLoadingIndex++;
                    m_nFramesSinceLastEntryLoad = 0;
                }
                else
                {
                    m_nFramesSinceLastEntryLoad++;
                }

                if (m_nEntryLoadingIndex >= this.NumEntries)
                {
                    // Loading just completed, so the 0.5-second title animation starts.
                    m_fTimeSinceAllEntriesLoaded = 0.0f;
                }
            }
            else if (m_fTimeSinceAllEntriesLoaded < mc_fMaxEntryLoadedSmoothTime)
            {
                // The timer is clamped at its maximum, which ends the loading display.
                m_fTimeSinceAllEntriesLoaded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (m_fTimeSinceAllEntriesLoaded > mc_fMaxEntryLoadedSmoothTime)
                {
                    m_fTimeSinceAllEntriesLoaded = mc_fMaxEntryLoadedSmoothTime;
                }
            }

            //Check direction input
            if (m_fTimeDirectionHeld > 5.0f)
            {
                // After more than 5 seconds held, the selection jumps 2 rows every frame following
                // player one's stick and notifies each frame; after more than 4 seconds it moves 1
                // row per frame. Both paths bypass the spin animation.
                if (SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Left.Y > 0.0f)
                {
                    m_nCurrentIndex -= 2;
                }
                else if (SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Left.Y < 0.0f)
                {
                    m_nCurrentIndex += 2;
                }

                // Clamps to the first and last row.
                if (m_nCurrentIndex < 0)
                {
                    m_nCurrentIndex = 0;
                }
                else if (m_nCurrentIndex >= this.NumEntries)
                {
                    m_nCurrentIndex = this.NumEntries - 1;
                }

                if (SelectedItemChanged != null)
                {
                    SelectedItemChanged(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                }
            }
            else if (m_fTimeDirectionHeld > 4.0f)
            {
                if (SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Left.Y > 0.0f)
                {
                    m_nCurrentIndex -= 1;
                }
                else if (SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Left.Y < 0.0f)
                {
                    m_nCurrentIndex += 1;
                }

                if (m_nCurrentIndex < 0)
                {
                    m_nCurrentIndex = 0;
                }
                else if (m_nCurrentIndex >= this.NumEntries)
                {
                    m_nCurrentIndex = this.NumEntries - 1;
                }

                if (SelectedItemChanged != null)
                {
                    SelectedItemChanged(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                }
            }
            else if (m_fTimeDirectionHeld > 3.0f)
            {
                // Under 4 seconds, holding only speeds up the spin decay: 6 above 3 seconds, 3
                // above 2, the hold time itself between 1 and 2, otherwise 1.
                m_fSpinSpeedBoost = 6.0f;
            }
            else if (m_fTimeDirectionHeld > 2.0f)
            {
                m_fSpinSpeedBoost = 3.0f;
            }
            else if (m_fTimeDirectionHeld > 1.0f)
            {
                m_fSpinSpeedBoost = m_fTimeDirectionHeld;
            }
            else
            {
                m_fSpinSpeedBoost = 1.0f;
            }

            // Apply spin offset
            if (m_fSpinOffset != 0.0f)
            {
                // The offset moves toward 0 at 10 * boost rows per second without crossing it.
                // Example at 60 frames per second: boost 1 takes about 6 frames from 1 to 0, boost
                // 6 one frame; since UpdateInput steps only at 0, this sets the scroll rate.
                if (m_fSpinOffset < 0.0f)
                {
                    m_fSpinOffset += (mc_fSpinOffsetSpeed * m_fSpinSpeedBoost) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fSpinOffset > 0.0f)
                    {
                        m_fSpinOffset = 0.0f;
                    }
                }
                else
                {
                    m_fSpinOffset -= (mc_fSpinOffsetSpeed * m_fSpinSpeedBoost) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fSpinOffset < 0.0f)
                    {
                        m_fSpinOffset = 0.0f;
                    }
                }
            }
            else
            {
                // The marker spins at 3 radians per second only while no spin is in progress.
                m_fSelectedPointRotation += (float)gameTime.ElapsedGameTime.TotalSeconds * 3.0f;
            }

            // Catches a selection left past the end after the row count shrinks, returning it to
            // the first row. With zero entries this fires every frame with index 0 and a null tag.
            if (m_nCurrentIndex >= this.NumEntries)
            {
                m_nCurrentIndex = 0;

                if (SelectedItemChanged != null)
                {
                    SelectedItemChanged(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                }
            }
        }

        /// <summary>
        /// Returns true for every visible, non-transparent menu, consuming input even when nothing
        /// changes; otherwise the base class decides.
        /// </summary>
        public override bool UpdateInput()
        {
            if (this.IsVisible == false ||
                this.Opacity == 0.0f)
            {
                return base.UpdateInput();
            }

            //Check if direction held
            bool bDirectionHeld = (((SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Left.Y > 0.5f) || SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.Two).ThumbSticks.Left.Y > 0.5f || SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.Three).ThumbSticks.Left.Y > 0.5f || SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.Four).ThumbSticks.Left.Y > 0.5f) || SensorXNAKeyboard.IsKeyDown(Keys.Up));

            // Up means any of the four pads with left stick Y above 0.5 or the Up key; down is
            // below -0.5 or the Down key. Last frame's states detect a reversal.
            bool bDirectionPrevState = ((SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.One).ThumbSticks.Left.Y > 0.5f ||
                                        SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.Two).ThumbSticks.Left.Y > 0.5f ||
                                        SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.Three).ThumbSticks.Left.Y > 0.5f ||
                                        SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.Four).ThumbSticks.Left.Y > 0.5f) ||
                                         SensorXNAKeyboard.WasKeyDown(Keys.Up));

            bool bInverseDirectionHeld = ((SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Left.Y < -0.5f ||
                                           SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.Two).ThumbSticks.Left.Y < -0.5f ||
                                           SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.Three).ThumbSticks.Left.Y < -0.5f ||
                                           SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.Four).ThumbSticks.Left.Y < -0.5f) ||
                                          SensorXNAKeyboard.IsKeyDown(Keys.Down));

            bool bInverseDirectionPrevState = ((SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.One).ThumbSticks.Left.Y < -0.5f ||
                                                SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.Two).ThumbSticks.Left.Y < -0.5f ||
                                                SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.Three).ThumbSticks.Left.Y < -0.5f ||
                                                SensorXNAGamePad.GetPreviousGamePadState(PlayerIndex.Four).ThumbSticks.Left.Y < -0.5f) ||
                                               SensorXNAKeyboard.WasKeyDown(Keys.Down));


            // Reversing direction resets the hold timer; holding the same direction adds the frame
            // time from GameCore.
            if (bDirectionHeld == true)
            {
                if (bInverseDirectionPrevState == true)
                {
                    m_fTimeDirectionHeld = 0.0f;
                }
                else
                {
                    m_fTimeDirectionHeld += (float)(GameCore.mGameTime.ElapsedGameTime.TotalSeconds);
                }
            }
            else if (bInverseDirectionHeld == true)
            {
                if (bDirectionPrevState == true)
                {
                    m_fTimeDirectionHeld = 0.0f;
                }
                else
                {
                    m_fTimeDirectionHeld += (float)(GameCore.mGameTime.ElapsedGameTime.TotalSeconds);
                }
            }


            // A step is taken only once the previous spin has fully decayed.
            if (m_fSpinOffset == 0.0f)
            {
                if (bDirectionHeld == true)
                {
                    // Stepping up decrements the index. At the top it clamps with no animation but
                    // still notifies and consumes input; otherwise a spin of 1 keeps every row
                    // where it was drawn before the step, and the list then rolls down as it
                    // decays.
                    m_nCurrentIndex--;
                    if (m_nCurrentIndex < 0)
                    {
                        m_nCurrentIndex = 0;
                    }
                    else
                    {
                        m_nPreviousIndex = m_nCurrentIndex + 1;
                        m_fSpinOffset = 1.0f;
                    }

                    if (SelectedItemChanged != null)
                    {
                        SelectedItemChanged(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                    }
                    return true;
                }
                else if (bInverseDirectionHeld == true)
                {
                    // Mirror for stepping down: the index clamps at the last row, otherwise the
                    // spin starts at -1 and the list rolls up.
                    m_nCurrentIndex++;
                    if (m_nCurrentIndex >= this.NumEntries)
                    {
                        m_nCurrentIndex = this.NumEntries - 1;
                    }
                    else
                    {
                        m_nPreviousIndex = m_nCurrentIndex - 1;
                        m_fSpinOffset = -1.0f;
                    }

                    if (SelectedItemChanged != null)
                    {
                        SelectedItemChanged(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                    }
                    return true;
                }

                // The hold timer resets only when no direction is held and the spin has settled.
                m_fTimeDirectionHeld = 0.0f;
                PlayerIndex? eAPressedIndex = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? eXPressedIndex = SensorXNAGamePad.WasXJustPressed();
                // A on any pad, or Enter, activates the current row if it is valid, recording the
                // pad when a pad was used.
                if (eAPressedIndex != null ||
                    SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter) == true)
                {
                    if (eAPressedIndex != null)
                    {
                        m_eLastInputIndex = (PlayerIndex)eAPressedIndex;
                    }

                    if (MenuItemActivated != null &&
                        m_nCurrentIndex >= 0 &&
                        m_nCurrentIndex < this.NumEntries)
                    {
                        MenuItemActivated(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                    }

                    return true;
                }
                else if (eXPressedIndex != null ||
                         SensorXNAKeyboard.WasKeyJustPressed(Keys.RightShift) == true)
                {
                    if (eXPressedIndex != null)
                    {
                        m_eLastInputIndex = (PlayerIndex)eXPressedIndex;
                    }

                    // X or RightShift raises the secondary event with the current row, or with -1
                    // and null when there is no valid row, such as in an empty menu.
                    if (MenuItemActivatedSecondary != null &&
                        m_nCurrentIndex >= 0 &&
                        m_nCurrentIndex < this.NumEntries)
                    {
                        MenuItemActivatedSecondary(m_nCurrentIndex, this.GetTagAtIndex(m_nCurrentIndex));
                    }
                    else if (MenuItemActivatedSecondary != null)
                    {
                        MenuItemActivatedSecondary(-1, null);
                    }

                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the slide direction, starts the fade-in, shows the menu and makes it focusable;
        /// ParentFrame must be set, since focus is requested from it.
        /// </summary>
        public void FadeIn(SlideDirection eSlideDirection)
        {
            m_eSlideDirection = eSlideDirection;
            ((ControlFader)this.ControlAnimator).FadeIn();
            this.IsVisible = true;

            this.IsFocusable = true;
            this.ParentFrame.FocusControl(this);
        }

        /// <summary>
        /// The menu stays visible so the fade-out and slide can be drawn; Update hides it once
        /// opacity reaches 0. It stops being focusable right away.
        /// </summary>
        public void FadeOut(SlideDirection eSlideDirection)
        {
            m_eSlideDirection = eSlideDirection;
            ((ControlFader)this.ControlAnimator).FadeOut();
            this.IsVisible = true;

            this.IsFocusable = false;
        }

        #endregion
    }
}
