/*
 * Builds and runs the end-of-game results screen, where each player who took part gets a panel
 * with their name, picture, final score, high-score position and rank, sorted from best to worst.
 * LoadContent creates a centred main frame from one template and four player panels from another.
 * Activate, which needs those frames and the difficulty label to exist already, finds which of the
 * four player indices have a well in GravityGame.ms_oPlayerWells, ranks them by score and then
 * calls SetPlayerInfo to fill in and place the panels. BeginRender fades the frame in and out with
 * the open percentage. Update waits for a confirm or high-scores press, then closes and picks the
 * next state.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LorlaRix;
using Gravity.Game_Objects;
using LorlaRix.GUI;
using LorlaRix.Sensor;

namespace Gravity.Screens
{
    public class GameResultsScreen : Screen
    {
        /// <summary>
        /// Layout for the whole results panel; it also sets the screen's size in LoadContent.
        /// </summary>
        GUITemplate m_oMainTemplate = null;

        /// <summary>
        /// Layout copied into each of the four per-player panels.
        /// </summary>
        GUITemplate m_oActivePlayerTemplate = null;

        Frame m_oMainFrame = null;

        Label m_oLblDifficulty = null;

        /// <summary>
        /// The four arrays below are indexed by player index 0-3, not by finishing place.
        /// </summary>
        Frame[] m_aoActivePlayerFrames = new Frame[4];
        bool[] m_abPlayerActive = new bool[4];
        PlayerWell[] m_aoActivePlayers = new PlayerWell[4];
        
        /// <summary>
        /// Rank 1 is best, and tied scores share the better rank. Players who are not active get
        /// 100, which keeps them out of the display order.
        /// </summary>
        int[] m_anPlayerRank = new int[4];

        /// <summary>
        /// Player indices sorted by rank. A player's position in this list sets how far down their
        /// panel is drawn.
        /// </summary>
        List<int> m_oDisplayOrder = new List<int>(4);

        /// <summary>
        /// The placeholder 1x1 bounds are replaced in LoadContent once the template size is known.
        /// </summary>
        public GameResultsScreen(Game game)
            : base(0, 0, 1, 1, game, null)
        {
            mScreenBlendMode = BlendState.NonPremultiplied;
        }

        public override void Activate()
        {
            base.Activate();

            // Sets the heading text and colour for the difficulty that was just played; any other
            // value keeps the previous text.
            switch (Globals.CurrentDifficulty)
            {
                case Difficulty.Easy:
                    {
                        m_oLblDifficulty.Text = "Noob Difficulty Results...";
                        m_oLblDifficulty.ForeColor = new Color(50, 255, 50);
                    } break;
                case Difficulty.Normal:
                    {
                        m_oLblDifficulty.Text = "Normal Difficulty Results...";
                        m_oLblDifficulty.ForeColor = new Color(255, 255, 50);
                    } break;
                case Difficulty.Hard:
                    {
                        m_oLblDifficulty.Text = "Epic Difficulty Results...";
                        m_oLblDifficulty.ForeColor = new Color(255, 150, 50);
                    } break;
                case Difficulty.Extreme:
                    {
                        m_oLblDifficulty.Text = "ex7r3m3! Difficulty Results...";
                        m_oLblDifficulty.ForeColor = new Color(255, 50, 50);
                    } break;
            }

            mNextState = GameStateSwitch.None;

            // Marks a player index as active when some well in the global list has that index. The
            // first matching well is kept, and each panel's visibility and opacity follow that
            // flag.
            for (int x = 0; x < 4; ++x)
            {
                m_aoActivePlayers[x] = null;
                m_abPlayerActive[x] = false;

                for (int y = 0; y < GravityGame.ms_oPlayerWells.Count; ++y)
                {
                    if ((int)GravityGame.ms_oPlayerWells[y].m_ePlayerIndex == x)
                    {
                        m_aoActivePlayers[x] = GravityGame.ms_oPlayerWells[y];
                        m_abPlayerActive[x] = true;
                        break;
                    }
                }

                m_aoActivePlayerFrames[x].IsVisible = m_abPlayerActive[x];
                m_aoActivePlayerFrames[x].Opacity = (m_abPlayerActive[x] ? 1.0f : 0.0f);
            }

            // Determine Ranks
            for (int x = 0; x < m_aoActivePlayers.Length; ++x)
            {
                if (m_aoActivePlayers[x] != null)
                {
                    m_anPlayerRank[x] = NumPlayersActive;

                    for (int y = 0; y < m_aoActivePlayers.Length; ++y)
                    {
                        if (x != y && m_aoActivePlayers[y] != null && m_aoActivePlayers[x].m_nCurrentScore >= m_aoActivePlayers[y].m_nCurrentScore)
                        {
                            --m_anPlayerRank[x];
                        }
                    }
                }
                else
                {
                    m_anPlayerRank[x] = 100;
                }
            }

            // Determine Display Order
            m_oDisplayOrder.Clear();

            // Goes through ranks 1 to 4 in order and adds every index with that rank, so tied
            // players come out in index order. Inactive players are left out because their rank is
            // 100.
            for (int x = 1; x <= 4; ++x)
            {
                for (int y = 0; y < 4; ++y)
                {
                    if (m_anPlayerRank[y] == x)
                    {
                        m_oDisplayOrder.Add(y);
                    }
                }
            }

            SetPlayerInfo();
        }

        /// <summary>
        /// Fills in the panel of each active player and moves it to its row. This depends on
        /// m_abPlayerActive, m_anPlayerRank and m_oDisplayOrder from Activate being current.
        /// </summary>
        private void SetPlayerInfo()
        {
            for (int x = 0; x < 4; ++x)
            {
                if (m_abPlayerActive[x])
                {
                    PlayerWell oWell = null;

                    // Looks the well up again by player index. If several wells share an index,
                    // the last one found wins, unlike the first-match rule in Activate.
                    for (int y = 0; y < GravityGame.ms_oPlayerWells.Count; ++y)
                    {
                        if ((int)GravityGame.ms_oPlayerWells[y].m_ePlayerIndex == x)
                        {
                            oWell = GravityGame.ms_oPlayerWells[y];
                        }
                    }

                    // Shows the signed-in gamer's tag when there is one, and otherwise a 1-based
                    // label such as "Player 2" for index 1.
                    if (GravityCore.Instance.m_oSignedInGamers[x] == null)
                    {
                        (m_aoActivePlayerFrames[x].AutoCreateDictionary["JoinTitle"] as Label).Text = "Player " + (x + 1).ToString();
                    }
                    else
                    {
                        (m_aoActivePlayerFrames[x].AutoCreateDictionary["JoinTitle"] as Label).Text = GravityCore.Instance.m_oSignedInGamers[x].Gamertag;
                    }

                    // A profile picture is used when a profile exists; otherwise a HUD texture is
                    // loaded as a fallback icon.
                    if (GravityCore.Instance.m_oSignedInProfiles[x] == null)
                    {
                        m_aoActivePlayerFrames[x].AutoCreateDictionary["PlayerIcon"].BackTexture =
                            GameCore.mContent.Load<Texture2D>("HUD\\ScreenBack");
                    }
                    else
                    {
                        m_aoActivePlayerFrames[x].AutoCreateDictionary["PlayerIcon"].BackTexture = GravityCore.Instance.m_oSignedInProfiles[x].GamerPicture;
                    }

                    // Score information
                    int nHighScorePos = Globals.CurrentHighScores.GetHighestRankMatchingScore(oWell.m_nCurrentScore);

                    // -1 means the score earned no place in the current high-score table. Other
                    // results are 0-based, so 0 is shown as position #1.
                    if (nHighScorePos == -1)
                    {
                        (m_aoActivePlayerFrames[x].AutoCreateDictionary["FinalScoreText"] as Label).Text = 
                            oWell.m_nCurrentScore.ToString("#,##0");

                        m_aoActivePlayerFrames[x].AutoCreateDictionary["HighScoreText"].IsVisible = 
                            true;
                        (m_aoActivePlayerFrames[x].AutoCreateDictionary["HighScoreText"] as Label).Text = 
                            "No High Score!";
                    }
                    else
                    {
                        (m_aoActivePlayerFrames[x].AutoCreateDictionary["FinalScoreText"] as Label).Text = 
                            oWell.m_nCurrentScore.ToString("#,##0");

                        m_aoActivePlayerFrames[x].AutoCreateDictionary["HighScoreText"].IsVisible = 
                            true;
                        (m_aoActivePlayerFrames[x].AutoCreateDictionary["HighScoreText"] as Label).Text =
                            "New High Score! Position #" + (nHighScorePos + 1).ToString();
                    }

                    // Only ranks 1 to 4 have labels; any other value leaves the Rank text
                    // unchanged.
                    switch (m_anPlayerRank[x])
                    {
                        case 1: (m_aoActivePlayerFrames[x].AutoCreateDictionary["Rank"] as Label).Text = "1st";
                            break;
                        case 2: (m_aoActivePlayerFrames[x].AutoCreateDictionary["Rank"] as Label).Text = "2nd";
                            break;
                        case 3: (m_aoActivePlayerFrames[x].AutoCreateDictionary["Rank"] as Label).Text = "3rd";
                            break;
                        case 4: (m_aoActivePlayerFrames[x].AutoCreateDictionary["Rank"] as Label).Text = "4th";
                            break;
                    }

                    // Places the panel by its position y in the display order, just below the main
                    // frame's Underline control. Rows are 55 pixels apart with a 5-pixel inset, so
                    // with Underline at (20, 100) the second panel (y = 1) goes to (25, 160).
                    for (int y = 0; y < m_oDisplayOrder.Count; ++y)
                    {
                        if (m_oDisplayOrder[y] == x)
                        {
                            Point oDrawLocation =
                                m_oMainFrame.AutoCreateDictionary["Underline"].Location;

                            m_aoActivePlayerFrames[x].Location =
                                new Point(oDrawLocation.X + 5, oDrawLocation.Y + 5 + y * 55);
                            break;
                        }
                    }
                }
            }
        }

        public override void Deactive()
        {
            base.Deactive();
        }

        /// <summary>
        /// Must run before Activate, which writes into the label and panels created here.
        /// </summary>
        public override void LoadContent()
        {
            m_oMainTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\ResultsMenu");
            m_oActivePlayerTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\ResultsMenu_Active");

            // Centres the screen on the fixed drawing area. For example, a 1280-wide area and an
            // 800-wide template give a left edge of 640 - 400 = 240.
            mBounds = new Rectangle(GameCore.mFixedDrawingWidth / 2 - m_oMainTemplate.BestBounds.Width / 2,
                GameCore.mFixedDrawingHeight / 2 - m_oMainTemplate.BestBounds.Height / 2,
                m_oMainTemplate.BestBounds.Width, m_oMainTemplate.BestBounds.Height);

            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top,
                m_oMainTemplate.BestBounds.Width, m_oMainTemplate.BestBounds.Height);
            // Builds the named child controls from the template, which are then looked up by name
            // through AutoCreateDictionary.
            m_oMainFrame.AutoCreateChildControls(m_oMainTemplate);

            m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            m_oLblDifficulty = (m_oMainFrame.AutoCreateDictionary["Difficulty"] as Label);
            m_oLblDifficulty.Font = Globals.mGameFontBoldItalic;

            // Each panel is created with the main frame passed as its parent and the per-player
            // template's bounds as its starting size. Activate later decides which panels are
            // shown.
            m_aoActivePlayerFrames[0] = new Frame(m_oActivePlayerTemplate.BestBounds, m_oMainFrame);
            m_aoActivePlayerFrames[1] = new Frame(m_oActivePlayerTemplate.BestBounds, m_oMainFrame);
            m_aoActivePlayerFrames[2] = new Frame(m_oActivePlayerTemplate.BestBounds, m_oMainFrame);
            m_aoActivePlayerFrames[3] = new Frame(m_oActivePlayerTemplate.BestBounds, m_oMainFrame);

            for (int x = 0; x < 4; ++x)
            {
                m_aoActivePlayerFrames[x].AutoCreateChildControls(m_oActivePlayerTemplate);
                // With this set, changing a panel's Opacity fades its child controls as well, so
                // hiding a panel through opacity hides its contents too.
                m_aoActivePlayerFrames[x].ApplyOpacityToChildren = true;
                m_aoActivePlayerFrames[x].Opacity = 0.0f;
                m_aoActivePlayerFrames[x].IsVisible = false;
                (m_aoActivePlayerFrames[x].AutoCreateDictionary["JoinTitle"] as Label).Text = "Player " + (x + 1).ToString();

                m_abPlayerActive[x] = false;
            }

            base.LoadContent();
        }

        public override void BeginRender()
        {
            // Once fully open and opaque there is nothing left to fade, so the per-frame opacity
            // updates are skipped.
            if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
            {
                return;
            }

            // While the screen opens or closes, the frame and its direct child controls follow the
            // open percentage, going from 0 to 1 as it opens.
            m_oMainFrame.Opacity = mPercentOpened;
            for (int x = 0; x < m_oMainFrame.Controls.Count; ++x)
            {
                m_oMainFrame.Controls[x].Opacity = mPercentOpened;
            }
        }

        public override void Render()
        {
            // NonPremultiplied matches the blend state set in the constructor and allows the
            // semi-transparent background (alpha 200).
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, 
                BlendState.NonPremultiplied);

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
        /// Counts the active flags on each call, so its result is only correct after Activate has
        /// set m_abPlayerActive.
        /// </summary>
        private int NumPlayersActive
        {
            get
            {
                int nRetVal = 0;

                for (int x = 0; x < 4; ++x)
                {
                    if (m_abPlayerActive[x]) ++nRetVal;
                }

                return nRetVal;
            }
        }

        /// <summary>
        /// Input is read only while the screen is fully open, so presses during the open or close
        /// fade are ignored.
        /// </summary>
        public override GameStateSwitch Update(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                int nNumPlayersActive = NumPlayersActive;

                bool bPlayerPressed = false;
                bool bShowHighScores = false;

                for (int x = 0; x < 4; ++x)
                {
                    // The Back key check does not depend on x. One Back press therefore passes on
                    // all four loop passes and calls ButtonPress for every index, whether or not
                    // that player is active. The same holds for Right Shift below.
                    if ((m_abPlayerActive[x] && SensorXNAGamePad.WasBJustPressed((PlayerIndex)x)) ||
                        SensorXNAKeyboard.WasKeyJustPressed(Keys.Back))
                    {
                        bPlayerPressed = true;
                        GravityGame.ButtonPress((PlayerIndex)x);
                    }
                    if ((m_abPlayerActive[x] && SensorXNAGamePad.WasYJustPressed((PlayerIndex)x)) ||
                        SensorXNAKeyboard.WasKeyJustPressed(Keys.RightShift))
                    {
                        bPlayerPressed = true;
                        // A high-scores request overrides a plain confirm in the same frame,
                        // because bShowHighScores is only ever set to true.
                        bShowHighScores = true;
                        GravityGame.ButtonPress((PlayerIndex)x);
                    }
                }

                if (bPlayerPressed)
                {
                    // Make sure all invisible
                    for (int x = 0; x < 4; ++x)
                    {
                        if (m_abPlayerActive[x] == false)
                        {
                            m_aoActivePlayerFrames[x].IsVisible = false;
                        }
                    }

                    // The chosen state is stored before Close. The screen returns it from Update
                    // while it closes, instead of switching right away.
                    if (bShowHighScores)
                    {
                        mNextState = GravityGameStateSwitch.HighScoresScreen;
                    }
                    else
                    {
                        mNextState = GravityGameStateSwitch.MainMenu;
                    }

                    Close();
                    // Starts fading out the game's own on-screen controls together with this
                    // screen.
                    GravityCore.Instance.mVisualizerScreen.m_oGravityGame.FadeOutControls();
                }
            }

            return base.Update(gameTime);
        }
    }
}
