/*
 * Seeds each content preloader held by GravityCore with the asset paths it should handle: effects,
 * fonts, GUI templates, one animated sprite sheet, textures, songs and particle systems. The only
 * work SetupContentPreload does is push path strings onto each preloader's ContentStack. Every
 * preloader field on GravityCore must therefore already be assigned when it runs, or the first
 * ContentStack access throws a NullReferenceException. Texture paths come in two groups, HUD art
 * and general textures, and both go onto the same texture stack. The paths are relative to the
 * content root and carry no file extension.
 */
using LorlaRix;

namespace Gravity
{
    /// <summary>
    /// Static holder with no state of its own. Everything it writes lands in GravityCore's static
    /// preloader fields, so calling SetupContentPreload a second time repeats every Push.
    /// </summary>
    public static class ContentPreloading
    {
        #region Public Functions

        // Set up the preloaders by seeding the content stacks with content to preload
        public static void SetupContentPreload()
        {
            // Effects
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\BloomCombine");
            // The doubled backslash is a C# escape, so each literal holds a single backslash
            // separator, here giving Effects\BloomExtract.
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\BloomExtract");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\ColorBar");
            // Eleven effect paths go to the effect preloader in all, in alphabetical order from
            // BloomCombine to TexturedGradient.
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\GaussianBlur");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\Gradient");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\InversePP");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\Line");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\PointSprite");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\Polygon");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\Shockwave");
            GravityCore.msEffectPreLoader.ContentStack.Push("Effects\\TexturedGradient");

            // Fonts
            GravityCore.msFontPreLoader.ContentStack.Push("Fonts\\GameFont");
            // Two font paths. A new font needs its own Push here to reach the font preloader.
            GravityCore.msFontPreLoader.ContentStack.Push("Fonts\\GameFontBoldItalic");
            
            // GUI Templates
            GravityCore.msGUITemplatePreLoader.ContentStack.Push("GUI Templates\\ControlsEntryFrame");
            // Four GUI template paths. The space in the folder name is part of each path string.
            GravityCore.msGUITemplatePreLoader.ContentStack.Push("GUI Templates\\Credits");
            GravityCore.msGUITemplatePreLoader.ContentStack.Push("GUI Templates\\LoadingContent");
            // LoadingContent and LoadingMedia are both templates. The animated loading art goes to
            // the separate sprite-sheet preloader next.
            GravityCore.msGUITemplatePreLoader.ContentStack.Push("GUI Templates\\LoadingMedia");

            // Sprite Sheets
            GravityCore.msSpriteSheetPreLoader.ContentStack.Push("HUD\\Animated\\Loading");

            // HUD Textures
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\Border\\BorderCorner");
            // HUD art shares the texture preloader with the Textures group below, so that stack
            // receives these nine HUD paths before the 67 general texture paths.
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\Border\\BorderHorizSide");
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\Border\\BorderVertSide");
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\Bead");
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\FullPanel");
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\GravityFreestyleLogo");
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\loaded");
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\ScreenBack");
            // vista_cursor2 ends the HUD run. It is pushed as a plain texture, not as a sprite
            // sheet.
            GravityCore.msTexturePreLoader.ContentStack.Push("HUD\\vista_cursor2");

            // Songs
            GravityCore.msSongPreLoader.ContentStack.Push("Music\\Ballistic");
            // Both songs go through the song preloader, which is separate from the texture and
            // effect stacks.
            GravityCore.msSongPreLoader.ContentStack.Push("Music\\Endurance");

            // Particle Systems
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\FWFlare");
            // Twelve particle-system paths. FWFlare and FWSpinner are each followed at once by a
            // matching Trail entry.
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\FWFlareTrail");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\FWSpider");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\FWSpinner");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\FWSpinnerTrail");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\FWSpread");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\FWWillow");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\GTEmitter");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\Comet");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\SpaceshipExplode");
            // The spaceship systems for explode, spawn and trail are grouped at the end of the
            // particle run.
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\SpaceshipSpawn");
            GravityCore.msParticleSystemPreLoader.ContentStack.Push("Particle Systems\\SpaceshipTrail");


            // Textures
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\BasicShapes\\circle");
            // BasicShapes holds circle, square and triangle. These are separate assets from
            // Textures\circle and from the GeometryTheme Circle paths further down.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\BasicShapes\\square");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\BasicShapes\\triangle");
            // Fourteen controller button images, pushed in alphabetical order from bumper_left to
            // trigger_right.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\bumper_left");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\bumper_right");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\button_a");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\button_b");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\button_x");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\button_y");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\dpad_down");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\dpad_left");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\dpad_right");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\dpad_up");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\stick_left");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\stick_right");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\trigger_left");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\Controller Buttons\\trigger_right");
            // Two game-object sprites, pushed as ordinary textures.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GameObjects\\Spaceship");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GameObjects\\Turret");
            // GeometryTheme shapes come in two numbered variants of the same seven outlines. All
            // seven with suffix 1 are pushed first, then all seven with suffix 2, in the same
            // shape order.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Circle1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Eclipse1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Kite1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Penta1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\RoundedSquare1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Square1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Triangle1");
            // Second variant set, in the same shape order as the first. The Particles folder below
            // repeats both runs with the same names.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Circle2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Eclipse2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Kite2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Penta2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\RoundedSquare2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Square2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Triangle2");
            // Particle versions live in their own folder, so Particles\Circle1 and
            // GeometryTheme\Circle1 are separate assets even though they share an asset name.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Circle1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Eclipse1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Kite1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Penta1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\RoundedSquare1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Square1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Triangle1");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Circle2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Eclipse2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Kite2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Penta2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\RoundedSquare2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Square2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\GeometryTheme\\Particles\\Triangle2");
            // The remaining general textures, in case-insensitive alphabetical order from 1x1White
            // to starburst.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\1x1White");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\AlteredLogo");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\CableTiny");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\circle");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\ControllerBG");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\FillBarBG");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\FillBarFill");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\glow");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\largeprogressback");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\largeprogressfill");
            // level and level2 are two separate textures, pushed one after the other.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\level");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\level2");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\paramhighlight");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\planet");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\projectile");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\scrollbg");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\selectionhand");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\spark");
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\star");
            // Last texture path. By this point the texture stack has received 76 pushes, 9 HUD and
            // 67 general.
            GravityCore.msTexturePreLoader.ContentStack.Push("Textures\\starburst");
        }

        #endregion
    }
}
