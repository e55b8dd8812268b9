/*
 * Frame-based animation over either a list of content textures, loaded by LoadContent, or the
 * frames of one sprite sheet. Update accumulates elapsed time and advances the current frame,
 * wrapping to the first. CurrentTexture and SourceRectangle then report what to draw for that
 * frame. In texture-list mode they return null and Rectangle.Empty until LoadContent has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LorlaRix.Graphics
{
    public class AnimatedTexture
    {
        private float mFrameDelay = 0.25f;
        private List<string> mTextureNames; //textures to load
        private SpriteSheet mSpriteSheet;
        private int mCurrentIndex; //currently displayed texture
        private List<Texture2D> mTextures = null; //loaded textures
        private float mTimeSinceLastChange = 0; //counter for when we can incremenet to next texture

        public float FrameDelay
        {
            get { return mFrameDelay; }
        }
        public Texture2D CurrentTexture
        {
            get
            {
                // Loaded textures take precedence; in sprite-sheet mode every frame shares one
                // texture and only the source rectangle changes.
                if (mTextures != null)
                    return mTextures[mCurrentIndex];
                if (mSpriteSheet != null)
                    return mSpriteSheet.Texture;
                return null;
            }
        }
        public Rectangle SourceRectangle
        {
            get 
            {
                // In texture-list mode each frame's texture is drawn whole.
                if(mTextures != null)
                    return new Rectangle(0, 0, mTextures[mCurrentIndex].Width, mTextures[mCurrentIndex].Height);
                if(mSpriteSheet!=null)
                    return mSpriteSheet.SourceRectangle(mCurrentIndex);
                return Rectangle.Empty; 
            }
        }

        public AnimatedTexture(float frameDelay, params string[] textureNames)
        {
            mFrameDelay = frameDelay;
            mTextureNames = new List<string>(textureNames.Length);
            for (int i = 0; i < textureNames.Length; i++)
                mTextureNames.Add(textureNames[i]);
            mCurrentIndex = 0;
        }

        public AnimatedTexture(float frameDelay, SpriteSheet spriteSheet)
        {
            mFrameDelay = frameDelay;
            mSpriteSheet = spriteSheet;
        }

        public void LoadContent()
        {
            // Sprite-sheet instances have no names, so there is nothing to load.
            if (mTextureNames == null)
                return;
            mTextures = new List<Texture2D>(mTextureNames.Count);

            foreach (string t in mTextureNames)
            {
                mTextures.Add(GameCore.mContent.Load<Texture2D>(t));
            }
        }
        /// <summary>
        /// returns true if the animation moved on to another frame
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        public bool Update(GameTime gameTime)
        {
            bool bFrameChanged = false;
            mTimeSinceLastChange += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A loop rather than an if lets a long tick advance several frames: with a delay of
            // 0.25 and 0.6 s accumulated, it advances two frames and keeps 0.1 s. The strict
            // comparison means exactly 0.25 s does not advance yet.
            while (mTimeSinceLastChange > mFrameDelay)
            {
                mTimeSinceLastChange -= mFrameDelay;
                mCurrentIndex++;
                bFrameChanged = true;
                if ((mTextures!=null && mCurrentIndex>=mTextures.Count) || (mSpriteSheet!=null && mCurrentIndex>=mSpriteSheet.NumSprites))
                    mCurrentIndex = 0;
            }
            return bFrameChanged;
        }
    }
}
