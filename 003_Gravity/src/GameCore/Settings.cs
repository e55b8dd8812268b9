using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity
{
    /// <summary>
    /// Static class containing various constants associated with the running of the game
    /// </summary>
    public static class Settings
    {
        // The resolution width of the game at the start of the drawing function
        // All on-screen coordinates should be assumed to be relative to this resolution
        public const int StartDrawingWidth = 1280;

        // The resolution height of the game at the start of the drawing function
        public const int StartDrawingHeight = 720;

        // The names of the various system files
        public const string GameConfigFile = "GravityConfig.dat";
        /// <summary>
        /// The file names are bare, with no folder, so where they land depends on the code that
        /// opens them.
        /// </summary>
        public const string HighScoresFile = "GravityScores.dat";

        // How hard the controller vibrates when a button is rolled over
        public const float ButtonChangeVibrateAmount = 0.5f;

        // How fast that vibration fades
        public const float ButtonChangeVibrateDecay = 0.15f;

        // How hard the controller vibrates when a button is pressed
        public const float ButtonPressVibrateAmount = 0.75f;

        // How fast that vibration fades 
        public const float ButtonPressVibrateDecay = 0.2f;

        // Whether or not it is ok to load custom visualizers laid out in binary file formats
        public const Boolean LoadBinaryVisualizers = true;

        // Whether or not it is ok to save custom visualizers in binary file formats
        public const Boolean SaveBinaryVisualizers = true;

        // The max number of characters that a custom visualizer name is allowed
        public const int MaxCustomVisualizerNameLength = 40;

        // The maximum number of widgets allowed in a visualizer
        public const int MaxWidgetCount = 50;

        public const float MaxPointSpriteVelocity = 250.0f;

        public const float GameUIOpacity = 0.7f;

        /// <summary>
        /// Each token tier is worth double the one below it: 3, 6, 12.
        /// </summary>
        public const int GameTokenSmallScore = 3;
        public const int GameTokenMediumScore = 6;
        public const int GameTokenLargeScore = 12;

        /// <summary>
        /// The fade-out speeds for the Out and In directions are kept separate, 3 against 1.
        /// </summary>
        public const float GameUIFadeOutSpeedOut = 3.0f;
        public const float GameUIFadeOutSpeedIn = 1.0f;
        public const float GameUIFadeOutOpacity = 0.4f;

        public const float PlayerHitGravityWellExplosionRange = 250.0f;
        /// <summary>
        /// The square is precomputed (250 × 250 = 62500) so it can be compared with squared
        /// distances without taking a root.
        /// </summary>
        public const float PlayerHitGravityWellExplosionRangeSq = PlayerHitGravityWellExplosionRange * PlayerHitGravityWellExplosionRange;

        public const float GravityWellSpawnDist = 250.0f;
        /// <summary>
        /// 250 squared gives 62500, and this must change whenever GravityWellSpawnDist changes.
        /// Because it is a const expression, it follows automatically.
        /// </summary>
        public const float GravityWellSpawnDistSq = GravityWellSpawnDist * GravityWellSpawnDist;

        /// <summary>
        /// This is tied to the gravity well spawn distance, so changing that value moves both spawn
        /// radii.
        /// </summary>
        public const float SpaceVoidSpawnDist = GravityWellSpawnDist;
        public const float SpaceVoidSpawnDistSq = SpaceVoidSpawnDist * SpaceVoidSpawnDist;

        public const int PlayerIntoGravityWellBonus = 3000;

        public const int PlayerKillWellBonus = 8000;

        public const int GravityWellIntoGravityWellBonus = 1000;

        public const int CometIntoGravityWellBonus = 2000;

        public const int CometIntoPlayerBonus = 5000;

        public const int LastAliveBonus = 10000;

        public const float EndGameCountDownTime = 30.0f;

        public const float LongGameDifficultyBoost = 3.0f;
    }
}
