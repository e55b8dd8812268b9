/*
 * Runs the join screen, where up to four local players opt in before a game. LoadContent builds a
 * main frame from a GUI template, plus an active and an inactive frame for each slot, placed on
 * the same bounds. Activate resets every slot to inactive and shows the chosen difficulty and a
 * random tip. While the screen is open, each Update reads gamepad and keyboard input to toggle
 * slots, swaps each slot's two frames with sliding fades, and shows or hides the start prompt as
 * the active count changes. B or Back on an inactive slot returns to difficulty selection, and
 * Start or Enter from an active player calls NewGame with the four join flags and switches to the
 * visualizer.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using LorlaRix;
using LorlaRix.Sensor;
using LorlaRix.GUI;
using Gravity.Game_Objects;

namespace Gravity.Screens
{
    public class PlayerSelectScreen : Screen
    {
        GUITemplate m_oMainTemplate;
        GUITemplate m_oInactivePlayerTemplate;
        GUITemplate m_oActivePlayerTemplate;

        /// <summary>
        /// These arrays are indexed by player slot 0 to 3. m_abPlayerActive records who has joined,
        /// and the two frame arrays are faded against each other to show that state.
        /// </summary>
        Frame[] m_aoActivePlayerFrames = new Frame[4];
        Frame[] m_aoInactivePlayerFrames = new Frame[4];
        bool[] m_abPlayerActive = new bool[4];

        Label m_oLblDifficulty;

        Frame m_oMainFrame;

        /// <summary>
        /// Index into Globals.RandomGameplayTips of the tip on show. It wraps to 0 when cycled past
        /// the end.
        /// </summary>
        int m_nTipIndex;
        Label m_oLblTipText;
        /// <summary>
        /// Second label built on the tip's position and style. It takes the outgoing tip text so
        /// the old tip can slide out while the new one slides in.
        /// </summary>
        Label m_oLblTipTextGhost;

        /// <summary>
        /// Set once the slot named by Globals.InitialJoinPlayer has been joined automatically, so
        /// that happens once per activation. If that player then leaves, they are not joined again.
        /// </summary>
        bool m_bInitialJoinPlayerJoined;

        public PlayerSelectScreen(Microsoft.Xna.Framework.Game game)
            : base(0, 0, 1, 1, game, null)
        {
            // Additive blending matches the Begin call in Render.
            mScreenBlendMode = BlendState.Additive;
        }

        public override void Activate()
        {
            base.Activate();

            m_bInitialJoinPlayerJoined = false;

            // Clearing the pending state stops a transition left from the last visit from firing
            // when the screen reopens.
            mNextState = GameStateSwitch.None;

            // The start prompt starts hidden because no slot is active yet.
            m_oMainFrame.AutoCreateDictionary["StartText"].IsVisible = false;
            m_oMainFrame.AutoCreateDictionary["StartIcon"].IsVisible = false;

            // Sets the difficulty label's text and colour. A difficulty not listed here leaves the
            // label as it was.
            switch (Globals.NextDifficulty)
            {
                case Difficulty.Easy:
                    m_oLblDifficulty.Text = "Noob Difficulty";
                    m_oLblDifficulty.ForeColor = new Color(50, 255, 50);
                    break;
                case Difficulty.Normal:
                    m_oLblDifficulty.Text = "Normal Difficulty";
                    m_oLblDifficulty.ForeColor = new Color(255, 255, 50);
                    break;
                case Difficulty.Hard:
                    m_oLblDifficulty.Text = "Epic Difficulty";
                    m_oLblDifficulty.ForeColor = new Color(255, 150, 50);
                    break;
                case Difficulty.Extreme:
                    m_oLblDifficulty.Text = "ex7r3m3! Difficulty";
                    m_oLblDifficulty.ForeColor = new Color(255, 50, 50);
                    break;
            }

            // Every slot is put back to inactive at once, with full opacity on the inactive frame
            // and zero on the active one, so no join animation carries over.
            for (int i = 0; i < 4; ++i)
            {
                m_abPlayerActive[i] = false;
                m_aoActivePlayerFrames[i].IsVisible = false;
                m_aoActivePlayerFrames[i].Opacity = 0f;
                m_aoInactivePlayerFrames[i].IsVisible = true;
                m_aoInactivePlayerFrames[i].Opacity = 1f;
            }

            // Any tip slide still running is finished at once and the ghost label hidden, so only
            // the current tip shows.
            m_oLblTipTextGhost.IsVisible = false;

            (m_oLblTipText.ControlAnimator as ControlFader).FinishNow();
            (m_oLblTipTextGhost.ControlAnimator as ControlFader).FinishNow();

            // Picks a random starting tip. The list needs at least one entry, because the index is
            // used directly.
            m_nTipIndex = GameCore.mRandom.Next(Globals.RandomGameplayTips.Count);
            m_oLblTipText.Text = "\t" + Globals.RandomGameplayTips[m_nTipIndex];
        }

        public override void Deactive()
        {
            base.Deactive();
        }

        public override void LoadContent()
        {
            m_oMainTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\JoinMenu");
            m_oInactivePlayerTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\JoinMenu_Inactive");
            m_oActivePlayerTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\JoinMenu_Active");

            // Centres the screen on the fixed drawing area. With a width of 1280 and a template
            // 800 wide, left is 640 - 400 = 240. These bounds are 32 pixels shorter than the
            // template, while the main frame below uses the full template height.
            mBounds = new Rectangle(GameCore.mFixedDrawingWidth / 2 - m_oMainTemplate.BestBounds.Width / 2,
                GameCore.mFixedDrawingHeight / 2 - m_oMainTemplate.BestBounds.Height / 2,
                m_oMainTemplate.BestBounds.Width,
                m_oMainTemplate.BestBounds.Height - 32);

            m_oMainFrame = new Frame(base.Bounds.Left, base.Bounds.Top, m_oMainTemplate.BestBounds.Width, m_oMainTemplate.BestBounds.Height);
            m_oMainFrame.AutoCreateChildControls(m_oMainTemplate);
            m_oMainFrame.BackColor = new Color((byte)0, (byte)0, (byte)0, (byte)200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            // A slot's active and inactive frames take the same rectangle from the template and
            // sit on top of each other. Their faders decide which one is seen.
            m_aoActivePlayerFrames[0] = new Frame(m_oMainTemplate.ConfigDictionary["Player1_Background"].Bounds, m_oMainFrame);
            m_aoActivePlayerFrames[1] = new Frame(m_oMainTemplate.ConfigDictionary["Player2_Background"].Bounds, m_oMainFrame);
            m_aoActivePlayerFrames[2] = new Frame(m_oMainTemplate.ConfigDictionary["Player3_Background"].Bounds, m_oMainFrame);
            m_aoActivePlayerFrames[3] = new Frame(m_oMainTemplate.ConfigDictionary["Player4_Background"].Bounds, m_oMainFrame);

            m_aoInactivePlayerFrames[0] = new Frame(m_oMainTemplate.ConfigDictionary["Player1_Background"].Bounds, m_oMainFrame);
            m_aoInactivePlayerFrames[1] = new Frame(m_oMainTemplate.ConfigDictionary["Player2_Background"].Bounds, m_oMainFrame);
            m_aoInactivePlayerFrames[2] = new Frame(m_oMainTemplate.ConfigDictionary["Player3_Background"].Bounds, m_oMainFrame);
            m_aoInactivePlayerFrames[3] = new Frame(m_oMainTemplate.ConfigDictionary["Player4_Background"].Bounds, m_oMainFrame);

            // Sets up each slot: fills both frames from their templates, sets their starting
            // opacity and visibility, fills in titles and attaches animators.
            for (int i = 0; i < 4; ++i)
            {
                m_aoActivePlayerFrames[i].AutoCreateChildControls(m_oActivePlayerTemplate);
                m_aoInactivePlayerFrames[i].AutoCreateChildControls(m_oInactivePlayerTemplate);

                // With ApplyOpacityToChildren set, one fade on the frame dims everything inside
                // it.
                m_aoActivePlayerFrames[i].ApplyOpacityToChildren = true;
                m_aoInactivePlayerFrames[i].ApplyOpacityToChildren = true;

                m_aoActivePlayerFrames[i].Opacity = 0f;
                m_aoInactivePlayerFrames[i].Opacity = 1f;

                m_aoActivePlayerFrames[i].IsVisible = false;
                m_aoInactivePlayerFrames[i].IsVisible = true;

                (m_aoActivePlayerFrames[i].AutoCreateDictionary["JoinTitle"] as Label).Text = "Player " + (i + 1);
                // The active frame's title takes the player's colour; the inactive title stays
                // plain.
                m_aoActivePlayerFrames[i].AutoCreateDictionary["JoinTitle"].ForeColor = Globals.PlayerColors[i];

                (m_aoInactivePlayerFrames[i].AutoCreateDictionary["Title"] as Label).Text = "Player " + (i + 1);

                // Update casts these animators back to SlidingControlFader to start fades, so they
                // must stay of that type.
                m_aoActivePlayerFrames[i].ControlAnimator = new SlidingControlFader(25f, 0.5f);
                m_aoInactivePlayerFrames[i].ControlAnimator = new SlidingControlFader(25f, 0.5f);

                // The inactive frame's A-button prompt pulses. Each slot gets its own speed
                // between 0.6 and 0.7, so the four buttons drift out of step.
                m_aoInactivePlayerFrames[i].AutoCreateDictionary["AButton"].ControlAnimator = new ResizingFlashingAnimator(1f, 1f);
                (m_aoInactivePlayerFrames[i].AutoCreateDictionary["AButton"].ControlAnimator as ResizingFlashingAnimator).bIgnoreFocused = true;
                (m_aoInactivePlayerFrames[i].AutoCreateDictionary["AButton"].ControlAnimator as ResizingFlashingAnimator).fSpeedMod = UtilityFunctions.RandBet(0.6f, 0.7f);

                m_abPlayerActive[i] = false;
            }

            // Plain faders for the start prompt. Update reads the icon's fader state later to
            // decide when to switch it to pulsing.
            m_oMainFrame.AutoCreateDictionary["StartText"].ControlAnimator = new ControlFader(0.25f);
            m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator = new ControlFader(0.25f);

            // The difficulty label is cached here so Activate can restyle it on each visit.
            m_oLblDifficulty = m_oMainFrame.AutoCreateDictionary["Difficulty"] as Label;
            m_oLblDifficulty.Font = Globals.mGameFontBoldItalic;

            (m_oMainFrame.AutoCreateDictionary["TipLabel"] as Label).Font = Globals.mGameFontBoldItalic;

            m_oLblTipText = m_oMainFrame.AutoCreateDictionary["TipText"] as Label;
            m_oLblTipText.ControlAnimator = new SlidingControlFader(25f, 0.25f);

            // The ghost label is built from the same "TipText" config as the real tip, so both sit
            // in the same place with the same look.
            m_oLblTipTextGhost = new Label(Rectangle.Empty, m_oMainFrame);
            m_oLblTipTextGhost.UpdateFromConfig(m_oMainTemplate.ConfigDictionary["TipText"]);
            m_oLblTipTextGhost.ControlAnimator = new SlidingControlFader(25f, 0.25f);

            // The base class loads after the controls exist.
            base.LoadContent();
        }

        public override void BeginRender()
        {
            // Once the screen is fully open and the frame is already at full opacity, this does
            // nothing.
            if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1f)
                return;

                // While opening or closing, the main frame and its direct child controls follow
                // mPercentOpened, so a half-open screen draws at 0.5. This also overrides the slot
                // frames' own opacity during the transition.
                m_oMainFrame.Opacity = mPercentOpened;

            for (int i = 0; i < m_oMainFrame.Controls.Count; ++i)
            {
                m_oMainFrame.Controls[i].Opacity = mPercentOpened;
            }
        }

        public override void Render()
        {
            if (Globals.mGameConfig != null)
            {
                // The invert setting is read every frame, so a change to it shows on the player
                // titles at once.
                for (int i = 0; i < m_aoActivePlayerFrames.Length; ++i)
                {
                    m_aoActivePlayerFrames[i].AutoCreateDictionary["JoinTitle"].InvertForeColor = Globals.mGameConfig.bInvertColors;
                }
            }

            // The main frame is drawn in its own additive batch before the base class renders.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();

            base.Render();
        }

        public override void EndRender()
        {

        }

        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        /// <summary>
        /// Counts the joined slots, from 0 to 4.
        /// </summary>
        int NumPlayersActive { get { int nPlayers = 0; for (int i = 0; i < 4; ++i) { if (m_abPlayerActive[i] == true) ++nPlayers; } return nPlayers; } }

        public override GameStateSwitch Update(GameTime gameTime)
        {
            // Input and animation run only while the screen is fully open.
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                // The active count from before this frame's joins and leaves. The branches below
                // compare it with the count afterwards to decide whether the start prompt should
                // appear or vanish.
                bool bStartJustActive = NumPlayersActive > 0;
                bool bAnyPlayerBoxed = false;

                // Y on any pad, or the tilde key, moves to the next tip and wraps at the end of
                // the list. The outgoing text moves to the ghost label, which slides out right
                // while the new tip slides in.
                if (SensorXNAGamePad.WasYJustPressed().HasValue 
                    || SensorXNAKeyboard.WasKeyJustPressed(Keys.OemTilde))
                {
                    m_oLblTipTextGhost.IsVisible = true;
                    m_oLblTipTextGhost.Text = m_oLblTipText.Text;
                    ++m_nTipIndex;
                    if (m_nTipIndex >= Globals.RandomGameplayTips.Count)
                        m_nTipIndex = 0;
                    m_oLblTipText.Text = "\t" + Globals.RandomGameplayTips[m_nTipIndex];

                    (m_oLblTipText.ControlAnimator as SlidingControlFader).FadeIn(SlideDirection.Right);
                    (m_oLblTipTextGhost.ControlAnimator as SlidingControlFader).FadeOut(SlideDirection.Right);
                }

                for (int i = 0; i < 4; ++i)
                {
                    if (m_abPlayerActive[i] == false)
                    {
                        bool bPlayerJoin = false;

                        // Checks run in order for an inactive slot: A on that slot's pad joins;
                        // otherwise the auto-join slot joins once; otherwise B on that pad, or
                        // Back, leaves the screen.
                        if (SensorXNAGamePad.WasAJustPressed((PlayerIndex)i))
                        {
                            bPlayerJoin = true;
                            Game_Objects.GravityGame.ButtonPress((PlayerIndex)i);
                        }
                        else if ((m_bInitialJoinPlayerJoined == false)
                            && (int)Globals.InitialJoinPlayer == i)
                        {
                            bPlayerJoin = true;
                            m_bInitialJoinPlayerJoined = true;
                        }
                        else if (SensorXNAGamePad.WasBJustPressed((PlayerIndex)i)
                            || SensorXNAKeyboard.WasKeyJustPressed(Keys.Back))
                        {
                            // This backs out of the screen rather than changing a slot. Back is a
                            // keyboard key checked only inside this inactive branch, so it has an
                            // effect only while at least one slot is inactive.
                            bAnyPlayerBoxed = true;
                            Game_Objects.GravityGame.ButtonPress((PlayerIndex)i);
                        }

                        // The number keys 1 to 4 act as a keyboard join for the matching slot.
                        if (bPlayerJoin == false)
                        {
                            switch ((PlayerIndex)i)
                            {
                                case PlayerIndex.One:
                                    bPlayerJoin = SensorXNAKeyboard.WasKeyJustPressed(Keys.D1);
                                    break;
                                case PlayerIndex.Two:
                                    bPlayerJoin = SensorXNAKeyboard.WasKeyJustPressed(Keys.D2);
                                    break;
                                case PlayerIndex.Three:
                                    bPlayerJoin = SensorXNAKeyboard.WasKeyJustPressed(Keys.D3);
                                    break;
                                case PlayerIndex.Four:
                                    bPlayerJoin = SensorXNAKeyboard.WasKeyJustPressed(Keys.D4);
                                    break;
                            }
                        }

                        if (bPlayerJoin == true)
                        {
                            m_abPlayerActive[i] = true;

                            // Both frames are made visible, so the inactive one can slide out
                            // while the active one slides in. The frame that faded out is only
                            // hidden when the screen closes.
                            m_aoActivePlayerFrames[i].IsVisible = true;
                            m_aoInactivePlayerFrames[i].IsVisible = true;

                            (m_aoActivePlayerFrames[i].ControlAnimator as SlidingControlFader).FadeIn(SlideDirection.Down);
                            (m_aoInactivePlayerFrames[i].ControlAnimator as SlidingControlFader).FadeOut(SlideDirection.Down);
                        }
                    }
                    else
                    {
                        // For an active slot, only B on that slot's own pad or its number key
                        // leaves. Keyboard Back does nothing here, so the same number key toggles
                        // the slot in and out.
                        bool bPlayerLeave = false;

                        if (SensorXNAGamePad.WasBJustPressed((PlayerIndex)i))
                        {
                            bPlayerLeave = true;
                            Game_Objects.GravityGame.ButtonPress((PlayerIndex)i);
                        }

                        if (bPlayerLeave == false)
                        {
                            switch ((PlayerIndex)i)
                            {
                                case PlayerIndex.One:
                                    bPlayerLeave = SensorXNAKeyboard.WasKeyJustPressed(Keys.D1);
                                    break;
                                case PlayerIndex.Two:
                                    bPlayerLeave = SensorXNAKeyboard.WasKeyJustPressed(Keys.D2);
                                    break;
                                case PlayerIndex.Three:
                                    bPlayerLeave = SensorXNAKeyboard.WasKeyJustPressed(Keys.D3);
                                    break;
                                case PlayerIndex.Four:
                                    bPlayerLeave = SensorXNAKeyboard.WasKeyJustPressed(Keys.D4);
                                    break;
                            }
                        }

                        if (bPlayerLeave == true)
                        {
                            m_abPlayerActive[i] = false;

                            // Leaving mirrors joining: the active frame slides out and the
                            // inactive frame slides back in.
                            m_aoActivePlayerFrames[i].IsVisible = true;
                            m_aoInactivePlayerFrames[i].IsVisible = true;

                            (m_aoActivePlayerFrames[i].ControlAnimator as SlidingControlFader).FadeOut(SlideDirection.Down);
                            (m_aoInactivePlayerFrames[i].ControlAnimator as SlidingControlFader).FadeIn(SlideDirection.Down);
                        }

                        // Refreshed every frame while the slot is active. A signed-in gamer's
                        // gamertag replaces the default "Player n" title, and their profile
                        // picture replaces the fallback icon.
                        if (GravityCore.Instance.m_oSignedInGamers[i] == null)
                            (m_aoActivePlayerFrames[i].AutoCreateDictionary["JoinTitle"] as Label).Text = "Player " + (i + 1);
                        else
                            (m_aoActivePlayerFrames[i].AutoCreateDictionary["JoinTitle"] as Label).Text = GravityCore.Instance.m_oSignedInGamers[i].Gamertag;

                        

                        if (GravityCore.Instance.m_oSignedInProfiles[i] == null)
                            m_aoActivePlayerFrames[i].AutoCreateDictionary["PlayerIcon"].BackTexture = GameCore.mContent.Load<Texture2D>("HUD\\ScreenBack");
                        else
                            m_aoActivePlayerFrames[i].AutoCreateDictionary["PlayerIcon"].BackTexture = GravityCore.Instance.m_oSignedInProfiles[i].GamerPicture;
                    }
                }

                // Backing out: each slot's faded-out frame is hidden, the start prompt is hidden
                // if nobody joined, the difficulty screen is queued and the screen closes. Because
                // this branch is checked first, a start press on the same frame is ignored.
                if (bAnyPlayerBoxed == true)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        if (m_abPlayerActive[i] == true)
                            m_aoInactivePlayerFrames[i].IsVisible = false;
                        else
                            m_aoActivePlayerFrames[i].IsVisible = false;
                    }

                    if (this.NumPlayersActive == 0)
                    {
                        m_oMainFrame.AutoCreateDictionary["StartText"].IsVisible = false;
                        m_oMainFrame.AutoCreateDictionary["StartIcon"].IsVisible = false;
                    }

                    mNextState = GravityGameStateSwitch.SelectDifficultyScreen;

                    Close();

                    // Tip animations are finished and the ghost hidden, so the screen does not
                    // close with a tip half-slid.
                    m_oLblTipTextGhost.IsVisible = false;
                    (m_oLblTipText.ControlAnimator as ControlFader).FinishNow();
                    (m_oLblTipTextGhost.ControlAnimator as ControlFader).FinishNow();
                    

                }
                else if (bStartJustActive == true && this.NumPlayersActive == 0)
                {
                    // The count went from some to none. The icon gets a plain fader again, since
                    // it may have been switched to pulsing, and the prompt is shown at full
                    // opacity and fades out.
                    m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator = new ControlFader(0.25f);
                    
                    m_oMainFrame.AutoCreateDictionary["StartText"].IsVisible = true;
                    m_oMainFrame.AutoCreateDictionary["StartIcon"].IsVisible = true;
                    m_oMainFrame.AutoCreateDictionary["StartText"].Opacity = 1f;
                    m_oMainFrame.AutoCreateDictionary["StartIcon"].Opacity = 1f;
                    (m_oMainFrame.AutoCreateDictionary["StartText"].ControlAnimator as ControlFader).FadeOut();
                    (m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator as ControlFader).FadeOut();
                }
                else if (bStartJustActive == false && this.NumPlayersActive > 0)
                {
                    // The count went from none to some. The prompt starts at zero opacity and
                    // fades in.
                    m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator = new ControlFader(0.25f);

                    m_oMainFrame.AutoCreateDictionary["StartText"].IsVisible = true;
                    m_oMainFrame.AutoCreateDictionary["StartIcon"].IsVisible = true;
                    m_oMainFrame.AutoCreateDictionary["StartText"].Opacity = 0f;
                    m_oMainFrame.AutoCreateDictionary["StartIcon"].Opacity = 0f;
                    (m_oMainFrame.AutoCreateDictionary["StartText"].ControlAnimator as ControlFader).FadeIn();
                    (m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator as ControlFader).FadeIn();
                }
                else if (bStartJustActive == true && m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator is ControlFader
                    && (m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator as ControlFader).mTargetOpactiy == 1f
                    && (m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator as ControlFader).IsFading == false)
                {
                    // Once the fade-in has finished at target opacity 1, the start icon switches
                    // to a pulsing animator. It is then no longer a ControlFader, so this branch
                    // is not taken again until one of the fade branches above restores a fader.
                    m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator = new ResizingFlashingAnimator(1f, 1f);
                    (m_oMainFrame.AutoCreateDictionary["StartIcon"].ControlAnimator as ResizingFlashingAnimator).bIgnoreFocused = true;
                }
                else if (this.NumPlayersActive > 0)
                {
                    // Start is read only on frames where none of the branches above applied. Start
                    // on any active slot's pad, or Enter, begins the game.
                    for (int i = 0; i < 4; ++i)
                    {
                        if (m_abPlayerActive[i] == true)
                        {
                            if (SensorXNAGamePad.WasStartJustPressed((PlayerIndex)i)
                            || SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter))
                            {
                                Game_Objects.GravityGame.ButtonPress((PlayerIndex)i);

                                // The four join flags are passed to the game in slot order.
                                GravityCore.Instance.mVisualizerScreen.m_oGravityGame.NewGame(m_abPlayerActive[0],
                                    m_abPlayerActive[1],
                                    m_abPlayerActive[2],
                                    m_abPlayerActive[3]);

                                // The frame that faded out in each slot is hidden so it stays
                                // hidden after the screen closes.
                                for (int j = 0; j < 4; ++j)
                                {
                                    if (m_abPlayerActive[j] == true)
                                        m_aoInactivePlayerFrames[j].IsVisible = false;
                                    else
                                        m_aoActivePlayerFrames[j].IsVisible = false;
                                }

                                mNextState = GravityGameStateSwitch.Visualizer;

                                Close();

                                // Stops after the first start press, so NewGame runs only once.
                                break;
                            }
                        }
                    }
                }
            }

            // The base Update runs every frame, whether or not the screen is open.
            return base.Update(gameTime);
        }

    }
}
