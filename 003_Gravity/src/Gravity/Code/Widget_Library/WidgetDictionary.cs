/*
 * Static registry of widget class descriptors keyed by class ID. Initialize fills it, groups the
 * descriptors by category, loads presets for classes that have them, and zeroes a per-class
 * active-widget count table. CreateWidgetByID depends on Initialize having run, because until then
 * the ID dictionary is empty. DrawActiveWidgetCount reads the count table and lists every class
 * whose count is above zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LorlaRix;

using Gravity.Editing.Widgets.Space;
using Gravity.Editing.Widgets.GameObjects;
using Gravity.Editing.Widgets.GeometryTheme;
using Gravity.Editing.Widgets.MiniViz;
using Gravity.Editing.Widgets.Misc;
using Gravity.Editing.Widgets.Fireworks;

namespace Gravity.Editing.Widgets
{
    public static class WidgetDictionary
    {
        /// <summary>
        /// Set by Initialize and cleared by Cleanup; Cleanup leaves the dictionaries filled.
        /// </summary>
        public static bool bInitialized = false;

        public static Dictionary<int,IWidgetClassDesc> m_DictionaryByID = new Dictionary<int,IWidgetClassDesc>();
        /// <summary>
        /// The constructor argument is only a capacity hint; Initialize creates the list for each
        /// category.
        /// </summary>
        public static Dictionary<WidgetCategory, List<IWidgetClassDesc>> m_CategoryDictionary = new Dictionary<WidgetCategory,List<IWidgetClassDesc>>( (int)WidgetCategory.NumCategories );

        /// <summary>
        /// Keyed by class ID; Initialize sets keys 0 through 31 to zero.
        /// </summary>
        public static Dictionary<int, int> m_ActiveWidgetCount = new Dictionary<int, int>();

        /// <summary>
        /// Initializes widget dictionaries. Please add new classes.  And increment widget enumeration, if necessary.
        /// </summary>
        public static void Initialize()
        {
            bInitialized = true;
            // Clearing first allows repeated calls. Add throws ArgumentException when two
            // descriptors report the same class ID, so every registered class needs a unique ID.
            m_DictionaryByID.Clear();
            // add all classes below...
            m_DictionaryByID.Add(StarfieldWidget.m_oClassDesc.GetClassID(), StarfieldWidget.m_oClassDesc);
            m_DictionaryByID.Add(GravityWellWidget.m_oClassDesc.GetClassID(), GravityWellWidget.m_oClassDesc);
            m_DictionaryByID.Add(ShootingStarWidget.m_oClassDesc.GetClassID(), ShootingStarWidget.m_oClassDesc);
            m_DictionaryByID.Add(SpaceshipSpawnerWidget.m_oClassDesc.GetClassID(), SpaceshipSpawnerWidget.m_oClassDesc);
            m_DictionaryByID.Add(TurretWidget.m_oClassDesc.GetClassID(), TurretWidget.m_oClassDesc);
            m_DictionaryByID.Add(GTShapeWidget.m_oClassDesc.GetClassID(), GTShapeWidget.m_oClassDesc);
            m_DictionaryByID.Add(GTShapeEmitterWidget.m_oClassDesc.GetClassID(), GTShapeEmitterWidget.m_oClassDesc);
            m_DictionaryByID.Add(ShockwaveGeneratorWidget.m_oClassDesc.GetClassID(), ShockwaveGeneratorWidget.m_oClassDesc);
            m_DictionaryByID.Add(WhipWidget.m_oClassDesc.GetClassID(), WhipWidget.m_oClassDesc);

            m_DictionaryByID.Add(Oscilloscope.m_oClassDesc.GetClassID(), Oscilloscope.m_oClassDesc);
            m_DictionaryByID.Add(OscillOpt.m_oClassDesc.GetClassID(), OscillOpt.m_oClassDesc);
            m_DictionaryByID.Add(EqualizerWidget.m_oClassDesc.GetClassID(), EqualizerWidget.m_oClassDesc);

            m_DictionaryByID.Add(SpiderWidget.m_oClassDesc.GetClassID(), SpiderWidget.m_oClassDesc);
            m_DictionaryByID.Add(WillowWidget.m_oClassDesc.GetClassID(), WillowWidget.m_oClassDesc);
            m_DictionaryByID.Add(SpinnerWidget.m_oClassDesc.GetClassID(), SpinnerWidget.m_oClassDesc);
            m_DictionaryByID.Add(SpreadWidget.m_oClassDesc.GetClassID(), SpreadWidget.m_oClassDesc);
            m_DictionaryByID.Add(FlareWidget.m_oClassDesc.GetClassID(), FlareWidget.m_oClassDesc);
            
            // Fresh lists replace any from an earlier call, so reinitializing does not duplicate
            // entries. Every category below NumCategories gets a list, even an empty one, so the
            // lookup below cannot miss for a category in that range.
            for (int i = 0; i < (int)WidgetCategory.NumCategories;i++)
                m_CategoryDictionary[ (WidgetCategory)i ] = new List<IWidgetClassDesc>();

            foreach (IWidgetClassDesc widget in m_DictionaryByID.Values)
            {
                if (widget.HasPresets())
                    widget.LoadPresets();

                m_CategoryDictionary[ widget.Category ].Add( widget );
            }

            // Counts reset for IDs 0 through 31; a class ID above 31 has no entry here.
            for (int i = 0; i < 32; i ++ )
                m_ActiveWidgetCount[ i ] = 0;

        }

        public static void DrawActiveWidgetCount( int xPos, int yPos, int nSpacing, float fScale )
        {
            // Lines step down by nSpacing: the header first, then one line indented 20 pixels per
            // class with a nonzero count, e.g. "2 FWFlare" when the flare class has count 2.
            yPos += nSpacing;
            GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont, 
                "Active Widgets...",
                new Vector2(xPos,
                    yPos),
                    Color.White, 0.0f, Vector2.Zero,
                    fScale, 0, 0.0f);
            
            yPos += nSpacing;
            // Set true once any count is drawn; if it stays false, "NONE!" goes in the first entry
            // slot.
            bool bNoActive = false;
            foreach ( int activeWidget in m_ActiveWidgetCount.Keys )
            {
                // Enum ToString gives the member name, or the number when the ID has no named
                // member.
                WidgetClassID eWidgetClass = (WidgetClassID)activeWidget;
                int nWidgetCount = m_ActiveWidgetCount[ activeWidget ];
                if ( nWidgetCount > 0 )
                {
                    bNoActive = true;
                    GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont, 
                        nWidgetCount.ToString() + " " + eWidgetClass.ToString(),
                        new Vector2(xPos + 20,
                            yPos),
                            Color.White, 0.0f, Vector2.Zero,
                            fScale, 0, 0.0f);
                    yPos += nSpacing;
                }
            }

            if ( ! bNoActive )
            {
               GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont, 
                    "NONE!",
                    new Vector2(xPos + 20,
                        yPos),
                        Color.White, 0.0f, Vector2.Zero,
                        fScale, 0, 0.0f); 
            }
        }

        public static void Cleanup()
        {
            // Only the flag changes; the registered descriptors remain usable.
            bInitialized = false; 
        }

        public static IWidget CreateWidgetByID(int ID)
        {
            // Returns null for any ID that is not registered, including every ID before Initialize
            // has run.
            if (m_DictionaryByID.Keys.Contains(ID))
            {
                return m_DictionaryByID[ID].Create();
            }

            return null;
        }
    }
}
