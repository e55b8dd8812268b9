/*
 * Shows a centered, translucent panel with ten accomplishment rows for one signed-in gamer at a
 * time, lets the user cycle through gamers, and returns to the main menu on confirm or back.
 * LoadContent builds the controls, and Activate relies on it having run first. Activate rebuilds
 * the gamer name and picture lists from the four signed-in slots, adds an all-locked
 * accomplishment array to the game config for any gamertag it lacks, then selects a gamer and
 * settles the animations. SetPlayer copies the outgoing name, picture and neighbour labels into
 * overlapping "ghost" controls that fade out while the real controls fade in with the new values.
 * It also recolors the rows from the gamer's config array. Update turns trigger, page-key and
 * confirm/back input into SetPlayer calls or a close, and BeginRender ties the panel's opacity to
 * the open/close progress.
 */
using System.Collections.Generic;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;
using Gravity.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Gravity.Screens
{
    public class AccomplishmentsScreen : Screen
    {
        #region Member Variables and Constants
        /// <summary>
        /// Centers the 850x595 panel on the fixed drawing area by subtracting half its size, for
        /// example X = width/2 - 425; 297 is half of 595 rounded down by integer arithmetic.
        /// </summary>
        private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 425, GameCore.mFixedDrawingHeight / 2 - 297);
        private const int mc_nWidth = 850;
        private const int mc_nHeight = 595;

        private Frame m_oMainFrame;

        private Control m_oCtrlPlayerIcon;
        private Control m_oCtrlPlayerIconGhost;

        private Label m_oLblPlayerName;
        private Label m_oLblPlayerNameGhost;

        private Control m_oCtrlPreviousPlayer;
        private Label m_oLblPreviousPlayer;
        private Label m_oLblPreviousPlayerGhost;
        private Control m_oCtrlNextPlayer;
        private Label m_oLblNextPlayer;
        private Label m_oLblNextPlayerGhost;

        /// <summary>
        /// These five lists are parallel and are filled together in LoadContent, so index i in each
        /// refers to the same accomplishment row, 0 to 9.
        /// </summary>
        private List<Frame> m_oAccompFrames = new List<Frame>();
        private List<Control> m_oAccompUnlockIcons = new List<Control>();
        private List<Label> m_oAccompUnlockTitles = new List<Label>();
        private List<Label> m_oAccompUnlockTexts = new List<Label>();
        private List<Label> m_oAccompUnlockLevels = new List<Label>();

        /// <summary>
        /// Names and textures are parallel, with one entry per signed-in gamer, and both are
        /// indexed by m_nCurrentNameIndex.
        /// </summary>
        private List<string> m_oNames = new List<string>();
        private List<Texture2D> m_oTextures = new List<Texture2D>();

        /// <summary>
        /// -1 means no gamer is selected, and SetPlayer then shows the placeholder.
        /// </summary>
        private int m_nCurrentNameIndex = -1;
        #endregion


        #region Construction
        /// <summary>
        /// The base is given a 1x1 placeholder rectangle, which is replaced here by the centered
        /// bounds.
        /// </summary>
        public AccomplishmentsScreen(Microsoft.Xna.Framework.Game game)
            : base(0, 0, 1, 1, game, null)
        {
            mBounds = new Rectangle(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight);
            // Matches the NonPremultiplied state that Render uses for its own SpriteBatch pass.
            mScreenBlendMode = BlendState.NonPremultiplied;
        }
        #endregion

        #region Essential Method Overrides
        public override void Activate()
        {
            base.Activate();
            // Resets any close request left from the last time the screen was shown.
            mNextState = GameStateSwitch.None;

            // Need to reload these, since you may have signed in someone new...
            // We don't remove signed out people from the list because it might prove useful to remember them.
            m_oNames.Clear();
            m_oTextures.Clear();
            // Empty slots are skipped, so list positions don't match slot numbers: with gamers in
            // slots 0 and 2, the name at index 1 comes from slot 2.
            for (int i = 0; i < 4; ++i)
            {
                if (GravityCore.Instance.m_oSignedInGamers[i] != null)
                {
                    m_oNames.Add(GravityCore.Instance.m_oSignedInGamers[i].Gamertag);

                    // The entry is seeded only when the config is loaded, so that SetPlayer later
                    // finds an array for this gamertag instead of treating the gamer as having no
                    // data.
                    if (Globals.mGameConfig != null && Globals.mGameConfig.AccompDict.ContainsKey(GravityCore.Instance.m_oSignedInGamers[i].Gamertag) == false)
                    {
                        // Store as 0 to indicate locked
                        int[] oAccompArray = new int[10];
                        for (int j = 0; j < oAccompArray.Length; ++j)
                        {
                            oAccompArray[j] = 0;
                        }
                        Globals.mGameConfig.AccompDict.Add(GravityCore.Instance.m_oSignedInGamers[i].Gamertag, oAccompArray);
                    }

                    // Falls back to a stock texture when there is no profile, so m_oTextures keeps
                    // the same count as m_oNames.
                    if (GravityCore.Instance.m_oSignedInProfiles[i] != null)
                        m_oTextures.Add(GravityCore.Instance.m_oSignedInProfiles[i].GamerPicture);
                    else
                        m_oTextures.Add(GameCore.mContent.Load<Texture2D>("HUD\\ScreenBack"));
                }
            }
            // With no signed-in gamers, -1 puts up the "NO PLAYER FOUND!" placeholder.
            if (m_oNames.Count > 0)
                SetPlayer(0, false);
            else
                SetPlayer(-1, false);

            // SetPlayer has just started fades, and finishing them at once shows the selected
            // gamer already in place, with no slide-in when the screen opens.
            ClearGUIAnimations();
        }

        /// <summary>
        /// Finishes running animations and resets the visibility of the player switching controls
        /// </summary>
        public void ClearGUIAnimations()
        {
            // Need to clear here so we can do that magic if they repeatedly flip back and forth...
            (m_oCtrlPlayerIconGhost.ControlAnimator as ControlFader).FinishNow();
            (m_oLblPlayerNameGhost.ControlAnimator as ControlFader).FinishNow();
            (m_oLblPreviousPlayerGhost.ControlAnimator as ControlFader).FinishNow();
            (m_oLblNextPlayerGhost.ControlAnimator as ControlFader).FinishNow();
            (m_oLblNextPlayer.ControlAnimator as ControlFader).FinishNow();
            (m_oLblPreviousPlayer.ControlAnimator as ControlFader).FinishNow();
            (m_oCtrlPlayerIcon.ControlAnimator as ControlFader).FinishNow();
            (m_oLblPlayerName.ControlAnimator as ControlFader).FinishNow();


            // Ghosts are hidden in both branches because they are needed only while a switch is
            // animating. The arrows and neighbour labels appear only when there are at least two
            // gamers to cycle between.
            if (m_oNames.Count > 1)
            {
                m_oCtrlPlayerIconGhost.IsVisible = m_oLblPlayerNameGhost.IsVisible = m_oLblPreviousPlayerGhost.IsVisible = m_oLblNextPlayerGhost.IsVisible = false;
                m_oCtrlNextPlayer.IsVisible = m_oLblNextPlayer.IsVisible =
                    m_oLblPreviousPlayer.IsVisible = m_oCtrlPreviousPlayer.IsVisible = true;
            }
            else
            {
                m_oCtrlPlayerIconGhost.IsVisible = m_oLblPlayerNameGhost.IsVisible = m_oLblPreviousPlayerGhost.IsVisible = m_oLblNextPlayerGhost.IsVisible =
                    m_oCtrlNextPlayer.IsVisible = m_oLblNextPlayer.IsVisible =
                    m_oLblPreviousPlayer.IsVisible = m_oCtrlPreviousPlayer.IsVisible = false;
            }
        }

        public override void LoadContent()
        {
            // The template supplies the named child controls, such as "PlayerIcon", that are
            // looked up below through AutoCreateDictionary.
            GUITemplate oTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\AccompScreen");

            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidth, mc_nHeight);
            m_oMainFrame.AutoCreateChildControls(oTemplate);

            // Alpha 200 of 255 makes the black background mostly opaque.
            m_oMainFrame.BackColor = new Color((byte)0, (byte)0, (byte)0, (byte)200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            m_oCtrlPlayerIcon = m_oMainFrame.AutoCreateDictionary["PlayerIcon"];
            m_oCtrlPlayerIcon.ControlAnimator = new SlidingControlFader(25, 0.25f);

            // Each ghost is built from the same config entry as its real control, so it overlaps
            // it exactly. It starts at opacity 0 and shows only the outgoing value while a switch
            // animates.
            m_oCtrlPlayerIconGhost = new Control(Rectangle.Empty, m_oMainFrame);
            m_oCtrlPlayerIconGhost.UpdateFromConfig(oTemplate.ConfigDictionary["PlayerIcon"]);
            m_oCtrlPlayerIconGhost.Opacity = 0.0f;
            m_oCtrlPlayerIconGhost.ControlAnimator = new SlidingControlFader(25, 0.25f);


            m_oLblPlayerName = m_oMainFrame.AutoCreateDictionary["PlayerName"] as Label;
            m_oLblPlayerName.ControlAnimator = new SlidingControlFader(25, 0.25f);
            m_oLblPlayerNameGhost = new Label(Rectangle.Empty, m_oMainFrame);
            m_oLblPlayerNameGhost.UpdateFromConfig(oTemplate.ConfigDictionary["PlayerName"]);
            m_oLblPlayerNameGhost.Opacity = 0.0f;
            m_oLblPlayerNameGhost.ControlAnimator = new SlidingControlFader(25, 0.25f);

            m_oCtrlPreviousPlayer = m_oMainFrame.AutoCreateDictionary["PreviousPlayerIcon"];
            // Update sets CurrentScale on this enforcer to make the arrow bump when the selection
            // moves.
            m_oCtrlPreviousPlayer.ControlAnimator = new ControlSizeEnforcer(2);
            m_oLblPreviousPlayer = m_oMainFrame.AutoCreateDictionary["PreviousPlayerLabel"] as Label;
            m_oLblPreviousPlayer.ControlAnimator = new ControlFader(0.25f);
            m_oLblPreviousPlayerGhost = new Label(Rectangle.Empty, m_oMainFrame);
            m_oLblPreviousPlayerGhost.UpdateFromConfig(oTemplate.ConfigDictionary["PreviousPlayerLabel"]);
            m_oLblPreviousPlayerGhost.Opacity = 0;
            m_oLblPreviousPlayerGhost.ControlAnimator = new ControlFader(0.25f);

            m_oCtrlNextPlayer = m_oMainFrame.AutoCreateDictionary["NextPlayerIcon"];
            m_oCtrlNextPlayer.ControlAnimator = new ControlSizeEnforcer(2);
            m_oLblNextPlayer = m_oMainFrame.AutoCreateDictionary["NextPlayerLabel"] as Label;
            m_oLblNextPlayer.ControlAnimator = new ControlFader(0.25f);
            m_oLblNextPlayerGhost = new Label(Rectangle.Empty, m_oMainFrame);
            m_oLblNextPlayerGhost.UpdateFromConfig(oTemplate.ConfigDictionary["NextPlayerLabel"]);
            m_oLblNextPlayerGhost.Opacity = 0;
            m_oLblNextPlayerGhost.ControlAnimator = new ControlFader(0.25f);


            // Each row's placement comes from the main template entries "Accomp1" to "Accomp10" (i
            // = 0 reads "Accomp1"), and its inner icon, title, text and level come from the shared
            // sub-template.
            GUITemplate oUnlockSubTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\UnlockSubFrame");
            // Load our accomplishments individually now, so that they can vary in size by individual basis...
            for (int i = 0; i < 10; ++i)
            {
                Frame oAccompFrame = new Frame(Rectangle.Empty, m_oMainFrame);
                oAccompFrame.UpdateFromConfig(oTemplate.ConfigDictionary["Accomp" + (i + 1).ToString()]);
                // Lets opacity set on the row frame, for example by BeginRender, carry through to
                // its icon, title, text and level children.
                oAccompFrame.ApplyOpacityToChildren = true;
                oAccompFrame.AutoCreateChildControls(oUnlockSubTemplate);

                (oAccompFrame.AutoCreateDictionary["UnlockText"] as Label).Text = "\t" + Accomplishments.Descriptions[i];   // Tab in to indent the first line for a nice block effect!
                (oAccompFrame.AutoCreateDictionary["UnlockTitle"] as Label).Text = Accomplishments.Names[i];

                m_oAccompFrames.Add(oAccompFrame);
                m_oAccompUnlockIcons.Add(oAccompFrame.AutoCreateDictionary["UnlockIcon"]);
                m_oAccompUnlockTitles.Add(oAccompFrame.AutoCreateDictionary["UnlockTitle"] as Label);
                m_oAccompUnlockTexts.Add(oAccompFrame.AutoCreateDictionary["UnlockText"] as Label);
                m_oAccompUnlockLevels.Add(oAccompFrame.AutoCreateDictionary["UnlockLevel"] as Label);
            }

            base.LoadContent();
        }

        public override void BeginRender()
        {
            // Skipped once the screen is fully open and opaque. While opening or closing, the
            // frame and its direct child controls follow mPercentOpened each frame.
            if (ScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
                return;

            m_oMainFrame.Opacity = mPercentOpened;

            for (int i = 0; i < m_oMainFrame.Controls.Count; ++i)
            {
                m_oMainFrame.Controls[i].Opacity = mPercentOpened;
            }
        }

        public override void Render()
        {
            // The panel draws in its own Begin/End pass before the base render runs.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();

            base.Render();
        }

        public override void EndRender()
        {
        }
        #endregion

        #region GUI Methods
        /// <summary>
        /// Handle ALL aspects of player changes, including updating GUI component data
        /// </summary>
        public void SetPlayer(int index, bool bMoveRight)
        {
            // Stored before branching, so that Update's wrap-around arithmetic always starts from
            // the index last shown.
            m_nCurrentNameIndex = index;

            if (index == -1)
            {
                // No ghost fades run here, and the guard on the config lookup below keeps this
                // placeholder text from being used as a dictionary key.
                m_oLblPlayerName.Text = "NO PLAYER FOUND!";
                m_oLblPlayerName.Font = Globals.mGameFontBoldItalic;
                m_oCtrlPlayerIcon.BackTexture = Accomplishments.LockedTexture;
            }
            else
            {
                // The ghost takes the outgoing text and slides out in the same direction the new
                // text slides in, giving a carousel effect; bMoveRight is true when moving to the
                // next gamer.
                m_oLblPlayerNameGhost.Text = m_oLblPlayerName.Text;
                (m_oLblPlayerNameGhost.ControlAnimator as SlidingControlFader).FadeOut(bMoveRight ? SlideDirection.Right : SlideDirection.Left);
                m_oLblPlayerName.Text = m_oNames[index];
                m_oLblPlayerName.Font = GameCore.mBasicFont;
                (m_oLblPlayerName.ControlAnimator as SlidingControlFader).FadeIn(bMoveRight ? SlideDirection.Right : SlideDirection.Left);

                m_oCtrlPlayerIconGhost.BackTexture = m_oCtrlPlayerIcon.BackTexture;
                (m_oCtrlPlayerIconGhost.ControlAnimator as SlidingControlFader).FadeOut(bMoveRight ? SlideDirection.Right : SlideDirection.Left);
                m_oCtrlPlayerIcon.BackTexture = m_oTextures[index];
                (m_oCtrlPlayerIcon.ControlAnimator as SlidingControlFader).FadeIn(bMoveRight ? SlideDirection.Right : SlideDirection.Left);

                if (m_oNames.Count > 1)
                {
                    // Neighbours wrap around. With 3 names and the current index 0, previous is 2
                    // and next is 1.
                    int nPrevIndex = m_nCurrentNameIndex - 1;
                    if (nPrevIndex < 0)
                        nPrevIndex = m_oNames.Count - 1;

                    int nNextIndex = m_nCurrentNameIndex + 1;
                    if (nNextIndex >= m_oNames.Count)
                        nNextIndex = 0;

                    m_oLblPreviousPlayerGhost.Text = m_oLblPreviousPlayer.Text;
                    (m_oLblPreviousPlayerGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblPreviousPlayer.Text = m_oNames[nPrevIndex];
                    (m_oLblPreviousPlayer.ControlAnimator as ControlFader).FadeIn();

                    m_oLblNextPlayerGhost.Text = m_oLblNextPlayer.Text;
                    (m_oLblNextPlayerGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblNextPlayer.Text = m_oNames[nNextIndex];
                    (m_oLblNextPlayer.ControlAnimator as ControlFader).FadeIn();

                    // The ghosts become visible only for the fade, and ClearGUIAnimations hides
                    // them again.
                    m_oCtrlPlayerIconGhost.IsVisible = m_oLblPlayerNameGhost.IsVisible = m_oLblPreviousPlayerGhost.IsVisible = m_oLblNextPlayerGhost.IsVisible = true;
                }
            }



            int[] oAccompArray = null;
            // The lookup key is the displayed name, which equals m_oNames[index] here. With no
            // config or no entry, oAccompArray stays null and every row shows as locked.
            if (index != -1 && Globals.mGameConfig != null && Globals.mGameConfig.AccompDict.ContainsKey(m_oLblPlayerName.Text))
            {
                oAccompArray = Globals.mGameConfig.AccompDict[m_oLblPlayerName.Text];
            }


            for (int nIndex = 0; nIndex < 10; ++nIndex)
            {
                // Each stored int is cast to AccomplishmentLevel for the level label; a stored 0
                // also counts as locked for the icon and colors below.
                Accomplishments.SetAccomplishmentLevelLabel(m_oAccompUnlockLevels[nIndex], oAccompArray != null ? (AccomplishmentLevel)oAccompArray[nIndex] : default(AccomplishmentLevel));
                if (oAccompArray == null || oAccompArray[nIndex] == 0)
                {
                    m_oAccompUnlockIcons[nIndex].BackTexture = Accomplishments.LockedTexture;
                    m_oAccompUnlockTexts[nIndex].ForeColor = Color.LightGray;
                    m_oAccompUnlockTitles[nIndex].ForeColor = Color.LightGray;
                }
                else
                {
                    m_oAccompUnlockIcons[nIndex].BackTexture = Accomplishments.UnlockedTextures[nIndex];
                    m_oAccompUnlockTexts[nIndex].ForeColor = Color.White;
                    m_oAccompUnlockTitles[nIndex].ForeColor = Color.White;
                }
            }
        }

        public override bool ProcessMouse(LorlaRix.Sensor.MouseEvent mouseEvent, LorlaRix.Sensor.MouseButtons mouseButton)
        {
            return base.ProcessMouse(mouseEvent, mouseButton);
        }
        #endregion

        #region Update Methods
        public override GameStateSwitch Update(GameTime gameTime)
        {
            // Input is handled only while fully open, so key presses during the open/close
            // transition are ignored.
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                // Input
                PlayerIndex? oPlayerIndex = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? oPlayerIndex2 = SensorXNAGamePad.WasBJustPressed();
                // Any of these four inputs requests a close, but it is acted on only in a frame
                // where the selection did not change.
                bool bCloseMenu = oPlayerIndex.HasValue || oPlayerIndex2.HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter) || SensorXNAKeyboard.WasKeyJustPressed(Keys.Back);

                if (m_oNames.Count > 1)
                {
                    // The left trigger must cross the 0.5 threshold in this frame. Left/PageUp is
                    // checked first, so if both directions fire in the same frame, moving to the
                    // previous gamer wins.
                    PlayerIndex? oPlayerIndex3 = SensorXNAGamePad.WasLeftTriggerValueJustBroughtOver(0.5f);
                    
                    if (oPlayerIndex3.HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.PageUp))
                    {
                        // Wraps from the first gamer to the last: with 2 names, index 0 moves to
                        // 1.
                        int nIndex = m_nCurrentNameIndex - 1;
                        if (nIndex < 0)
                            nIndex = m_oNames.Count - 1;

                        // Momentarily enforce the slight scale-bump, as if the player had actually pressed on the element...
                        (m_oCtrlPreviousPlayer.ControlAnimator as ControlSizeEnforcer).CurrentScale = 0.5f;
                        SetPlayer(nIndex, false);
                    }
                    else
                    {
                        if (SensorXNAGamePad.WasRightTriggerValueJustBroughtOver(0.5f).HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.PageDown))
                        {
                            // Wraps past the last gamer back to 0.
                            int nIndex = m_nCurrentNameIndex + 1;
                            if (nIndex >= m_oNames.Count)
                                nIndex = 0;

                            // Momentarily enforce the slight scale-bump, as if the player had actually pressed on the element...
                            (m_oCtrlNextPlayer.ControlAnimator as ControlSizeEnforcer).CurrentScale = 0.5f;
                            SetPlayer(nIndex, true);
                        }
                        else if (bCloseMenu)
                        {
                            // Clearing the animations after Close stops in-flight fades, so the
                            // controls are settled if the screen is shown again.
                            mNextState = GravityGameStateSwitch.MainMenu;
                            Close();
                            ClearGUIAnimations();
                        }
                    }
                }
                else if (bCloseMenu) // Can't move to next && player wants to get out of here...
                {
                    mNextState = GravityGameStateSwitch.MainMenu;
                    Close();
                    ClearGUIAnimations();
                }
            }
            return base.Update(gameTime);
        }
        #endregion
    }
}
