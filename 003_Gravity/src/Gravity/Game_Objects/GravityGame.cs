/*
 * Runs one match of a multiplayer gravity game: it keeps pools of reusable objects, counts a match
 * in and out, resolves collisions between wells, voids, player wells, tokens and comets, and draws
 * every layer in a fixed order. Each pooled kind has a free queue and an active list, both static,
 * and objects move between them as they spawn and die. LoadContent must run first because it fills
 * the pools, clones the shared particle systems and hooks the gamepad handlers. NewGame then
 * returns everything to the pools and builds the player wells. Update, Draw, DrawUI and DrawDebug
 * run each frame after the core's own update and draw. GravityMainGameState records whether a
 * match has not started, is running or is over.
 */
namespace Gravity.Game_Objects
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Xml.Linq;
    using Gravity.Editing.Widgets;
    using Gravity.Editing.Widgets.MiniViz;
    using Gravity.Editing.Widgets.Space;
    using Gravity.UI;
    using Gravity.Visualization;
    using Gravity.Visualization.Visualizers;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using LorlaRix;
    using LorlaRix.GUI;
    using LorlaRix.Sensor;
    using LorlaRix.Graphics;
    using Microsoft.Xna.Framework.GamerServices;

    /// <summary>
    /// Holds the whole match: the static pools and game state that other game objects reach
    /// directly, and the instance members for the grid, scope and UI frames that only this class
    /// drives.
    /// </summary>
    public class GravityGame
    {

        

        #region Game Resource Pools

        /// <summary>
        /// Each pool size is the initial capacity of its queue and list, and also the number of
        /// objects LoadContent creates for that queue.
        /// </summary>
        const int mc_nGameTokenPoolSize = 25;
        public static Queue<GameToken> ms_oFreeGameTokens = new Queue<GameToken>(mc_nGameTokenPoolSize);
        public static List<GameToken> ms_oActiveGameTokens = new List<GameToken>(mc_nGameTokenPoolSize);
        const int mc_nShockwavePoolSize = 25;
        public static Queue<GravityShockwave> ms_oFreeShockwaves = new Queue<GravityShockwave>(mc_nShockwavePoolSize);
        public static List<GravityShockwave> ms_oActiveShockwaves = new List<GravityShockwave>(mc_nShockwavePoolSize);
        const int mc_nGravityWellPoolSize = 50;
        public static Queue<GravityWell> ms_oFreeGravityWells = new Queue<GravityWell>(mc_nGravityWellPoolSize);
        public static List<GravityWell> ms_oActiveGravityWells = new List<GravityWell>(mc_nGravityWellPoolSize);
        /// <summary>
        /// NewGame takes 15 player tokens for each player, so a full four-player match draws 60 of
        /// these 500.
        /// </summary>
        const int mc_nPlayerTokenPoolSize = 500;
        public static Queue<PlayerToken> ms_oFreePlayerTokens = new Queue<PlayerToken>(mc_nPlayerTokenPoolSize);
        public static List<PlayerToken> ms_oActivePlayerTokens = new List<PlayerToken>(mc_nPlayerTokenPoolSize);
        const int mc_nCometPoolSize = 10;
        public static Queue<Comet> ms_oFreeComets = new Queue<Comet>(mc_nCometPoolSize);
        public static List<Comet> ms_oActiveComets = new List<Comet>(mc_nCometPoolSize);

        /// <summary>
        /// Rebuilt by NewGame with one well per enabled controller, in the order One to Four. A
        /// list index therefore matches a PlayerIndex only when no earlier player was skipped.
        /// </summary>
        public static List<PlayerWell> ms_oPlayerWells = new List<PlayerWell>(4);

        /// <summary>
        /// Floating text messages such as the countdown numbers and bonus notices; Update advances
        /// them and DrawUI draws them last.
        /// </summary>
        public static ScoreTextManager ms_oScoreTextManager = new ScoreTextManager();

        #endregion


        #region Game Logic Members

        /// <summary>
        /// Set when a multiplayer match is down to one living player. The timer then counts down
        /// from 35 seconds while that player stays alive.
        /// </summary>
        public static bool ms_bEndGameCountDownStarted = false;
        public static float ms_fEndGameCountDownTimer = 0f;
        /// <summary>
        /// True when no player well is alive. The loop stops at the first living well, and an empty
        /// player list also yields true.
        /// </summary>
        public static bool AllPlayersDead
        {
            get
            {
                bool bPass = true;
                for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
                {
                    if (ms_oPlayerWells[iIndex].bIsAlive)
                    {
                        bPass = false;
                        break;
                    }
                }
                return bPass;
            }
        }

        /// <summary>
        /// Seconds since every player died. A value of zero also tells Update that the final scores
        /// have not been recorded yet; once it reaches mc_fTimeTilGameOver, 5 seconds, the match
        /// becomes GameOver.
        /// </summary>
        public float m_fTimeAllPlayersDead = 0f;
        public const float mc_fTimeTilGameOver = 5f;

        #endregion


        #region Rendering

        //WorldEffects
        public PointSpriteGrid m_oPointSpriteGrid;

        /// <summary>
        /// Set only in LoadContent. Update and Draw call these without null checks, so LoadContent
        /// has to run before the first frame.
        /// </summary>
        public static ParticleSystem ms_oCometPS = null;
        public static ParticleSystem ms_oCometHitGravityWellPS = null;
        public static ParticleSystem ms_oCometHitPlayerPS = null;
        public static ParticleSystem ms_oGravityWellExpPS = null;
        public static ParticleSystem ms_oGravityWellExpPS2 = null;
        public static ParticleSystem ms_oGravityWellMergePS = null;

        //DebugDraw
        private bool m_bDrawDebug;

        /// <summary>
        /// One oscilloscope widget. Draw moves and rotates it to each of the four world edges in
        /// turn and draws it at each.
        /// </summary>
        private OscillOpt m_oScope1;
        /// <summary>
        /// Scales the scope's offset from the centre and its width, so the scope sits just outside
        /// the world edge. If WorldMax.Y were 400, the top scope would sit at 410.
        /// </summary>
        private float mc_fScopeWorldSizeAdjustFactor = 1.025f;

        #endregion

        #region GravityWell Managing

        /// <summary>
        /// Reset by NewGame and updated each frame. Update reads its GetTokenCount as the target
        /// number of live game tokens and zeroes its m_fGlobalTimerModifier when a player hits a
        /// spawned well.
        /// </summary>
        public static GravityWellManager ms_oGravityWellManager = new GravityWellManager();

        #endregion

        #region UI

        /// <summary>
        /// Parallel to ms_oPlayerWells. Entry i of both frame lists belongs to player well i, and
        /// FadeOutControls, Update and DrawUI index the two lists with the same counter, so they
        /// must stay the same length.
        /// </summary>
        private List<PlayerScoreFrame> m_oPlayerScoreFrames = new List<PlayerScoreFrame>(4);
        private List<UnlockGameFrame> m_oUnlockFrames = new List<UnlockGameFrame>(4);
        /// <summary>
        /// Shows the end-game countdown. It is created here and again in LoadContent, which also
        /// makes it fully transparent.
        /// </summary>
        private TimeFrame m_oTimeFrame = new TimeFrame();

        #endregion


        /// <summary>
        /// NewGame sets InProgress, and Update sets GameOver five seconds after all players die.
        /// </summary>
        public static GravityMainGameState ms_eMainGameState = GravityMainGameState.NotStarted;
        /// <summary>
        /// Seconds left in the pre-match countdown. NewGame sets it to 6, and player input stays
        /// off while it is above zero.
        /// </summary>
        public static float ms_fStartCountdownTimer = 0f;

        #region Game Start/End Methods

        /// <summary>
        /// One-time setup: builds the render and collision grids, tunes the active visualizer's
        /// bloom, creates the edge oscilloscope, fills every pool, clones the shared particle
        /// systems and subscribes the gamepad feedback handlers. Each call enqueues another full
        /// set of pooled objects and adds the two handlers again.
        /// </summary>
        public void LoadContent()
        {
            // Setup Grid
            m_oPointSpriteGrid = new PointSpriteGrid(
                Globals.WorldMin, Globals.WorldMax,
                50.0f,
                800, 400);

            // Setup collision grid
            Globals.WorldSpaceCollisionGrid = new CollisionGrid2D(
                Globals.WorldMin, Globals.WorldMax,
                100.0f);

            // The collision grid is stored in Globals for other objects to query, and the sprite
            // grid loads its own content after both grids exist.
            m_oPointSpriteGrid.LoadContent();

            // Setup visualization bloom
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).BloomSettings.BaseIntensity = 1.5f;
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).BloomSettings.BaseSaturation = 1.5f;
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).BloomSettings.BloomIntensity = 1.75f;
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).BloomSettings.BloomSaturation = 1.5f;
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).BloomSettings.BloomThreshold = 0.125f;
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).BloomSettings.BlurAmount = 4.5f;

            // Setup visualization oscilloscopes
            m_oScope1 = (OscillOpt)OscillOpt.m_oClassDesc.Create();
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).ObjectWidgets.m_oWidgets.Add(m_oScope1);
            // The scope starts on the top edge. Its width spans the whole world width times the
            // same 1.025 factor, so it reaches just past both side edges.
            m_oScope1.ScreenPosition = new Vector2(0.0f, mc_fScopeWorldSizeAdjustFactor * Globals.WorldMax.Y);
            m_oScope1.m_oWidthParam.m_Value = (Globals.WorldMax.X - Globals.WorldMin.X) * mc_fScopeWorldSizeAdjustFactor;
            m_oScope1.m_oHeightParam.m_Value = (float)96;
            m_oScope1.m_oThicknessParam.m_Value = (float)4;
            // A rotation multiplier of zero means the initial orientation. Draw rewrites this for
            // each edge before drawing.
            m_oScope1.m_oRotationSlot.m_Multiplier = (float)0;
            m_oScope1.m_oCopySlot.m_Connected = CustomVis.Controllers[0];
            m_oScope1.Activate();

            // GameToken Pooling
            for (int iIndex = 0; iIndex < mc_nGameTokenPoolSize; iIndex++)
            {
                // Every pooled object is built here, up front, so NewGame and Update only move
                // existing instances between the queue and the active list.
                ms_oFreeGameTokens.Enqueue(new GameToken());
            }

            // PlayerToken Pooling
            for (int iIndex = 0; iIndex < mc_nPlayerTokenPoolSize; iIndex++)
            {
                ms_oFreePlayerTokens.Enqueue(new PlayerToken());
            }

            // Shockwave Pooling
            for (int iIndex = 0; iIndex < mc_nShockwavePoolSize; iIndex++)
            {
                ms_oFreeShockwaves.Enqueue(new GravityShockwave());
            }

            // GravityWell Pooling
            for (int iIndex = 0; iIndex < mc_nGravityWellPoolSize; iIndex++)
            {
                ms_oFreeGravityWells.Enqueue(new GravityWell());
            }

            // Comet Pooling
            ms_oCometPS = WidgetResources.CometParticleSystem.Clone();
            // These particle systems are shared by the whole match. Update advances each of them
            // once per frame, and Draw renders them at fixed points in the layer order.
            ms_oCometHitGravityWellPS = WidgetResources.CometHitGravityWellParticleSystem.Clone();
            ms_oCometHitPlayerPS = WidgetResources.CometHitPlayerParticleSystem.Clone();
            ms_oGravityWellExpPS = WidgetResources.GravityWellExplodeParticleSystem.Clone();
            ms_oGravityWellExpPS2 = WidgetResources.GravityWellExplodeParticleSystem2.Clone();
            ms_oGravityWellMergePS = WidgetResources.GravityWellMergeParticleSystem.Clone();
            for (int iIndex = 0; iIndex < mc_nCometPoolSize; iIndex++)
            {
                // Every pooled comet receives the same ms_oCometPS instance, so all comet
                // particles go to one system.
                ms_oFreeComets.Enqueue(new Comet(ms_oCometPS));
            }

            // Create all UI
            m_oTimeFrame = new TimeFrame();
            // Kept invisible until Update fades it in when the end-game countdown starts.
            m_oTimeFrame.Opacity = 0.0f;

            // UI Button Event Callbacks
            SensorXNAGamePad.ButtonPressEvent += new ButtonPressEventHandler(ButtonPress);
            // These handlers are static and give rumble and sound feedback for any gamepad press,
            // whether or not a match is running.
            SensorXNAGamePad.DirectionPressEvent += new DirectionPressEventHandler(ButtonChange);
        }

        /// <summary>
        /// Starts a match: applies the chosen difficulty, returns every live object to its pool,
        /// creates one player well for each enabled flag, places the wells, gives each well 15
        /// player tokens and its UI frames, and starts the 6-second countdown. LoadContent must
        /// already have run.
        /// </summary>
        public void NewGame(bool bPlayer1Active, bool bPlayer2Active, bool bPlayer3Active, bool bPlayer4Active)
        {
            // Set difficulty for game start
            Globals.CurrentDifficulty = Globals.NextDifficulty;

            // Clearing both timers lets the end-game countdown and the one-time score recording in
            // Update happen again in the new match.
            ms_bEndGameCountDownStarted = false;
            m_fTimeAllPlayersDead = 0.0f;

            // Reset grid
            m_oPointSpriteGrid.ResetSprites();

            // Main Game Setup
            ms_eMainGameState = GravityMainGameState.InProgress;
            // Wells and frames from the previous match are dropped here. The frame lists are
            // rebuilt next to the new player wells further down, which keeps the lists parallel.
            ms_oGravityWellManager.Reset();
            for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
            {
                ms_oPlayerWells[iIndex].Destroy(false);
            }
            ms_oPlayerWells.Clear();
            m_oPlayerScoreFrames.Clear();
            m_oUnlockFrames.Clear();
            // The loop runs forward because it only requeues shockwaves; the list is cleared after
            // the loop, not during it.
            for (int iIndex = 0; iIndex < ms_oActiveShockwaves.Count; iIndex++)
            {
                ms_oActiveShockwaves[iIndex].Remove();
                ms_oFreeShockwaves.Enqueue(ms_oActiveShockwaves[iIndex]);
            }
            ms_oActiveShockwaves.Clear();
            // Walks from the end and only calls Destroy. Unlike the shockwave and well loops, it
            // does no requeueing or clearing itself.
            for (int iIndex = ms_oActiveGameTokens.Count - 1; iIndex >= 0; iIndex--)
            {
                ms_oActiveGameTokens[iIndex].Destroy();
            }
            // Each well is destroyed with both flags false, put back in the free queue, and the
            // list is cleared once the loop ends.
            for (int iIndex = 0; iIndex < ms_oActiveGravityWells.Count; iIndex++)
            {
                ms_oActiveGravityWells[iIndex].Destroy(false, false);
                ms_oFreeGravityWells.Enqueue(ms_oActiveGravityWells[iIndex]);
            }
            ms_oActiveGravityWells.Clear();
            // Update may already have queued a dead comet, so the Contains check keeps a comet
            // from sitting in the free queue twice.
            for (int iIndex = 0; iIndex < ms_oActiveComets.Count; iIndex++)
            {
                ms_oActiveComets[iIndex].bIsAlive = false;
                if (!ms_oFreeComets.Contains(ms_oActiveComets[iIndex]))
                    ms_oFreeComets.Enqueue(ms_oActiveComets[iIndex]);
            }
            ms_oActiveComets.Clear();
            // Like the game tokens, player tokens are walked from the end and only Destroy is
            // called.
            for (int iIndex = ms_oActivePlayerTokens.Count - 1; iIndex >= 0; iIndex--)
            {
                ms_oActivePlayerTokens[iIndex].Destroy();
            }

            // Create active player wells
            if (bPlayer1Active)
                ms_oPlayerWells.Add(new PlayerWell(PlayerIndex.One));
            if (bPlayer2Active)
                ms_oPlayerWells.Add(new PlayerWell(PlayerIndex.Two));
            if (bPlayer3Active)
                ms_oPlayerWells.Add(new PlayerWell(PlayerIndex.Three));
            if (bPlayer4Active)
                ms_oPlayerWells.Add(new PlayerWell(PlayerIndex.Four));

            // Set the game to started NOW, before we change any player locations
            Globals.GameStarted = true;

            // Set starting locations adjusted for number of active players
            float StartingLocationOffset = 100.0f;
            // A lone player starts at the origin. With two to four players each well goes to the
            // corner tied to its PlayerIndex, 100 units out on both axes; Player Three, for
            // example, always starts at (-100, -100) whoever else joins. With no players, no case
            // matches and nothing is placed.
            switch (ms_oPlayerWells.Count)
            {
                case 1:
                    ms_oPlayerWells[0].mPosition = Vector3.Zero;
                    break;
                case 2:
                case 3:
                case 4:
                    for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
                    {
                        switch (ms_oPlayerWells[iIndex].m_ePlayerIndex)
                        {
                            case PlayerIndex.One:
                                ms_oPlayerWells[iIndex].mPosition = new Vector3(-StartingLocationOffset, StartingLocationOffset, 0);
                                break;
                            case PlayerIndex.Two:
                                ms_oPlayerWells[iIndex].mPosition = new Vector3(StartingLocationOffset, StartingLocationOffset, 0);
                                break;
                            case PlayerIndex.Three:
                                ms_oPlayerWells[iIndex].mPosition = new Vector3(-StartingLocationOffset, -StartingLocationOffset, 0);
                                break;
                            case PlayerIndex.Four:
                                ms_oPlayerWells[iIndex].mPosition = new Vector3(StartingLocationOffset, -StartingLocationOffset, 0);
                                break;
                        }
                    }
                    break;
            }

            // Generate associated UI for each player well
            for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
            {
                // The frames are added in the same loop as the wells they read, which keeps index
                // i of each frame list matched to ms_oPlayerWells[i].
                m_oPlayerScoreFrames.Add(new PlayerScoreFrame(ms_oPlayerWells[iIndex]));
                m_oUnlockFrames.Add(new UnlockGameFrame(ms_oPlayerWells[iIndex]));

                // Each player starts with 15 tokens taken straight from the free queue. This loop
                // does not check the queue count, so the 500-token pool must cover every player.
                for (int nIndex = 0; nIndex < 15; nIndex++)
                {
                    // Hook this new player token up
                    PlayerToken Temp = ms_oFreePlayerTokens.Dequeue();
                    Temp.Attach(null, ms_oPlayerWells[iIndex]);
                    ms_oActivePlayerTokens.Add(Temp);
                }
            }

            // Update's countdown fires its messages as the timer crosses 6, 3, 2, 1 and 0. The
            // countdown therefore lasts six seconds, and input unlocks at GO.
            ms_fStartCountdownTimer = 6.0f;
        }

        /// <summary>
        /// Fades out the score frames, any visible unlock frames and the time frame. Unlock frame i
        /// is read using the score frame loop's index.
        /// </summary>
        public void FadeOutControls()
        {
            for (int iIndex = 0; iIndex < m_oPlayerScoreFrames.Count; iIndex++)
            {
                m_oPlayerScoreFrames[iIndex].FadeOut();
                if (m_oUnlockFrames[iIndex].Opacity > 0.0f)
                    m_oUnlockFrames[iIndex].FadeOut();
            }
            if (m_oTimeFrame.Opacity > 0.0f)
                m_oTimeFrame.FadeOut();
        }

        /// <summary>
        /// Takes wells from the front of the active list, queues each one for reuse, destroys it
        /// without effects and removes it until the list is empty. It then clears the visualizer's
        /// widget render list.
        /// </summary>
        public void ClearGravityWells()
        {
            while (ms_oActiveGravityWells.Count > 0)
            {
                ms_oFreeGravityWells.Enqueue(ms_oActiveGravityWells[0]);
                ms_oActiveGravityWells[0].Destroy(false, false);
                ms_oActiveGravityWells.RemoveAt(0);
            }
            ((CustomVis)GravityCore.Instance.mVisualizerScreen.m_oActiveVisualizer).ClearWidgetRenderList();
        }

        #endregion


        /// <summary>
        /// Call this method AFTER the normal update for the GameCore has been called.
        /// </summary>
        public void Update(GameTime gameTime)
        {

            // Outside a match the current difficulty is held at Hard every frame. NewGame replaces
            // it with NextDifficulty when the next match starts.
            if (!Globals.GameStarted) { Globals.CurrentDifficulty = Difficulty.Hard; }

            // Update GravityWellManager
            ms_oGravityWellManager.Update(gameTime);

            // Start Countdown
            if (ms_fStartCountdownTimer > 0.0f)
            {
                // Temp keeps the timer value from before this frame's step, so each message fires
                // only on the frame the timer crosses its threshold. For example, stepping from
                // 3.01 to 2.99 shows "3". Because this is an else-if chain, a single step that
                // crosses two thresholds, say from 3.1 to 1.9, shows only "3".
                float Temp = ms_fStartCountdownTimer;
                ms_fStartCountdownTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // On the first frame after NewGame the timer steps down from exactly 6.0, which
                // satisfies this test and shows the opening message.
                if (Temp >= 6.0f && ms_fStartCountdownTimer < 6.0f)
                {
                    ms_oScoreTextManager.AddText(LorlaRix.GameCore.ms_oCenterPoint + new Vector2(0.0f, -150.0f), "Match starts in...",
                            Color.Orange, 1.0f, 10.0f, 3.5f, 0.25f, 0.25f, true);
                }
                else if (Temp >= 3.0f && ms_fStartCountdownTimer < 3.0f)
                {
                    Sounds.PlayCue("Beep");
                    ms_oScoreTextManager.AddText(LorlaRix.GameCore.ms_oCenterPoint + new Vector2(0.0f, -150.0f), "3",
                            Color.Orange, 1.5f, 25.0f, 1.5f, 0.25f, 0.25f, true);
                }
                else if (Temp >= 2.0f && ms_fStartCountdownTimer < 2.0f)
                {
                    Sounds.PlayCue("Beep");
                    ms_oScoreTextManager.AddText(LorlaRix.GameCore.ms_oCenterPoint + new Vector2(0.0f, -150.0f), "2",
                            Color.Orange, 1.5f, 25.0f, 1.5f, 0.25f, 0.25f, true);
                }
                else if (Temp >= 1.0f && ms_fStartCountdownTimer < 1.0f)
                {
                    Sounds.PlayCue("Beep");
                    ms_oScoreTextManager.AddText(LorlaRix.GameCore.ms_oCenterPoint + new Vector2(0.0f, -150.0f), "1",
                            Color.Orange, 1.5f, 25.0f, 1.5f, 0.25f, 0.25f, true);
                }
                else if ((Temp >= 0.0f && ms_fStartCountdownTimer < 0.0f))
                {
                    Sounds.PlayCue("BeepStart");
                    ms_oScoreTextManager.AddText(LorlaRix.GameCore.ms_oCenterPoint + new Vector2(0.0f, -150.0f), "GO!",
                            Color.Orange, 1.5f, 15.0f, 2.5f, 0.25f, 0.25f, true);
                }
            }


            // Update all player wells
            int nTotalPlayersAlive = 0;
            for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
            {
                // Player input is enabled only from the frame the countdown reaches zero or below.
                ms_oPlayerWells[iIndex].m_bUpdateInput = ms_fStartCountdownTimer <= 0.0f;
                ms_oPlayerWells[iIndex].Update(gameTime);
                if (ms_oPlayerWells[iIndex].bIsAlive)
                    nTotalPlayersAlive++;
            }


            // End Game Countdown Logic
            if (!ms_bEndGameCountDownStarted && nTotalPlayersAlive == 1 && ms_oPlayerWells.Count > 1)
            {
                ms_bEndGameCountDownStarted = true;
                ms_fEndGameCountDownTimer = 30.0f + 5.0f;
                m_oTimeFrame.FadeIn();
                for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
                {
                    if (ms_oPlayerWells[iIndex].bIsAlive)
                    {
                        // The loop stops at the first living well. With exactly one alive, that is
                        // the survivor, who gets the two notices in their own colour and a
                        // 10000-point award.
                        ms_oScoreTextManager.AddText(
                            LorlaRix.GameCore.ms_oCenterPoint + new Vector2(0.0f, -20.0f),
                            (30.0f).ToString() + " seconds remaining!",
                            new Color(ms_oPlayerWells[iIndex].mColor.Value), 1.25f, 5.0f, 6.0f, 0.5f, 0.5f, true);

                        ms_oScoreTextManager.AddText(
                            LorlaRix.GameCore.ms_oCenterPoint + new Vector2(0.0f, 20.0f),
                            "Points doubled!",
                            new Color(ms_oPlayerWells[iIndex].mColor.Value), 1.25f, 5.0f, 6.0f, 0.5f, 0.5f, true);

                        ms_oPlayerWells[iIndex].AddScore(10000, false, true, ms_oPlayerWells[iIndex].ScaledScreenLocation);

                        break;
                    }
                }
            }
            else if (ms_bEndGameCountDownStarted && nTotalPlayersAlive == 1)
            {
                ms_fEndGameCountDownTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (ms_fEndGameCountDownTimer <= 0.0f)
                {
                    ms_fEndGameCountDownTimer = 0.0f;
                    for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
                    {
                        if (ms_oPlayerWells[iIndex].bIsAlive)
                        {
                            // When time runs out, the survivor loses all of its tokens. The timer
                            // is clamped at zero, so this repeats each frame for as long as the
                            // survivor stays alive.
                            ms_oPlayerWells[iIndex].RemoveTokens(ms_oPlayerWells[iIndex].m_nNumTokens, false);
                            break;
                        }
                    }
                }
            }

            // Update all player UIs
            m_oTimeFrame.Update(gameTime);
            // Unlock frame i is updated with the same index as score frame i.
            for (int iIndex = 0; iIndex < m_oPlayerScoreFrames.Count; iIndex++)
            {
                m_oPlayerScoreFrames[iIndex].Update(gameTime);
                m_oUnlockFrames[iIndex].Update(gameTime);
            }

            // Update spawned player tokens
            for (int iIndex = ms_oActivePlayerTokens.Count - 1; iIndex >= 0; iIndex--)
            {
                // Iterating from the end keeps the loop valid should an Update take its own token
                // out of the list.
                ms_oActivePlayerTokens[iIndex].Update(gameTime);
            }

            // Update spawned game tokens
            int nCurrentTokenCount = 0;
            // Living tokens are counted before their Update runs, so a token that dies this frame
            // still counts toward the target until the next frame.
            for (int iIndex = ms_oActiveGameTokens.Count - 1; iIndex >= 0; iIndex--)
            {
                if (ms_oActiveGameTokens[iIndex].bIsAlive)
                    nCurrentTokenCount++;
                ms_oActiveGameTokens[iIndex].Update(gameTime);
            }

            // Try to spawn Tokens
            if (Globals.GameStarted)
            {
                // Tops the live token count up to the manager's target. With 3 alive and a target
                // of 5, two tokens spawn at random world locations. The target is re-read on every
                // pass, and a spawn is skipped when the free queue is empty.
                for (int iIndex = nCurrentTokenCount; iIndex < ms_oGravityWellManager.GetTokenCount(); iIndex++)
                {
                    if (ms_oFreeGameTokens.Count > 0)
                    {
                        GameToken oTempToken = ms_oFreeGameTokens.Dequeue();
                        oTempToken.Spawn(Globals.RandomWorldLocation());
                        ms_oActiveGameTokens.Add(oTempToken);
                    }
                }
            }
            else if (ms_oActiveGameTokens.Count > 0)
            {
                // Outside a match, live game tokens are returned to the pool without Destroy.
                // Remove with the item at index 0 removes that first entry.
                while (ms_oActiveGameTokens.Count > 0)
                {
                    ms_oFreeGameTokens.Enqueue(ms_oActiveGameTokens[0]);
                    ms_oActiveGameTokens.Remove(ms_oActiveGameTokens[0]);
                }
            }


            // Update all spawned gravity wells (not expiring ones)
            for (int iIndex = 0; iIndex < ms_oActiveGravityWells.Count; iIndex++)
            {
                // This pass only updates the wells. Dead wells stay in the list until the expiry
                // loop below requeues them.
                ms_oActiveGravityWells[iIndex].Update(gameTime);
            }


            // Update spawned shockwaves
            for (int iIndex = ms_oActiveShockwaves.Count - 1; iIndex >= 0; iIndex--)
            {
                // A shockwave that dies during its update is queued for reuse, has Remove called
                // on it and leaves the active list. The backward walk keeps RemoveAt safe.
                ms_oActiveShockwaves[iIndex].Update(gameTime);
                if (!ms_oActiveShockwaves[iIndex].IsAlive)
                {
                    ms_oFreeShockwaves.Enqueue(ms_oActiveShockwaves[iIndex]);
                    ms_oActiveShockwaves[iIndex].Remove();
                    ms_oActiveShockwaves.RemoveAt(iIndex);
                }
            }

            // Move/Update all spawned comets
            for (int iIndex = ms_oActiveComets.Count - 1; iIndex >= 0; iIndex--)
            {
                // Dead comets are queued only if not already in the free queue, then taken out of
                // the active list. Remove searches by reference and finds the entry at iIndex.
                ms_oActiveComets[iIndex].Update(gameTime);
                if (!ms_oActiveComets[iIndex].bIsAlive)
                {
                    if (!ms_oFreeComets.Contains(ms_oActiveComets[iIndex]))
                        ms_oFreeComets.Enqueue(ms_oActiveComets[iIndex]);
                    ms_oActiveComets.Remove(ms_oActiveComets[iIndex]);
                }
            }


            // Check for and resolve void/gravity well collisions
            // Also, check for and resolve spawned gravity well collisions
            for (int iFirstIndex = 0; iFirstIndex < ms_oActiveGravityWells.Count; iFirstIndex++)
            {
                // Every ordered pair of distinct living wells is visited, so each pair is seen
                // twice, once in each order. Distances are compared squared to avoid square roots.
                for (int iSecondIndex = 0; iSecondIndex < ms_oActiveGravityWells.Count; iSecondIndex++)
                {
                    // Skip yourself!
                    if (iFirstIndex != iSecondIndex &&
                        ms_oActiveGravityWells[iFirstIndex].bIsAlive && ms_oActiveGravityWells[iSecondIndex].bIsAlive)
                    {
                        // Exactly one well of the pair is a void. A non-void well inside the sum
                        // of both minimum boost distances is pushed out to exactly that distance
                        // from the void's centre. For example, with 40 and 60 the threshold is
                        // 100² = 10000, so wells 80 apart end up 100 apart. The void itself never
                        // moves.
                        if (ms_oActiveGravityWells[iFirstIndex].m_bVoid && !ms_oActiveGravityWells[iSecondIndex].m_bVoid ||
                            !ms_oActiveGravityWells[iFirstIndex].m_bVoid && ms_oActiveGravityWells[iSecondIndex].m_bVoid)
                        {
                            Vector2 v2Dist = ms_oActiveGravityWells[iFirstIndex].m_oGravitySource.Position -
                                ms_oActiveGravityWells[iSecondIndex].m_oGravitySource.Position;
                            float fDist = v2Dist.LengthSquared();
                            float fThreshold = ms_oActiveGravityWells[iFirstIndex].m_oGravitySource.MinBoostDist + ms_oActiveGravityWells[iSecondIndex].m_oGravitySource.MinBoostDist;
                            fThreshold *= fThreshold;
                            if (fDist < fThreshold)
                            {
                                Vector2 v2Dir = Vector2.Normalize(v2Dist);
                                // v2Dir points from the second well to the first. If the first is
                                // the void, the second is placed on its own side at the full
                                // threshold distance; otherwise the first is placed out from the
                                // second, which is the void. Both mPosition and the gravity source
                                // position are set so the two stay in sync.
                                if (ms_oActiveGravityWells[iFirstIndex].m_bVoid)
                                {
                                    Vector2 v2NewLocation = UtilityFunctions.Vec3ToVec2(ms_oActiveGravityWells[iFirstIndex].mPosition) -
                                        (float)Math.Sqrt(fThreshold) * v2Dir;
                                    ms_oActiveGravityWells[iSecondIndex].mPosition = UtilityFunctions.Vec2ToVec3(v2NewLocation);
                                    ms_oActiveGravityWells[iSecondIndex].m_oGravitySource.Position = v2NewLocation;
                                }
                                else
                                {
                                    Vector2 v2NewLocation = UtilityFunctions.Vec3ToVec2(ms_oActiveGravityWells[iSecondIndex].mPosition) +
                                        (float)Math.Sqrt(fThreshold) * v2Dir;
                                    ms_oActiveGravityWells[iFirstIndex].mPosition = UtilityFunctions.Vec2ToVec3(v2NewLocation);
                                    ms_oActiveGravityWells[iFirstIndex].m_oGravitySource.Position = v2NewLocation;
                                }
                            }
                        }
                        else if (ms_oActiveGravityWells[iFirstIndex].m_bSpawned &&
                            ms_oActiveGravityWells[iSecondIndex].m_bSpawned &&
                            !ms_oActiveGravityWells[iFirstIndex].m_bVoid && !ms_oActiveGravityWells[iSecondIndex].m_bVoid)
                        {
                            Vector2 v2Dist = ms_oActiveGravityWells[iFirstIndex].m_oGravitySource.Position -
                                ms_oActiveGravityWells[iSecondIndex].m_oGravitySource.Position;
                            float fDist = v2Dist.LengthSquared();
                            float fThreshold = ms_oActiveGravityWells[iFirstIndex].m_oGravitySource.MinBoostDist + ms_oActiveGravityWells[iSecondIndex].m_oGravitySource.MinBoostDist;
                            fThreshold *= 0.4f;
                            fThreshold *= fThreshold;
                            if (fDist < fThreshold)
                            {
                                // Resolve Collision
                                ms_oActiveGravityWells[iFirstIndex].m_fSize += ms_oActiveGravityWells[iSecondIndex].m_fSize;
                                // The surviving well takes the combined size and an even blend of
                                // both colours, whatever their sizes. The absorbed well stays in
                                // the list until the expiry loop returns wells whose bIsAlive is
                                // false to the pool.
                                ms_oActiveGravityWells[iFirstIndex].mColor = Vector3.Lerp(ms_oActiveGravityWells[iFirstIndex].mColor.Value, ms_oActiveGravityWells[iSecondIndex].mColor.Value, 0.5f);
                                ms_oActiveGravityWells[iFirstIndex].MergedWithWell(ms_oActiveGravityWells[iSecondIndex]);
                                ms_oActiveGravityWells[iSecondIndex].Destroy(true, true);
                                Sounds.PlayCue("Merge");
                            }
                        }
                    }
                }
            }


            // See if any gravity wells have ran out of time and need to expire
            for (int iIndex = ms_oActiveGravityWells.Count - 1; iIndex >= 0; iIndex--)
            {
                // Walked from the end because expired wells are removed with RemoveAt.
                if (!ms_oActiveGravityWells[iIndex].bIsAlive)
                {
                    ms_oFreeGravityWells.Enqueue(ms_oActiveGravityWells[iIndex]);
                    ms_oActiveGravityWells.RemoveAt(iIndex);
                }
                else if (ms_oActiveGravityWells[iIndex].m_bSpawned)
                {
                    // Spawned wells expire when their size drops below 0.35 for a void or below
                    // 0.5 for a normal well. A size of 0.4 ends a normal well but not a void.
                    if ((ms_oActiveGravityWells[iIndex].m_bVoid &&
                        ms_oActiveGravityWells[iIndex].m_fSize < 0.35f) ||
                        (!ms_oActiveGravityWells[iIndex].m_bVoid &&
                        ms_oActiveGravityWells[iIndex].m_fSize < 0.5f))
                    {
                        // Gravity burst - create shockwave here
                        if (ms_oFreeShockwaves.Count > 0 &&
                            !ms_oActiveGravityWells[iIndex].m_bVoid)
                        {
                            GravityShockwave oTempWave = ms_oFreeShockwaves.Dequeue();
                            oTempWave.Set(UtilityFunctions.Vec3ToVec2(ms_oActiveGravityWells[iIndex].mPosition),
                                1.0f, 400.0f, -150.0f, 225.0f, 2.0f, -150.0f, 5.0f, Globals.GravCat_GravityWellExplosion);
                            ms_oActiveShockwaves.Add(oTempWave);
                            ms_oActiveShockwaves[ms_oActiveShockwaves.Count - 1].GravitySource.Tag = ms_oActiveGravityWells[iIndex];
                            // This flag is set when a player collides with the well or the well
                            // was caught near such a hit, so those bursts are silent.
                            if (!ms_oActiveGravityWells[iIndex].m_bDisableDestroySound)
                                Sounds.PlayCue("GravityWellDie");
                        }

                        // The expired well is destroyed, queued for reuse and taken out of the
                        // active list in the same step.
                        ms_oActiveGravityWells[iIndex].Destroy(true, false);
                        ms_oFreeGravityWells.Enqueue(ms_oActiveGravityWells[iIndex]);
                        ms_oActiveGravityWells.RemoveAt(iIndex);
                    }
                }
            }


            // Check for and resolve token/wellCore collisions
            for (int iTokenIndex = ms_oActiveGameTokens.Count - 1; iTokenIndex >= 0; iTokenIndex--)
            {
                // See if a player picked this token up
                if (ms_oActiveGameTokens[iTokenIndex].m_bActive && ms_oActiveGameTokens[iTokenIndex].mTag == null)
                {
                    for (int iPlayerIndex = 0; iPlayerIndex < ms_oPlayerWells.Count; iPlayerIndex++)
                    {
                        if (ms_oPlayerWells[iPlayerIndex].bIsAlive)
                        {
                            float fDist = Vector2.DistanceSquared(UtilityFunctions.Vec3ToVec2(ms_oPlayerWells[iPlayerIndex].mPosition),
                                                                  UtilityFunctions.Vec3ToVec2(ms_oActiveGameTokens[iTokenIndex].mPosition));
                            float fColDist = ms_oPlayerWells[iPlayerIndex].CurrentCollisionDistance;
                            if (fDist < fColDist * fColDist)
                            {
                                ms_oActiveGameTokens[iTokenIndex].Pickup(ms_oPlayerWells[iPlayerIndex]);
                                ms_oPlayerWells[iPlayerIndex].TokenPickedUp(ms_oActiveGameTokens[iTokenIndex]);
                            }
                        }
                    }
                }
            }


            // Check for and resolve well collider/wellCore collisions
            for (int iGWellIndex = ms_oActiveGravityWells.Count - 1; iGWellIndex >= 0; iGWellIndex--)
            {
                // Detect player-gravity Well collisions & respond to them
                if (ms_oActiveGravityWells[iGWellIndex].bIsAlive)
                {
                    // A void keeps living players out. A player closer than its collision distance
                    // plus the void's maximum boost distance is pushed back along the line from
                    // the void's centre until it sits exactly at that sum. Both the well position
                    // and its main gravity source are moved.
                    if (ms_oActiveGravityWells[iGWellIndex].m_bVoid)
                    {
                        for (int j = 0; j < ms_oPlayerWells.Count; j++)
                        {
                            if (ms_oPlayerWells[j].bIsAlive)
                            {
                                float fDist = Vector2.DistanceSquared(UtilityFunctions.Vec3ToVec2(ms_oPlayerWells[j].mPosition),
                                                                      UtilityFunctions.Vec3ToVec2(ms_oActiveGravityWells[iGWellIndex].mPosition));
                                float fColDist = ms_oPlayerWells[j].CurrentCollisionDistance + ms_oActiveGravityWells[iGWellIndex].m_oGravitySource.MaxBoostDist;
                                fColDist *= fColDist;
                                if (fDist < fColDist)
                                {
                                    Vector2 v2Dir = Vector2.Normalize(UtilityFunctions.Vec3ToVec2(ms_oPlayerWells[j].mPosition) - UtilityFunctions.Vec3ToVec2(ms_oActiveGravityWells[iGWellIndex].mPosition));
                                    Vector2 v2NewLocation = UtilityFunctions.Vec3ToVec2(ms_oActiveGravityWells[iGWellIndex].mPosition) + v2Dir * (ms_oActiveGravityWells[iGWellIndex].m_oGravitySource.MaxBoostDist + ms_oPlayerWells[j].CurrentCollisionDistance);
                                    ms_oPlayerWells[j].mPosition = UtilityFunctions.Vec2ToVec3(v2NewLocation);
                                    ms_oPlayerWells[j].m_oMainGravitySource.Position = v2NewLocation;
                                }
                            }
                        }
                    }
                    else if (ms_oActiveGravityWells[iGWellIndex].m_bSpawned)
                    {
                        for (int j = 0; j < ms_oPlayerWells.Count; j++)
                        {
                            if (ms_oPlayerWells[j].bIsAlive)
                            {
                                float fDist = Vector2.DistanceSquared(UtilityFunctions.Vec3ToVec2(ms_oPlayerWells[j].mPosition),
                                                                      UtilityFunctions.Vec3ToVec2(ms_oActiveGravityWells[iGWellIndex].mPosition));
                                float fColDist = ms_oPlayerWells[j].CurrentCollisionDistance + ms_oActiveGravityWells[iGWellIndex].m_oGravitySource.MinBoostDist;
                                fColDist *= 0.625f;
                                fColDist *= fColDist;
                                if (fDist < fColDist)
                                {
                                    // On a hit, the well's destroy sound is muted, the player
                                    // handles the hit and the manager's global timer modifier is
                                    // zeroed. Other wells within 250 units are muted and shrunk to
                                    // size 0, and comets within 250 units are destroyed.
                                    ms_oActiveGravityWells[iGWellIndex].m_bDisableDestroySound = true;
                                    ms_oPlayerWells[j].HitByGravityWell(ms_oActiveGravityWells[iGWellIndex]);
                                    ms_oGravityWellManager.m_fGlobalTimerModifier = 0.0f;
                                    for (int nIndex = 0; nIndex < ms_oActiveGravityWells.Count; nIndex++)
                                    {
                                        if (nIndex != iGWellIndex && Vector3.DistanceSquared(ms_oActiveGravityWells[iGWellIndex].mPosition, ms_oActiveGravityWells[nIndex].mPosition) < 250 * 250)
                                        {
                                            ms_oActiveGravityWells[nIndex].m_bDisableDestroySound = true;
                                            // Size 0 is under both expiry thresholds, so next
                                            // frame's expiry loop removes these wells; non-void
                                            // ones still burst into a silent shockwave if one is
                                            // free.
                                            ms_oActiveGravityWells[nIndex].m_fSize = 0.0f;
                                        }
                                    }
                                    for (int nIndex = 0; nIndex < ms_oActiveComets.Count; nIndex++)
                                    {
                                        if (Vector3.DistanceSquared(ms_oActiveGravityWells[iGWellIndex].mPosition, ms_oActiveComets[nIndex].mPosition) < 250 * 250)
                                        {
                                            ms_oActiveComets[nIndex].Destroy();
                                        }
                                    }
                                    // Only one player can trigger a given well's hit; checking
                                    // moves on to the next well.
                                    break;  // Were done!
                                }
                            }
                        }
                    }
                }
            }

            // Update/Clear grid
            m_oPointSpriteGrid.Update(gameTime);

            // Adjust post filters & other camera-level influenced elements
            Globals.CurrentZoom = ((OrthoCamera)LorlaRix.GameCore.mCamera).ViewPortZoomFactor;
            // Sprite scaling is the reciprocal of zoom: a zoom of 2 gives 0.5. Draw passes it to
            // the particle systems as their global render scalar.
            Globals.CurrentSpriteScaling = 1.0f / Globals.CurrentZoom;

            // Update ScoreTexts
            ms_oScoreTextManager.Update(gameTime);

            // Upadte all particle systems
            ms_oGravityWellExpPS.Update(gameTime);
            ms_oGravityWellExpPS2.Update(gameTime);
            ms_oGravityWellMergePS.Update(gameTime);
            ms_oCometPS.Update(gameTime);
            ms_oCometHitGravityWellPS.Update(gameTime);
            ms_oCometHitPlayerPS.Update(gameTime);
            for (int nIndex = 0; nIndex < ms_oPlayerWells.Count; nIndex++)
            {
                ms_oPlayerWells[nIndex].m_oExplodePS.Update(gameTime);
                ms_oPlayerWells[nIndex].m_oHitGravityWellPS.Update(gameTime);
                ms_oPlayerWells[nIndex].m_oMassExplosionPS.Update(gameTime);
                ms_oPlayerWells[nIndex].m_oSpeedBoostPS.Update(gameTime);
                ms_oPlayerWells[nIndex].m_oTokenPickupPS.Update(gameTime);
            }


            // All players dead check for endGame
            if (AllPlayersDead && ms_eMainGameState == GravityMainGameState.InProgress)
            {
                // The zero check makes score recording run once, on the first frame that every
                // player is dead. After this frame's time is added, the value is no longer zero.
                if (m_fTimeAllPlayersDead == 0.0f)
                {
                    // Starting at -100 lets any higher score take the lead. The strict comparison
                    // means a tie keeps the earlier player in the list.
                    int nHighestScore = -100;
                    PlayerWell TopScorer = null;
                    for (int nIndex = 0; nIndex < ms_oPlayerWells.Count; nIndex++)
                    {
                        // All scores are recorded locally
                        string sPlayerName = "";
                        // Signed-in gamers are looked up by PlayerIndex. A slot without a gamer
                        // gets a numbered name, so PlayerIndex.Three becomes "Player 3".
                        if (GravityCore.Instance.m_oSignedInGamers[(int)ms_oPlayerWells[nIndex].m_ePlayerIndex] == null)
                        {
                            sPlayerName = "Player " + ((int)ms_oPlayerWells[nIndex].m_ePlayerIndex + 1).ToString();
                        }
                        else
                        {
                            sPlayerName = GravityCore.Instance.m_oSignedInGamers[(int)ms_oPlayerWells[nIndex].m_ePlayerIndex].Gamertag;
                        }
                        Globals.CurrentHighScores.AddScore(ms_oPlayerWells[nIndex].m_nCurrentScore, sPlayerName);
                        GravityCore.ms_bSaveNeeded = true;

                        // Check to see if this player is one who earned an achievement
                        if (ms_oPlayerWells[nIndex].m_nCurrentScore > nHighestScore)
                        {
                            nHighestScore = ms_oPlayerWells[nIndex].m_nCurrentScore;
                            TopScorer = ms_oPlayerWells[nIndex];
                        }
                    }
                    // The TopDog accomplishment is only awarded in matches with more than one
                    // player.
                    if (TopScorer != null && ms_oPlayerWells.Count > 1)
                        Accomplishments.UpdateSpecificAccomplishment(TopScorer, AccomplishmentID.TopDog);
                }
                m_fTimeAllPlayersDead += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Once GameStarted is false, the next Update returns all live game tokens to the
                // pool and forces the difficulty back to Hard.
                if (m_fTimeAllPlayersDead >= mc_fTimeTilGameOver)
                {
                    Globals.GameStarted = false;
                    ms_eMainGameState = GravityMainGameState.GameOver;
                }
            }
                  
            
            
            Accomplishments.UpdateAccomplishments();

            // Do all unlock actions
            for (int nIndex = 0; nIndex < m_oUnlockFrames.Count; nIndex++)
            {
                // Each player's unlock frame shows one queued accomplishment at a time. The next
                // one is taken only after the frame has fully faded out to zero opacity. The queue
                // is indexed by PlayerIndex, not by list position.
                if (Accomplishments.AccompQueue[(int)m_oUnlockFrames[nIndex].m_oPlayerWell.m_ePlayerIndex].Count > 0 &&
                    m_oUnlockFrames[nIndex].Opacity <= 0.0f)
                {
                    AccomplishmentQueuePair Temp = Accomplishments.AccompQueue[(int)m_oUnlockFrames[nIndex].m_oPlayerWell.m_ePlayerIndex].Dequeue();
                    m_oUnlockFrames[nIndex].m_oLblUnlockText.Text = Accomplishments.Names[(int)Temp.accomplishmentID];
                    m_oUnlockFrames[nIndex].m_oCtrlUnlockIcon.BackTexture = Accomplishments.UnlockedTextures[(int)Temp.accomplishmentID];
                    Accomplishments.SetAccomplishmentLevelLabel(m_oUnlockFrames[nIndex].m_oLblUnlockLevel, Temp.accomplishmentLevel);
                    m_oUnlockFrames[nIndex].FadeIn();

                    Sounds.PlayCue("Accomplishment");
                }
            }
        }

        /// <summary>
        /// Call this method AFTER the normal draw for the GameCore has been called.
        /// </summary>
        public void Draw()
        {
            // Draw point sprite grid
            m_oPointSpriteGrid.Draw();

            // Draw 'explodey' particles
            ParticleSystem.GlobalRenderScalar = Globals.CurrentSpriteScaling;
            // Layers are drawn back to front: grid, player-well particles, comet trails, normal
            // wells, explosion and merge particles, comets, hit particles, game tokens, voids,
            // player tokens and player wells. The render scalar is set first so every particle
            // system uses the current zoom.
            for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
            {
                ms_oPlayerWells[iIndex].m_oExplodePS.Draw(GameCore.mGameTime);
                ms_oPlayerWells[iIndex].m_oHitGravityWellPS.Draw(GameCore.mGameTime);
                ms_oPlayerWells[iIndex].m_oMassExplosionPS.Draw(GameCore.mGameTime);
                ms_oPlayerWells[iIndex].m_oSpeedBoostPS.Draw(GameCore.mGameTime);
                ms_oPlayerWells[iIndex].m_oTokenPickupPS.Draw(GameCore.mGameTime);
            }
            ms_oCometPS.Draw(GameCore.mGameTime);
            // Normal wells are drawn beneath the explosion particles. Voids are drawn in a later
            // batch, above the game tokens.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int i = 0; i < ms_oActiveGravityWells.Count; i++)
            {
                if (!ms_oActiveGravityWells[i].m_bVoid)
                {
                    ms_oActiveGravityWells[i].Draw();
                }
            }
            GameCore.mSpriteBatch.End();
            ms_oGravityWellExpPS.Draw(GameCore.mGameTime);
            ms_oGravityWellExpPS2.Draw(GameCore.mGameTime);
            ms_oGravityWellMergePS.Draw(GameCore.mGameTime);
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int i = 0; i < ms_oActiveComets.Count; i++)
            {
                ms_oActiveComets[i].Draw();
            }
            GameCore.mSpriteBatch.End();
            ms_oCometHitPlayerPS.Draw(GameCore.mGameTime);
            ms_oCometHitGravityWellPS.Draw(GameCore.mGameTime);
            
            // Draw all the spawned Game Tokens
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int iIndex = 0; iIndex < ms_oActiveGameTokens.Count; iIndex++)
            {
                ms_oActiveGameTokens[iIndex].Draw();
            }
            GameCore.mSpriteBatch.End();

            // Draw all the gravity wells
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int i = 0; i < ms_oActiveGravityWells.Count; i++)
            {
                if (ms_oActiveGravityWells[i].m_bVoid)
                {
                    ms_oActiveGravityWells[i].Draw();
                }
            }
            GameCore.mSpriteBatch.End();

            // Draw all Active Player Tokens
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            for (int iIndex = 0; iIndex < ms_oActivePlayerTokens.Count; iIndex++)
            {
                ms_oActivePlayerTokens[iIndex].Draw();
            }
            GameCore.mSpriteBatch.End();

            // Draw all Active Player Wells
           GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
           for (int iIndex = 0; iIndex < ms_oPlayerWells.Count; iIndex++)
            {
                ms_oPlayerWells[iIndex].Draw();
            }
            GameCore.mSpriteBatch.End();


            // The one scope widget is drawn four times: top edge with no rotation, bottom at Pi,
            // right at Pi/2 and left at -Pi/2. Each move is followed by UpdateTransform so the
            // draw uses the new position and rotation.
            m_oScope1.ScreenPosition = new Vector2(0.0f, mc_fScopeWorldSizeAdjustFactor * Globals.WorldMax.Y);
            m_oScope1.m_oRotationSlot.m_Multiplier = (float)0;
            m_oScope1.UpdateTransform(GameCore.mGameTime);
            m_oScope1.ForceDraw(false);

            m_oScope1.ScreenPosition = new Vector2(0, mc_fScopeWorldSizeAdjustFactor * Globals.WorldMin.Y);
            m_oScope1.m_oRotationSlot.m_Multiplier = MathHelper.Pi;
            m_oScope1.UpdateTransform(GameCore.mGameTime);
            m_oScope1.ForceDraw(false);
            
            m_oScope1.ScreenPosition = new Vector2(mc_fScopeWorldSizeAdjustFactor * Globals.WorldMax.X, 0.0f);
            m_oScope1.m_oRotationSlot.m_Multiplier = MathHelper.PiOver2;
            m_oScope1.UpdateTransform(GameCore.mGameTime);
            m_oScope1.ForceDraw(true);

            m_oScope1.ScreenPosition = new Vector2(mc_fScopeWorldSizeAdjustFactor * Globals.WorldMin.X, 0.0f);
            m_oScope1.m_oRotationSlot.m_Multiplier = -MathHelper.PiOver2;
            m_oScope1.UpdateTransform(GameCore.mGameTime);
            m_oScope1.ForceDraw(true);
        }

        /// <summary>
        /// Call this method AFTER the normal draw for the GameCore has been called.
        /// </summary>
        public void DrawUI()
        {
            // Draw player-specific frames
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Player focus frames and the end-game time frame share one sprite batch.
            for (int nIndex = 0; nIndex < ms_oPlayerWells.Count; nIndex++)
            {
                ms_oPlayerWells[nIndex].m_oFocusFrame.Draw();
            }

            m_oTimeFrame.Draw();

            GameCore.mSpriteBatch.End();

            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Score frame i and unlock frame i are drawn together with the same index.
            for (int nIndex = 0; nIndex < m_oPlayerScoreFrames.Count; nIndex++)
            {
                m_oPlayerScoreFrames[nIndex].Draw();
                m_oUnlockFrames[nIndex].Draw();
            }
            GameCore.mSpriteBatch.End();

            // Draw ScoreTexts
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Score texts get their own batch, drawn after the frames so they appear on top.
            ms_oScoreTextManager.Draw();
            GameCore.mSpriteBatch.End();
        }

        /// <summary>
        /// Call this method AFTER the normal draw for the GameCore has been called.
        /// </summary>
        public void DrawDebug()
        {
            // Does nothing unless m_bDrawDebug is set.
            if (m_bDrawDebug)
            {
                m_oPointSpriteGrid.DrawDebug(2.0f, new Color(150, 150, 150, 150));

                // Draw Collision Grid
                Globals.WorldSpaceCollisionGrid.Draw(2.0f, Color.White);

                // Draw Invisible boost ranges for all gravity wells
                for (int iIndex = 0; iIndex < GravitySource.Sources.Count; iIndex++)
                {
                    // Each gravity source in GravitySource.Sources gets a half-opacity red circle
                    // at its minimum boost distance and a green circle at its maximum boost
                    // distance.
                    LorlaRix.UtilityFunctions.Draw2dCircle(GravitySource.Sources[iIndex].Position,
                        GravitySource.Sources[iIndex].MinBoostDist, 2.0f,
                        LorlaRix.UtilityFunctions.ApplyOpacityToColor(Color.Red, 0.5f), 4 * 8);
                    LorlaRix.UtilityFunctions.Draw2dCircle(GravitySource.Sources[iIndex].Position,
                        GravitySource.Sources[iIndex].MaxBoostDist, 2.0f,
                        LorlaRix.UtilityFunctions.ApplyOpacityToColor(Color.Green, 0.5f), 4 * 8);
                }


                // Draw player well collider
                if (ms_oPlayerWells.Count > 0)
                {
                    // Only the first player well's collider and its lastforce value are drawn; the
                    // force text goes to the fixed screen position (400, 400).
                    LorlaRix.UtilityFunctions.Draw2dCircle(UtilityFunctions.Vec3ToVec2(ms_oPlayerWells[0].mPosition),
                       ms_oPlayerWells[0].CurrentCollisionDistance, 2.0f, Color.Yellow, 4 * 8);

                    LorlaRix.GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    // Display force direction currently applied to the player well
                    UtilityFunctions.DrawShadowedText(new Vector2(400, 400), 1.0f, ms_oPlayerWells[0].lastforce.ToString(),
                        LorlaRix.GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Center, Color.White);
                    LorlaRix.GameCore.mSpriteBatch.End();

                }

                ms_oGravityWellManager.DrawDebug();

            }
        }

        /// <summary>
        /// Handles any gamepad button press. It rumbles the pad when UI rumble is enabled in the
        /// game config, and plays a click only while the visualizer screen has an overlay.
        /// </summary>
        public static void ButtonPress(PlayerIndex playerIndex)
        {
            if (Globals.mGameConfig != null && Globals.mGameConfig.mUIRumbleEnabled)
                SensorXNAGamePad.SetVibration(playerIndex, 0.75f, 0.75f, 0.2f);
            if (GravityCore.Instance.mVisualizerScreen.Overlay != null)
                Sounds.PlayCue("Button_Click");
        }

        /// <summary>
        /// Handles direction presses the same way as ButtonPress, with a lighter, shorter rumble
        /// (0.5 and 0.15 against 0.75 and 0.2) and the rollover sound.
        /// </summary>
        public static void ButtonChange(PlayerIndex playerIndex)
        {
            if (Globals.mGameConfig != null && Globals.mGameConfig.mUIRumbleEnabled)
                SensorXNAGamePad.SetVibration(playerIndex, 0.5f, 0.5f, 0.15f);
            if (GravityCore.Instance.mVisualizerScreen.Overlay != null)
                Sounds.PlayCue("Button_RollOver");
        }
    }

    /// <summary>
    /// NotStarted is the initial value. NewGame moves the game to InProgress, and Update moves it
    /// to GameOver five seconds after every player dies.
    /// </summary>
    public enum GravityMainGameState
    {
        NotStarted,
        InProgress,
        GameOver
    }
}
