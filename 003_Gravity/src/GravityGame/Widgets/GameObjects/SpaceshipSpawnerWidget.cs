/*
 * Runs a level-editor widget that owns a fixed pool of Spaceship objects, plus the class
 * descriptor the editor uses to create it and read its metadata. The constructor builds the whole
 * pool up front, and SpawnSpaceship reuses the first dead slot, putting that ship into the world
 * collision grid. Update pushes the shared scale, colour and trail-size settings into each live
 * ship, then updates it, and fires explosion particles for any ship that died during that update.
 * Activate and Deactivate add and remove the live ships from the collision grid.
 */
using System;
using System.Collections.Generic;
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Gravity.Editing.Widgets.GameObjects;
using LorlaRix.Graphics;
using LorlaRix;

#endregion

namespace Gravity.Editing.Widgets.GameObjects
{
    public class SpaceshipSpawnerWidget : IWidget
    {

        #region CONSTANTS
        
        /// <summary>
        /// Pool size: SpawnSpaceship does nothing once all four ships are alive.
        /// </summary>
        private const int mc_nMaxSpaceships = 4; // Max amount of Spaceships in the Widget
        // Trigger Constants:
        private const float mc_fMinSpawnDelay = 0.2f; // Minimum delay allowed for Spaceship spawning.
        /// <summary>
        /// The minimum, default and maximum delays are passed to the trigger slot in the
        /// constructor, in that order.
        /// </summary>
        private const float mc_fMaxSpawnDelay = 2.0f; // Maximum delay allowed for Spaceship spawning.
        private const float mc_fBaseSpawnDelay = 0.4f; // Default delay for Spaceship spawning
        // Widget Constants:
        private const float mc_fMinScaleMult = 1.0f; // Minimum Trail Size (controllable through ControllerSlot)
        /// <summary>
        /// The connected controller's value is lerped between the two trail-size multipliers, so a
        /// value of 0.5 gives 1.5.
        /// </summary>
        private const float mc_fMaxScaleMult = 2.0f; // Maximum Trail Size (controllable through ControllerSlot)
        /// <summary>
        /// A controller change larger than this threshold boosts the trail size in Update.
        /// </summary>
        private const float mc_fThreshold = 0.015f;
        private const float mc_fBaseScale = 0.5f;

        #endregion


        #region Properties
        // Widget Classwide Properties:
        public static SpaceshipSpawnerWidgetClassDesc m_oClassDesc = new SpaceshipSpawnerWidgetClassDesc();
        /// <summary>
        /// A single preset list shared by every instance and handed out by the class descriptor's
        /// GetPresets.
        /// </summary>
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        // Widget Creation Parameters:
        public WidgetFloatParameter m_oScaleParam;

        /// <summary>
        /// Every entry is filled in the constructor, so later loops index the array without null
        /// checks.
        /// </summary>
        public Spaceship[] m_aoSpaceships = new Spaceship[mc_nMaxSpaceships];

        // Trigger variables:
        private ColorControllerSlot m_oColorSlot;
        private TriggerControllerSlot m_oTriggerSlot;
        private ControllerSlot m_oTrailSlot;

        /// <summary>
        /// Update and SpawnSpaceship recompute Scale from the WidgetResources templates each time,
        /// then write the result here. Because of this, the scaling never builds on the previous
        /// result.
        /// </summary>
        private ParticleSystem m_oExplodeParticleSystem;
        private ParticleSystem m_oSpawnParticleSystem;

        #endregion Properties

        #region Creation

        /// <summary>
        /// Gets the name of the IWidget. Example: "Orbit Widget"
        /// </summary>
        /// <returns>string containing the widget's full name</returns>
        public override string GetWidgetClassName()
        {
            // Name, ID and version all come from the shared class descriptor, so saving and the
            // editor use the same values.
            return m_oClassDesc.GetClassName();
        }

        /// <summary>
        /// Gets the widget class identifier for save purposes, must be unique across all widgets.
        /// </summary>
        /// <returns></returns>
        public override int GetWidgetClassID()
        {
            return m_oClassDesc.GetClassID();
        }

        /// <summary>
        /// Gets the widget class version identifier for save purposes.
        /// </summary>
        /// <returns></returns>
        public override int GetWidgetClassVersion()
        {
            return m_oClassDesc.GetClassVersion();
        }

        /// <summary>
        /// Retrieves the WidgetClassDesc for this widget.
        /// </summary>
        public override IWidgetClassDesc GetWidgetClassDesc()
        {
            return m_oClassDesc;
        }

        /// <summary>
        /// Custom mode goes with Draw opening and closing its own SpriteBatch.
        /// </summary>
        public override WidgetRenderMode RenderMode
        {
            get
            {
                return WidgetRenderMode.Custom;
            }
        }
        
        /// <summary>
        /// Populates the parameter set with subclass-specific parameters
        /// </summary>
        /// <param name="paramList">Parameter List to populate</param>
        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            
            // Scale is appended after the base parameters and is the only parameter this widget
            // adds.
            paramList.Add(m_oScaleParam);
        }

        /// <summary>
        /// Creates the slots for controller connection needed for this widget and puts it into the 
        /// slots list.  The Level Editor will handle adding these slots into the visual properties
        /// list to allow connection and manipulation of the widget.
        /// </summary>
        /// <param name="slots"></param>
        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);

            // The slots are added in this order: Create trigger, Trail Size, then colour.
            slots.Add(m_oTriggerSlot);
            slots.Add(m_oTrailSlot);
            slots.Add(m_oColorSlot);
        }

        /// <summary>
        /// Sets up the spaceship spawner widget
        /// </summary>
        public SpaceshipSpawnerWidget()
        {
            m_oExplodeParticleSystem = WidgetResources.SpaceshipExplodeParticleSystem.Clone();
            m_oSpawnParticleSystem = WidgetResources.SpaceshipSpawnParticleSystem.Clone();

            // Scale ranges from 0.35 to 1 and defaults to 0.75. Update multiplies it by
            // Globals.CurrentSpriteScaling to get each ship's ObjectScale.
            m_oScaleParam = new WidgetFloatParameter();
            m_oScaleParam.m_Name = "Scale";
            m_oScaleParam.m_Maximum = 1;
            m_oScaleParam.m_Minimum = 0.35f;
            m_oScaleParam.m_Value = 0.75f;

            m_oColorSlot = new ColorControllerSlot(0.5f, 1, 2, 0.05f, 0.5f);
            // Each new widget starts with a random ship and particle colour.
            m_oColorSlot.ColorValue = LorlaRix.GUI.ColorSelector.GetRandomColor();

            // The last three arguments are the minimum, default and maximum spawn delays.
            m_oTriggerSlot = new TriggerControllerSlot(0.5f, 1, 4, 0.0225f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, mc_fMaxSpawnDelay);
            m_oTriggerSlot.m_Name = "Create";

            m_oTrailSlot = new ControllerSlot();
            m_oTrailSlot.m_Name = "Trail Size";
            // Trail Size is pre-connected to the first visualizer controller, with a multiplier
            // adjustable between 0.5 and 1.5.
            m_oTrailSlot.m_MinimumMultiplier = 0.5f;
            m_oTrailSlot.m_MaximumMultiplier = 1.5f;
            m_oTrailSlot.m_Multiplier = 1;
            m_oTrailSlot.m_Connected = Gravity.Visualization.Visualizers.CustomVis.Controllers[0];

            // Each pooled ship starts dead at the widget's screen position, with its target set to
            // that same point.
            for (int i = 0; i < mc_nMaxSpaceships; i++)
			{
                m_aoSpaceships[i] = new Spaceship();
                m_aoSpaceships[i].SpriteTexture = WidgetResources.SpaceshipTexture;
                m_aoSpaceships[i].SpriteOrigin = new Vector2(64f, 64f);
                m_aoSpaceships[i].bIsAlive = false;

                m_aoSpaceships[i].mPosition = new Vector3(ScreenPosition, 0);
                m_aoSpaceships[i].SetTarget(m_aoSpaceships[i].mPosition);
			}
        }        

        #endregion Creation

        #region Update & Draw


        public override void Activate()
        {
            base.Activate();
            // Only live ships are put back in the collision grid. Deactivate mirrors this by
            // removing only live ships.
            for (int i = 0; i < mc_nMaxSpaceships; i++)
            {
                if (m_aoSpaceships[i].bIsAlive)
                    Globals.WorldSpaceCollisionGrid.AddObject(m_aoSpaceships[i]);
            }

        }

        public override void Deactivate()
        {
            base.Deactivate();
            for (int i = 0; i < mc_nMaxSpaceships; i++)
            {
                if (m_aoSpaceships[i].bIsAlive)
                    Globals.WorldSpaceCollisionGrid.RemoveObject(m_aoSpaceships[i]);
            }

        }

        /// <summary>
        /// Uses the first dead slot. For example, if ships 0 and 1 are alive, ship 2 is spawned at
        /// location; the break stops the loop so only one ship spawns per call.
        /// </summary>
        public void SpawnSpaceship(Vector2 location)
        {
            for (int i = 0; i < mc_nMaxSpaceships; i++)
            {
                if (!m_aoSpaceships[i].bIsAlive)
                {
                    m_aoSpaceships[i].Spawn();
                    m_aoSpaceships[i].mPosition = new Vector3(location, 0);

                    Globals.WorldSpaceCollisionGrid.AddObject(m_aoSpaceships[i]);

                    // Spawn particle:
                    m_oSpawnParticleSystem.Scale = new FloatRange(WidgetResources.SpaceshipSpawnParticleSystem.Scale.Min * m_aoSpaceships[i].ObjectScale * 1.5f, WidgetResources.SpaceshipSpawnParticleSystem.Scale.Max * m_aoSpaceships[i].ObjectScale * 1.5f);
                    // The spawn burst scale is the template range times the ship's ObjectScale
                    // times 1.5. For example, a template range of 0.5–1.0 with ObjectScale 0.75
                    // becomes 0.5625–1.125.
                    m_oSpawnParticleSystem.MinColor = m_oSpawnParticleSystem.MaxColor = m_oColorSlot.ColorValue;
                    m_oSpawnParticleSystem.AddParticles(UtilityFunctions.Vec3ToVec2(m_aoSpaceships[i].mPosition));

                    break;
                }
            }
        }

        /// <summary>
        /// Returns true when the point lies outside the GameCore inside rectangle. The comparisons
        /// are strict, so a point exactly on an edge counts as inside.
        /// </summary>
        public bool PointOutsideSafeArea(Vector2 point)
        {
            if (point.X < GameCore.ms_oInsideUpperLeft.X || point.X > GameCore.ms_oInsideLowerRight.X || point.Y < GameCore.ms_oInsideUpperLeft.Y || point.Y > GameCore.ms_oInsideLowerRight.Y )
                return true;
            return false;
        }
        
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Without a connected controller, the trail scale is just the slot's multiplier.
            float scaleMod = 1f;
            if (m_oTrailSlot.m_Connected != null)
            {
                // For example, a controller value of 0.5 gives Lerp(1, 2, 0.5) = 1.5, and with a
                // multiplier of 1.2 that becomes 1.8.
                scaleMod = MathHelper.Lerp(mc_fMinScaleMult, mc_fMaxScaleMult, m_oTrailSlot.m_Connected.m_Value) * m_oTrailSlot.m_Multiplier;

                if (m_oTrailSlot.m_Connected.GetValueDifference() > mc_fThreshold)
                {
                    // A sudden controller change adds a boost. A difference of 0.03 gives 0.03 /
                    // 0.015 × 1.25 = 2.5, and 0.045 gives 3.75, which is clamped to 2.75. Since
                    // the boost only applies above the threshold, the factor is always above 1.25.
                    float thresholdMulti = m_oTrailSlot.m_Connected.GetValueDifference() / mc_fThreshold * 1.25f;
                    if (thresholdMulti > 2.75f)
                        thresholdMulti = 2.75f;

                    scaleMod *= thresholdMulti;
                }
            }
            else
            {
                scaleMod = m_oTrailSlot.m_Multiplier;
            }

			for (int i = 0; i < mc_nMaxSpaceships; i++)
			{
                if (m_aoSpaceships[i].bIsAlive)
                {
                    // Shared settings are written before the ship's Update, so the ship updates
                    // with this frame's scale and colour.
                    m_aoSpaceships[i].m_fScaleMult = scaleMod;
                    m_aoSpaceships[i].ObjectScale = m_oScaleParam.m_Value * Globals.CurrentSpriteScaling;
                    m_aoSpaceships[i].mColor = m_oColorSlot.ColorValue.ToVector3();

                    m_aoSpaceships[i].Update(gameTime);

                    // The ship was alive before its Update and dead after it, so it died this
                    // frame; an explosion is played at its final position.
                    if (!m_aoSpaceships[i].bIsAlive)
                    {
                        // Draw death particle:
                        m_oExplodeParticleSystem.Scale = new FloatRange(WidgetResources.SpaceshipExplodeParticleSystem.Scale.Min * m_aoSpaceships[i].ObjectScale * 1.5f, WidgetResources.SpaceshipExplodeParticleSystem.Scale.Max * m_aoSpaceships[i].ObjectScale * 1.5f);
                        m_oExplodeParticleSystem.MinColor = m_oExplodeParticleSystem.MaxColor = m_oColorSlot.ColorValue;
                        m_oExplodeParticleSystem.AddParticles(UtilityFunctions.Vec3ToVec2(m_aoSpaceships[i].mPosition));
                    }
                }
			}
            m_oExplodeParticleSystem.Update(gameTime);
            m_oSpawnParticleSystem.Update(gameTime);

            // Trails are updated for every slot, dead ships included, so their existing trail
            // particles keep animating.
            for (int i = 0; i < mc_nMaxSpaceships; i++)
            {
                m_aoSpaceships[i].m_oTrailSystem1.Update(gameTime);
                m_aoSpaceships[i].m_oTrailSystem2.Update(gameTime);
            }
            
        }

        public override void Draw()
        {
            base.Draw();

            // Deferred mode holds the ship sprites until End. The particle and trail systems are
            // drawn only after the batch has ended.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            for (int i = 0; i < mc_nMaxSpaceships; i++)
            {
                if (i < mc_nMaxSpaceships)
                {
                    m_aoSpaceships[i].Draw();
                }
            }

            GameCore.mSpriteBatch.End();
            m_oExplodeParticleSystem.Draw(GameCore.mGameTime);
            m_oSpawnParticleSystem.Draw(GameCore.mGameTime);

            for (int i = 0; i < mc_nMaxSpaceships; i++)
            {
                m_aoSpaceships[i].m_oTrailSystem1.Draw(GameCore.mGameTime);
                m_aoSpaceships[i].m_oTrailSystem2.Draw(GameCore.mGameTime);
            }
            
        }

        #endregion Update & Draw

        #region Edit & Gameplay Methods

        /// <summary>
        /// Draw the widget in edit mode
        /// </summary>
        public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            base.RenderEditMode(gameTime, selectedParameter);
        }

        #endregion Edit & Gameplay Methods

    }

    #region WidgetClassDesc
    /// <summary>
    /// Factory and metadata used by the editor to list, save and create Spaceship Spawner widgets.
    /// </summary>
    public class SpaceshipSpawnerWidgetClassDesc : IWidgetClassDesc
    {
        public override IWidget Create()
        {
            return new SpaceshipSpawnerWidget();
        }

        public override string GetClassName()
        {
            return "Spaceship Spawner";
        }

        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_Spaceship;
        }

        public override int GetClassID()
        {
            // Save-file class identifier, which must not be shared with any other widget class.
            return 16;
        }

        public override int GetClassVersion()
        {
            // Reported through GetWidgetClassVersion for saved data.
            return 4;
        }

        public override WidgetCategory Category
        {
            get
            {
                return WidgetCategory.Themed;
            }
        }

        /// <summary>
        /// True, so the editor offers the shared static preset list returned below.
        /// </summary>
        public override bool HasPresets()
        {
            return true;
        }

        public override WidgetPresetList GetPresets()
        {
            return SpaceshipSpawnerWidget.m_oPresetList;
        }

        public override String Description { get { return "This Widget spawns Spaceships that fly around the screen and explode when shot.  Use the Cannon Widget to shoot the Spaceships!"; } }

        
    }
    #endregion WidgetClassDesc
}
