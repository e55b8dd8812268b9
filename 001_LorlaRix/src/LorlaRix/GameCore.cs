using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix
{
    /// <summary>
    /// Holds the process-wide objects of the running game (device, content, sprite batch, camera...).
    /// </summary>
    public static class GameCore
    {
        public static Game mGame;
        public static GraphicsDeviceManager mGraphics;
        public static ContentManager mContent;
        public static SpriteBatch mSpriteBatch;
        public static SpriteFont mBasicFont;
        public static GameTime mGameTime = new GameTime();
        public static Camera mCamera;
        public static LineManager mLineManager;
        public static Random mRandom = new Random();

        public static AudioEngine mAudioEngine;
        public static WaveBank mWaveBank;
        public static SoundBank mSoundBank;

        /// <summary>
        /// The size everything is drawn at, before it is scaled to the back buffer
        /// </summary>
        public static int mFixedDrawingWidth;
        public static int mFixedDrawingHeight;

        /// <summary>
        /// The whole drawing area, the title safe area inside it and its center, in fixed drawing pixels
        /// </summary>
        public static Vector2 ms_oOutsideUpperLeft;
        public static Vector2 ms_oOutsideLowerRight;
        public static Vector2 ms_oInsideUpperLeft;
        public static Vector2 ms_oInsideLowerRight;
        public static Vector2 ms_oCenterPoint;

        public const float mc_fTitleSafeMargin = 0.1f;

        public static GraphicsDevice GraphicsDevice
        {
            get { return mGraphics.GraphicsDevice; }
        }

        public static void Initialize(GraphicsDeviceManager graphics, ContentManager content, int nFixedDrawingWidth, int nFixedDrawingHeight)
        {
            mGraphics = graphics;
            mContent = content;
            mFixedDrawingWidth = nFixedDrawingWidth;
            mFixedDrawingHeight = nFixedDrawingHeight;

            mGraphics.PreferredBackBufferWidth = nFixedDrawingWidth;
            mGraphics.PreferredBackBufferHeight = nFixedDrawingHeight;

            ms_oOutsideUpperLeft = Vector2.Zero;
            ms_oOutsideLowerRight = new Vector2(mFixedDrawingWidth, mFixedDrawingHeight);
            ms_oInsideUpperLeft = new Vector2(mFixedDrawingWidth * mc_fTitleSafeMargin, mFixedDrawingHeight * mc_fTitleSafeMargin);
            ms_oInsideLowerRight = ms_oOutsideLowerRight - ms_oInsideUpperLeft;
            ms_oCenterPoint = ms_oOutsideLowerRight / 2.0f;
        }

        /// <summary>
        /// Sets the native back buffer resolution; drawing stays at the fixed drawing size
        /// </summary>
        public static void SetResolution(int nWidth, int nHeight)
        {
            mGraphics.PreferredBackBufferWidth = nWidth;
            mGraphics.PreferredBackBufferHeight = nHeight;
            mGraphics.ApplyChanges();
        }
    }
}
