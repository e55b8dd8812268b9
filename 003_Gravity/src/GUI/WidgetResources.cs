/*
 * Holds assets that widgets share, in static fields, and fills them in one pass through
 * LoadContent. LoadContent loads particle systems, textures and one effect through
 * GameCore.mContent, and runs each particle system's own LoadContent. It also builds a collision
 * grid that spans GameCore's outside corner points. Until LoadContent has run, every reference
 * field here is null, the vectors are zero and the grid is null. LoadContent does not assign
 * several of the declared fields, so those keep their initial null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using LorlaRix.GUI;
using LorlaRix.Utility_Classes;
using LorlaRix;
using LorlaRix.Graphics;

namespace Gravity.Editing.Widgets
{
    /// <summary>
    /// Static class to hold any resources needed by widgets.
    /// Moving all the widget content loading here because it makes it easier
    /// to control when the content gets loaded.
    /// </summary>
    public static class WidgetResources
    {
        /// <summary>
        /// LoadContent does not assign any of the icon textures below, so each holds null unless
        /// some other code stores a texture in it.
        /// </summary>
        public static Texture2D iconBase = null;
        public static Texture2D iconShapeWidget = null;
        public static Texture2D iconEmitter = null;

        public static Texture2D icon_GTShape = null;
        public static Texture2D icon_GTShapeEmitter = null;
        public static Texture2D icon_Spaceship = null;
        public static Texture2D icon_GravityWell = null;
        public static Texture2D icon_EnergyBall = null;
        public static Texture2D icon_Rain = null;
        public static Texture2D icon_Cloud = null;
        public static Texture2D icon_Lightning = null;
        public static Texture2D icon_Stars = null;
        public static Texture2D icon_Equalizer = null;
        public static Texture2D icon_Oscilloscope = null;
        public static Texture2D icon_Turret = null;
        public static Texture2D icon_Comet = null;
        public static Texture2D icon_Snake = null;
        public static Texture2D icon_Asteroid = null;
        public static Texture2D icon_SpiderExp = null;
        public static Texture2D icon_SpiralRocket = null;
        public static Texture2D icon_WillowExp = null;
        public static Texture2D icon_SpreadExp = null;
        public static Texture2D icon_FlareRocket = null;
        public static Texture2D icon_Spotlight = null;
        public static Texture2D icon_EnergyWhip = null;
        public static Texture2D icon_Shape3D = null;
        public static Texture2D icon_Wheel = null;
        public static Texture2D icon_Ribbon = null;
        public static Texture2D icon_MiniGhost = null;
        public static Texture2D icon_Shockwave = null;

        /// <summary>
        /// Goal note: you shouldn't ever load Particle Systems and copy them!
        /// Just do it once at startup here.
        /// </summary>

        public static ParticleSystem DefaultParticleSystem = null;
        /// <summary>
        /// LoadContent assigns GTParticleSystem, but not CloudsParticleSystem or
        /// WheelWidgetParticleSystem, which stay null after it runs, as does DefaultParticleSystem
        /// above.
        /// </summary>
        public static ParticleSystem GTParticleSystem = null;
        public static ParticleSystem CloudsParticleSystem = null;
        public static ParticleSystem WheelWidgetParticleSystem = null;

        /// <summary>
        /// The three spaceship systems are each loaded and then given their own LoadContent call
        /// before the next asset is read.
        /// </summary>
        public static ParticleSystem SpaceshipExplodeParticleSystem = null;
        public static ParticleSystem SpaceshipSpawnParticleSystem = null;
        public static ParticleSystem SpaceshipTrailParticleSystem = null;

        /// <summary>
        /// LoadContent does not touch the four asteroid systems, so they are still null after it
        /// has run.
        /// </summary>
        public static ParticleSystem AsteroidExplodeLargeParticleSystem = null;
        public static ParticleSystem AsteroidExplodeMidParticleSystem = null;
        public static ParticleSystem AsteroidExplodeSmallParticleSystem = null;
        public static ParticleSystem AsteroidSpawnParticleSystem = null;

        /// <summary>
        /// Two of these fields are filled from assets whose names differ from the field names: the
        /// spinner explosion comes from "FWSpinner" and the flare explosion from "FWFlare".
        /// </summary>
        public static ParticleSystem FWSpiderParticleSystem = null;
        public static ParticleSystem FWWillowParticleSystem = null;
        public static ParticleSystem FWSpinnerExplosionParticleSystem = null;
        public static ParticleSystem FWSpinnerTrailParticleSystem = null;
        public static ParticleSystem FWSpreadParticleSystem = null;
        public static ParticleSystem FWFlareExplosionParticleSystem = null;
        public static ParticleSystem FWFlareTrailParticleSystem = null;

        public static ParticleSystem CometParticleSystem = null;
        public static ParticleSystem CometHitGravityWellParticleSystem = null;
        public static ParticleSystem CometHitPlayerParticleSystem = null;

        public static ParticleSystem GravityWellExplodeParticleSystem = null;
        public static ParticleSystem GravityWellExplodeParticleSystem2 = null;
        public static ParticleSystem GravityWellMergeParticleSystem = null;

        /// <summary>
        /// Both token systems are declared here, but LoadContent fills only
        /// TokenPickupParticleSystem; TokenExplodeParticleSystem stays null.
        /// </summary>
        public static ParticleSystem TokenPickupParticleSystem = null;
        public static ParticleSystem TokenExplodeParticleSystem = null;

        public static ParticleSystem PlayerExplodeParticleSystem = null;
        public static ParticleSystem PlayerHitGravityWellParticleSystem = null;
        public static ParticleSystem PlayerMassExplosionParticleSystem = null;
        public static ParticleSystem PlayerSpeedBoostParticleSystem = null;

        /// <summary>
        /// LoadContent does not assign MiniGhostParticleSystem either.
        /// </summary>
        public static ParticleSystem MiniGhostParticleSystem = null;


        /// <summary>
        /// StarTexture and StarTextureOrigin are set together at the end of LoadContent, and the
        /// origin is the centre of that texture in pixels.
        /// </summary>
        public static Texture2D StarTexture = null;
        public static Vector2 StarTextureOrigin;

        /// <summary>
        /// Shapes has ten slots, but LoadContent fills only 0 to 6 and 9, so reading index 7 or 8
        /// returns null.
        /// </summary>
        public static Texture2D[] Shapes = null;
        public static Texture2D[] GeometryThemeShapes = null;
        public static Texture2D[] GeometryThemeParticleShapes = null; // Should be slightly smaller for the particle effects
        public static Texture2D ShockwaveTexture = null;

        /// <summary>
        /// These corners are copied from GameCore's outside points when LoadContent runs. Vector2
        /// is a struct, so later changes to the GameCore values move neither these copies nor the
        /// grid built from them.
        /// </summary>
        public static Vector2 ScreenSpaceWorldMinPoint;
        public static Vector2 ScreenSpaceWorldMaxPoint;
        public static CollisionGrid2D ScreenSpaceCollisionGrid;


        public static Effect PolygonEffect = null;

        public static Texture2D TurretTexture;
        public static Texture2D SpaceshipTexture;
        public static Texture2D WhipTexture;

        
        /// <summary>
        /// Load any content that we need for the Widget classes, such as particle systems, etc.
        /// </summary>
        public static void LoadContent()
        {
            // Each particle system is loaded and then has its own LoadContent run. An exception
            // from any Load or LoadContent call ends the method there, so every field after that
            // point keeps its previous value.
            GTParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\GTEmitter");
            GTParticleSystem.LoadContent();

            SpaceshipExplodeParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\SpaceshipExplode");
            SpaceshipExplodeParticleSystem.LoadContent();
            SpaceshipSpawnParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\SpaceshipSpawn");
            SpaceshipSpawnParticleSystem.LoadContent();
            SpaceshipTrailParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\SpaceshipTrail");
            SpaceshipTrailParticleSystem.LoadContent();

            FWSpiderParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\FWSpider");
            FWSpiderParticleSystem.LoadContent();
            FWWillowParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\FWWillow");
            FWWillowParticleSystem.LoadContent();
            FWSpinnerExplosionParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\FWSpinner");
            FWSpinnerExplosionParticleSystem.LoadContent();
            FWSpinnerTrailParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\FWSpinnerTrail");
            FWSpinnerTrailParticleSystem.LoadContent();
            FWSpreadParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\FWSpread");
            FWSpreadParticleSystem.LoadContent();
            FWFlareExplosionParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\FWFlare");
            FWFlareExplosionParticleSystem.LoadContent();
            FWFlareTrailParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\FWFlareTrail");
            FWFlareTrailParticleSystem.LoadContent();

            CometParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\Comet");
            CometParticleSystem.LoadContent();
            CometHitGravityWellParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\CometHitGravityWell");
            CometHitGravityWellParticleSystem.LoadContent();
            CometHitPlayerParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\CometHitPlayer");
            CometHitPlayerParticleSystem.LoadContent();
            
            GravityWellExplodeParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\GravityWellExplode");
            GravityWellExplodeParticleSystem.LoadContent();
            GravityWellExplodeParticleSystem2 = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\GravityWellExplode2");
            GravityWellExplodeParticleSystem2.LoadContent();
            GravityWellMergeParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\GravityWellMerge");
            // After loading, the merge system's colour curve is cast to ValueCurve<Color> and
            // element 1 is replaced with Globals.mGravityWellColor. This throws if the asset's
            // curve is of another type or has fewer than two values.
            GravityWellMergeParticleSystem.LoadContent();
            ((ValueCurve<Color>)GravityWellMergeParticleSystem.ColorCurve).Values[1] = Globals.mGravityWellColor;

            TokenPickupParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\TokenPickup");
            // GravityInteractionBits is set before LoadContent, so the value is already in place
            // when that call runs. The same order is kept for three of the player systems below.
            TokenPickupParticleSystem.GravityInteractionBits = Globals.GravCat_GravityWell;
            TokenPickupParticleSystem.LoadContent();

            // No GravityInteractionBits are set on PlayerExplodeParticleSystem, so it keeps
            // whatever value the loaded asset carries.
            PlayerExplodeParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\PlayerExplode");
            PlayerExplodeParticleSystem.LoadContent();
            PlayerHitGravityWellParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\PlayerHitGravityWell");
            PlayerHitGravityWellParticleSystem.GravityInteractionBits = Globals.GravCat_GravityWell;
            PlayerHitGravityWellParticleSystem.LoadContent();
            PlayerMassExplosionParticleSystem = GameCore.mContent.Load<ParticleSystem>("Particle Systems\\PlayerMassExplosion");
            PlayerMassExplosionParticleSystem.GravityInteractionBits = Globals.GravCat_GravityWell;
            PlayerMassExplosionParticleSystem.LoadContent();
            PlayerSpeedBoostParticleSystem = GameCore.mContent.Load<ParticleSystem>( "Particle Systems\\PlayerSpeedBoost" );
            PlayerSpeedBoostParticleSystem.GravityInteractionBits = Globals.GravCat_GravityWell;
            PlayerSpeedBoostParticleSystem.LoadContent();



            // A new array is allocated on every call, so a second call to LoadContent replaces the
            // whole array rather than refilling it.
            Shapes = new Texture2D[10];
            Shapes[0] = GameCore.mContent.Load<Texture2D>("Textures\\BasicShapes\\Circle");
            Shapes[1] = GameCore.mContent.Load<Texture2D>("Textures\\BasicShapes\\Triangle");
            Shapes[2] = GameCore.mContent.Load<Texture2D>("Textures\\1x1White");
            Shapes[3] = GameCore.mContent.Load<Texture2D>("Textures\\Planet");
            Shapes[4] = GameCore.mContent.Load<Texture2D>("Textures\\Star");
            Shapes[5] = GameCore.mContent.Load<Texture2D>("Textures\\Spark");
            Shapes[6] = GameCore.mContent.Load<Texture2D>("Textures\\StarBurst");
            Shapes[9] = GameCore.mContent.Load<Texture2D>("Textures\\Projectile");

            // Slots 0 to 6 hold the seven shapes with suffix 1 and slots 7 to 13 hold the same
            // shapes, in the same order, with suffix 2. Index i and index i + 7 are therefore the
            // same shape, for example 3 for Triangle1 and 10 for Triangle2.
            GeometryThemeShapes = new Texture2D[14];
            GeometryThemeShapes[0] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Circle1");
            GeometryThemeShapes[1] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Square1");
            GeometryThemeShapes[2] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\RoundedSquare1");
            GeometryThemeShapes[3] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Triangle1");
            GeometryThemeShapes[4] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Penta1");
            GeometryThemeShapes[5] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Eclipse1");
            GeometryThemeShapes[6] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Kite1");
            GeometryThemeShapes[7] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Circle2");
            GeometryThemeShapes[8] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Square2");
            GeometryThemeShapes[9] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\RoundedSquare2");
            GeometryThemeShapes[10] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Triangle2");
            GeometryThemeShapes[11] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Penta2");
            GeometryThemeShapes[12] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Eclipse2");
            GeometryThemeShapes[13] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Kite2");

            // The shape order is the same as in GeometryThemeShapes, but the suffixes are swapped.
            // Index 0 here is Circle2, where GeometryThemeShapes[0] is Circle1, and index 7 here
            // is Circle1, where the other array holds Circle2.
            GeometryThemeParticleShapes = new Texture2D[14];
            GeometryThemeParticleShapes[0] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Circle2");
            GeometryThemeParticleShapes[1] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Square2");
            GeometryThemeParticleShapes[2] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\RoundedSquare2");
            GeometryThemeParticleShapes[3] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Triangle2");
            GeometryThemeParticleShapes[4] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Penta2");
            GeometryThemeParticleShapes[5] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Eclipse2");
            GeometryThemeParticleShapes[6] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Kite2");
            GeometryThemeParticleShapes[7] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Circle1");
            GeometryThemeParticleShapes[8] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Square1");
            GeometryThemeParticleShapes[9] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\RoundedSquare1");
            GeometryThemeParticleShapes[10] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Triangle1");
            GeometryThemeParticleShapes[11] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Penta1");
            GeometryThemeParticleShapes[12] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Eclipse1");
            GeometryThemeParticleShapes[13] = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Particles\\Kite1");

            // This uses the same asset name as GeometryThemeShapes[0].
            ShockwaveTexture = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Circle1");

            // GameCore.ms_oOutsideUpperLeft and ms_oOutsideLowerRight are read at this point, so
            // they must already be set when LoadContent is called; otherwise the corners and the
            // grid take whatever values those fields hold then.
            ScreenSpaceWorldMinPoint = new Vector2(GameCore.ms_oOutsideUpperLeft.X, GameCore.ms_oOutsideUpperLeft.Y);
            ScreenSpaceWorldMaxPoint = new Vector2(GameCore.ms_oOutsideLowerRight.X, GameCore.ms_oOutsideLowerRight.Y);
            // The value is one sixth of the vertical span between the two corners. For example,
            // corners at Y 0 and Y 720 give (720 - 0) / 6 = 120. It is passed as the third
            // argument of the CollisionGrid2D constructor.
            float ms_fGravityWidgetMaxInfluenceRadius = (ScreenSpaceWorldMaxPoint.Y - ScreenSpaceWorldMinPoint.Y) / 6.0f;    // Basically 1/6th the height of the screen should be this widget's maximum influence
            ScreenSpaceCollisionGrid = new CollisionGrid2D(ScreenSpaceWorldMinPoint, ScreenSpaceWorldMaxPoint, ms_fGravityWidgetMaxInfluenceRadius);

            PolygonEffect = GameCore.mContent.Load<Effect>("Effects\\Polygon");

            // These two textures have no initializer, so they are null until this point.
            TurretTexture = GameCore.mContent.Load<Texture2D>("Textures\\GameObjects\\Turret");
            SpaceshipTexture = GameCore.mContent.Load<Texture2D>("Textures\\GameObjects\\Spaceship");

            // WhipTexture uses the same asset name as Shapes[2], and StarTexture uses the same one
            // as Shapes[5].
            WhipTexture = GameCore.mContent.Load<Texture2D>("Textures\\1x1White");
            StarTexture = GameCore.mContent.Load<Texture2D>("Textures\\Spark");
            // This must follow the StarTexture load, or reading Width throws on a null reference.
            // Multiplying by 0.5f keeps the half pixel, so a texture 15 wide and 8 tall gives the
            // origin (7.5, 4).
            StarTextureOrigin = new Vector2(StarTexture.Width * 0.5f, StarTexture.Height * 0.5f);
        }

    }
}
