/*
 * Defines a user-built audio visualizer: a set of widgets driven by shared controllers, plus
 * bloom, fade and post-processing settings, which can be saved to and loaded from a binary ".vis"
 * file. Controllers are static and shared by every instance, so InitializeControllers must run
 * before Initialize turns each widget slot's stored controller index into a controller reference.
 * Each frame, Update refreshes the controller data set, the controllers, the projectile system and
 * the widgets in that order. Draw then renders the widgets grouped by render mode. WriteToPacket,
 * WriteRandomVisualizerToPacket and the BinaryReader constructor all share one field order, and
 * the static device flags let several saves and loads share one open storage container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Graphics;

using Gravity.Editing;
using Gravity.Editing.Widgets;

namespace Gravity.Visualization.Visualizers
{
    public class CustomVis : IVisualizer
    {
        #region Constants & Static Variables
        /// <summary>
        /// When true, the reader constructor accepts any version number instead of rejecting
        /// everything but 7, and the version-dependent branches below then decide which optional
        /// fields are read.
        /// </summary>
        public static bool ms_bIgnoreVisVersion = false;
        /// <summary>
        /// Written first by both writers; the reader compares against the literal 7, so the two
        /// must change together.
        /// </summary>
        public const int CustomVisVersion = 7;
        List<VisualizationGroup> m_oVisGroups = new List<VisualizationGroup>();

        /// <summary>
        /// Marks visualizers loaded by LoadFromFileDirect; while set, Shared reports false whatever
        /// m_bShared holds.
        /// </summary>
        private bool m_bIsContentVisualizer = false;
        private VisualizationData m_oVisData;
        private TableRow m_oTableRow;
        /// <summary>
        /// The setter discards its value, so callers change the post-processing settings in place
        /// through the getter, as the reader constructor does.
        /// </summary>
        public override PostProcessSettings PostProcessSettings
        {
            get { return m_oPostSettings; }
            set { }
        }

        public bool IsContentVisualizer
        {
            get { return m_bIsContentVisualizer; }
            set { m_bIsContentVisualizer = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override List<VisualizationGroup> VisGroups
        {
            get { return m_oVisGroups; }
        }
        #endregion

        #region Constucting
        /// <summary>
        /// Leaves Id as Guid.Empty and Name as an empty string.
        /// </summary>
        public CustomVis()
        {

        }
        /// <summary>
        /// Gives the new visualizer a fresh Guid, which Save also uses as the file name.
        /// </summary>
        public CustomVis(string szName)
        {
            m_szName = szName;
            m_oId = Guid.NewGuid();
        }
        #endregion
        #region Static Members
        /// <summary>
        /// Static and shared by every CustomVis; a slot's stored controller index is a position in
        /// this list.
        /// </summary>
        static List<Controller> m_oControllers = new List<Controller>();
        /// <summary>
        /// Rebuilds the shared list from scratch, so repeated calls never duplicate entries. Each
        /// controller's m_Index equals its position: 0 Bass, 1 Mid, 2 High, 3 Power, 4 Wave, 5
        /// Random. The three frequency controllers each read three adjacent data sets (0–2, 3–5,
        /// 6–8), and Power reads all nine. Existing slot references still point at the controllers
        /// that were removed, so call this before Initialize.
        /// </summary>
        public static void InitializeControllers()
        {
            m_oControllers.Clear();

            SimpleFreqController oController;
            oController = new SimpleFreqController();
            oController.m_Index = 0;
            oController.m_ActiveDataSets.Add(0);
            oController.m_ActiveDataSets.Add(1);
            oController.m_ActiveDataSets.Add(2);
            oController.m_Name = "Bass Freq";
            m_oControllers.Add(oController);
            
            oController = new SimpleFreqController();
            oController.m_Index = 1;
            oController.m_ActiveDataSets.Add(3);
            oController.m_ActiveDataSets.Add(4);
            oController.m_ActiveDataSets.Add(5);
            // Only Mid and High set an attenuator; Bass and Power keep the controller's default.
            oController.m_fAttenuator = 1.2f;
            oController.m_Name = "Mid Freq";
            m_oControllers.Add(oController);

            oController = new SimpleFreqController();
            oController.m_Index = 2;
            oController.m_ActiveDataSets.Add(6);
            oController.m_ActiveDataSets.Add(7);
            oController.m_ActiveDataSets.Add(8);
            oController.m_Name = "High Freq";
            oController.m_fAttenuator = 1.4f;
            m_oControllers.Add(oController);

            oController = new SimpleFreqController();
            oController.m_Name = "Power";
            oController.m_Index = 3;
            oController.m_ActiveDataSets.Add(0);
            oController.m_ActiveDataSets.Add(1);
            oController.m_ActiveDataSets.Add(2);
            oController.m_ActiveDataSets.Add(3);
            oController.m_ActiveDataSets.Add(4);
            oController.m_ActiveDataSets.Add(5);
            oController.m_ActiveDataSets.Add(6);
            oController.m_ActiveDataSets.Add(7);
            oController.m_ActiveDataSets.Add(8);
            m_oControllers.Add(oController);

            SineWaveController oSineController = new SineWaveController();
            oSineController.m_Index = 4;
            oSineController.m_Name = "Wave";
            m_oControllers.Add(oSineController);


            RandomValueController oRandController = new RandomValueController();
            oRandController.m_Index = 5;
            oRandController.m_Name = "Random";
            m_oControllers.Add(oRandController);
        }
        #endregion
        #region IVisualizer Members
        /// <summary>
        /// Builds the controller data set from the audio data and binds every widget slot that
        /// still holds a load-time index. Indices of -1 or past the end of Controllers leave the
        /// slot's m_Connected unchanged. A resolved index is reset to -1 so it is not applied
        /// again. Widgets already active are not activated a second time.
        /// </summary>
        public override void Initialize(VisualizationData visData)
        {
            m_bInitialized = true;
            m_oVisData = visData;
            // Update reads this object, so Initialize must run before the first Update.
            m_oControllerDataSet = new ControllerDataSet(m_oVisData);
            foreach (IWidget widget in ObjectWidgets.m_oWidgets)
            {
                List<ControllerSlot> slots = widget.GetControllerSlots();
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i].m_LoadTimeControllerIndex != -1 && slots[i].m_LoadTimeControllerIndex < Controllers.Count)
                    {
                        slots[i].m_Connected = Controllers[slots[i].m_LoadTimeControllerIndex];
                        slots[i].m_LoadTimeControllerIndex = -1;
                    }
                }
                if(!widget.IsActive)
                    widget.Activate();
            }
        }
        /// <summary>
        /// Differs from Initialize in that a slot with no usable index is disconnected rather than
        /// left alone. The index is cleared either way, so a second call on the same widget
        /// disconnects all its slots. Call it once, right after the widget's indices are loaded.
        /// </summary>
        public void UpdateControllerSlots(IWidget widget)
        {
            List<ControllerSlot> slots = widget.GetControllerSlots();
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].m_LoadTimeControllerIndex != -1 && slots[i].m_LoadTimeControllerIndex < Controllers.Count)
                {
                    slots[i].m_Connected = Controllers[slots[i].m_LoadTimeControllerIndex];
                    slots[i].m_LoadTimeControllerIndex = -1;
                }
                else
                {
                    slots[i].m_Connected = null;
                    slots[i].m_LoadTimeControllerIndex = -1;
                }
            }
        }
        public override void SetDefaults()
        {
        }

        public override void LoadContent()
        {
        }
        public override void Clear()
        {
        }
        /// <summary>
        /// Writes a random visualizer in exactly the field order WriteToPacket uses, so the reader
        /// constructor can load it. The author string is written twice to fill both the author and
        /// modified-author fields. Shared, the three reserved flags and Locked are all false, so no
        /// password field follows.
        /// </summary>
        public static void WriteRandomVisualizerToPacket(PacketWriter packetWriter, string szName, string szAuthor)
        {
            packetWriter.Write(CustomVisVersion);
            packetWriter.Write(System.Guid.NewGuid().ToString());
            packetWriter.Write(szName);
            packetWriter.Write(szAuthor);
            packetWriter.Write(szAuthor);
            packetWriter.Write(false);
            packetWriter.Write(false);
            packetWriter.Write(false);
            packetWriter.Write(false);
            packetWriter.Write(false);

            // Creation and modified dates are independent random values: year 1–999, month 1–12,
            // day 1–28 (a day that exists in every month), hour 0–23, minute and second 0–59; only
            // the tick count is stored.
            packetWriter.Write((new System.DateTime(
                GameCore.mRandom.Next(999) + 1,
                GameCore.mRandom.Next(12) + 1,
                GameCore.mRandom.Next(28) + 1,
                GameCore.mRandom.Next(24),
                GameCore.mRandom.Next(60),
                GameCore.mRandom.Next(60))).Ticks);
            packetWriter.Write((new System.DateTime(
                GameCore.mRandom.Next(999) + 1,
                GameCore.mRandom.Next(12) + 1,
                GameCore.mRandom.Next(28) + 1,
                GameCore.mRandom.Next(24),
                GameCore.mRandom.Next(60),
                GameCore.mRandom.Next(60))).Ticks);

            // Each optional block is present with 50% probability; the boolean written first tells
            // the reader whether the block's values follow.
            if (GameCore.mRandom.Next(2) == 0)
            {
                packetWriter.Write(true);
                packetWriter.Write(BloomSettings.GetPresetBaseIntensity(0));
                packetWriter.Write(BloomSettings.GetPresetBaseSaturation(0));
                packetWriter.Write(BloomSettings.GetPresetBloomIntensity(0));
                packetWriter.Write(BloomSettings.GetPresetBloomSaturation(0));
                packetWriter.Write(BloomSettings.GetPresetBloomThreshold(0));
                packetWriter.Write(BloomSettings.GetPresetBlurAmount(0));
            }
            else
            {
                packetWriter.Write(false);
            }

            if (GameCore.mRandom.Next(2) == 0)
            {
                packetWriter.Write(true);
                packetWriter.Write(FadeSettings.DefaultFadeSpeed);
                packetWriter.Write(FadeSettings.DefaultRotationSpeed);
                packetWriter.Write(FadeSettings.DefaultScrollSpeed.X);
                packetWriter.Write(FadeSettings.DefaultScrollSpeed.Y);
                packetWriter.Write(FadeSettings.DefaultZoomSpeed);
            }
            else
            {
                packetWriter.Write(false);
            }

            // The first true is PostProcessingEnabled and the second is InvertColors, followed by
            // white as the blend color's R, G and B bytes.
            if (GameCore.mRandom.Next(2) == 0)
            {
                packetWriter.Write(true);
                packetWriter.Write(true);
                packetWriter.Write(Color.White.R);
                packetWriter.Write(Color.White.G);
                packetWriter.Write(Color.White.B);
            }
            else
            {
                packetWriter.Write(false);
            }

            // Between 0 and 24 widgets.
            int iWidgetCount = GameCore.mRandom.Next(25);

            packetWriter.Write(iWidgetCount);

            for (int i = 0; i < iWidgetCount; i++)
            {
                // Picks a random widget class by taking a random position among the dictionary's
                // keys.
                IWidget oWidget = WidgetDictionary.CreateWidgetByID(WidgetDictionary.m_DictionaryByID.Keys.ElementAt(GameCore.mRandom.Next(WidgetDictionary.m_DictionaryByID.Count)));
                oWidget.ScreenPosition = new Vector2(GameCore.mRandom.Next(GameCore.mFixedDrawingWidth), GameCore.mRandom.Next(GameCore.mFixedDrawingHeight));

                List<ControllerSlot> slots = oWidget.GetControllerSlots();
                for (int j = 0; j < slots.Count; j++)
                {
                    // Gives each slot a value from -1 to 2: -1 means unconnected, and 0–2 select
                    // Bass, Mid or High once Initialize resolves them. The values are set before
                    // the widget's WriteToPacket runs.
                    slots[j].m_LoadTimeControllerIndex = GameCore.mRandom.Next(4) - 1;
                }

                int iWidgetClassID = oWidget.GetWidgetClassID();
                packetWriter.Write(iWidgetClassID);
                oWidget.WriteToPacket(packetWriter);
                // int.MaxValue closes each widget record; the reader skips forward to it, so a
                // widget that reads fewer bytes than it wrote still lands on the next record.
                packetWriter.Write(int.MaxValue);
            }

            // int.MaxValue - 1 marks the end of the visualizer; the load methods skip forward to
            // it after the constructor returns.
            packetWriter.Write(int.MaxValue - 1);
        }
        /// <summary>
        /// Field order: version, id, name, author, modified author, shared, three reserved flags,
        /// locked, the password only when locked, creation and modified ticks, then three optional
        /// blocks, each a boolean followed by its values only when true. The widget list comes last
        /// as a count and then, per widget, its class id, its own data and the int.MaxValue
        /// terminator.
        /// </summary>
        public void WriteToPacket(BinaryWriter packetWriter)
        {
            packetWriter.Write(CustomVisVersion);
            packetWriter.Write(Id.ToString());
            packetWriter.Write(Name);
            packetWriter.Write(Author);
            packetWriter.Write(ModifiedAuthor);
            packetWriter.Write(Shared);
            packetWriter.Write(false);
            packetWriter.Write(false);
            packetWriter.Write(false);
            packetWriter.Write(Locked);
            if (Locked)
            {
                packetWriter.Write(Password);
            }
            packetWriter.Write(CreationDate.Ticks);
            packetWriter.Write(ModifiedDate.Ticks);
            packetWriter.Write(BloomEnabled);
            if (BloomEnabled)
            {
                packetWriter.Write(BloomSettings.BaseIntensity);
                packetWriter.Write(BloomSettings.BaseSaturation);
                packetWriter.Write(BloomSettings.BloomIntensity);
                packetWriter.Write(BloomSettings.BloomSaturation);
                packetWriter.Write(BloomSettings.BloomThreshold);
                packetWriter.Write(BloomSettings.BlurAmount);
            }
            packetWriter.Write(FadeEnabled);
            if (FadeEnabled)
            {
                packetWriter.Write(FadeSettings.FadeSpeed);
                packetWriter.Write(FadeSettings.RotationSpeed);
                packetWriter.Write(FadeSettings.ScrollSpeed.X);
                packetWriter.Write(FadeSettings.ScrollSpeed.Y);
                packetWriter.Write(FadeSettings.ZoomSpeed);
            }
            packetWriter.Write(PostProcessingEnabled);
            if (PostProcessingEnabled)
            {
                packetWriter.Write(PostProcessSettings.InvertColors);
                packetWriter.Write(PostProcessSettings.BlendColor.R);
                packetWriter.Write(PostProcessSettings.BlendColor.G);
                packetWriter.Write(PostProcessSettings.BlendColor.B);
            }


            packetWriter.Write(ObjectWidgets.m_oWidgets.Count);
            for (int i = 0; i < ObjectWidgets.m_oWidgets.Count; i++)
            {
                int iWidgetClassID = ObjectWidgets.m_oWidgets[i].GetWidgetClassID();
                packetWriter.Write(iWidgetClassID);
                ObjectWidgets.m_oWidgets[i].WriteToPacket(packetWriter);
                packetWriter.Write(int.MaxValue);
            }

            packetWriter.Write(int.MaxValue - 1);
        }
        /// <summary>
        /// Reads the layout WriteToPacket produces. If the version is wrong, it sets
        /// InvalidVisualizer and returns, leaving every remaining field at its default. Widgets
        /// with an unknown class id are dropped and only raise ms_bInvalidDataJustEncountered.
        /// Their bytes are skipped by scanning for the record terminator.
        /// </summary>
        public CustomVis(BinaryReader packetReader)
        {
            int iVersion = packetReader.ReadInt32();
            if (iVersion != 7 && ms_bIgnoreVisVersion == false)
            {
                m_bInvalidVisualizer = true;
                return;
            }
            m_oId = new Guid(packetReader.ReadString());
            m_szName = packetReader.ReadString();
            m_szAuthor = packetReader.ReadString();
            // Only reachable for versions other than 7 when ms_bIgnoreVisVersion is set: files
            // below 7 lack the modified author, and files below 5 also lack the shared flag and
            // the three reserved flags.
            if (iVersion >= 7)
                m_szModifiedAuthor = packetReader.ReadString();
            if (iVersion >= 5)
            {
                m_bShared = packetReader.ReadBoolean();
                // The three reserved flags are read and discarded to keep the stream aligned.
                packetReader.ReadBoolean();
                packetReader.ReadBoolean();
                packetReader.ReadBoolean();
            }
            m_bLocked = packetReader.ReadBoolean();
            if (m_bLocked)
            {
                m_szPassword = packetReader.ReadString();
            }
            m_oCreationDate = new DateTime(packetReader.ReadInt64());
            m_oModifiedDate = new DateTime(packetReader.ReadInt64());
            BloomEnabled = packetReader.ReadBoolean();
            if (BloomEnabled)
            {
                BloomSettings.BaseIntensity = packetReader.ReadSingle();
                BloomSettings.BaseSaturation = packetReader.ReadSingle();
                BloomSettings.BloomIntensity = packetReader.ReadSingle();
                BloomSettings.BloomSaturation = packetReader.ReadSingle();
                BloomSettings.BloomThreshold = packetReader.ReadSingle();
                BloomSettings.BlurAmount = packetReader.ReadSingle();
            }
            FadeEnabled = packetReader.ReadBoolean();
            if (FadeEnabled)
            {
                FadeSettings.FadeSpeed = packetReader.ReadSingle();
                FadeSettings.RotationSpeed = packetReader.ReadSingle();
                FadeSettings.ScrollSpeed = new Vector2(packetReader.ReadSingle(), packetReader.ReadSingle());
                FadeSettings.ZoomSpeed = packetReader.ReadSingle();
            }
            PostProcessingEnabled = packetReader.ReadBoolean();
            if (PostProcessingEnabled)
            {
                PostProcessSettings.InvertColors = packetReader.ReadBoolean();
                // The blend color is rebuilt from three bytes, so it always ends up opaque.
                PostProcessSettings.BlendColor = new Color(packetReader.ReadByte(), packetReader.ReadByte(), packetReader.ReadByte());
            }
            int iWidgetCount = packetReader.ReadInt32();
            for (int i = 0; i < iWidgetCount; i++)
            {
                int iWidgetClassID = packetReader.ReadInt32();
                IWidget widget = WidgetDictionary.CreateWidgetByID(iWidgetClassID);
                if (widget != null)
                {
                    widget.ReadFromPacket(packetReader);
                }
                else
                {
                    ms_bInvalidDataJustEncountered = true;
                }

                try
                {
                    while (packetReader.ReadInt32() != int.MaxValue && packetReader.BaseStream.Position < packetReader.BaseStream.Length) ;
                }
                catch (Exception e)
                {
                }
                if (widget != null)
                {
                    ObjectWidgets.m_oWidgets.Add(widget);
                } 
            }
        }
        /// <summary>
        /// The order matters: the data set is refreshed before the controllers that read it, and
        /// the controllers run before the widgets that use their values.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            m_oControllerDataSet.Update(gameTime);
            for (int i = 0; i < Controllers.Count; i++)
            {
                Controllers[i].Update(gameTime, m_oControllerDataSet);
            }
            // The projectile system only runs while at least one projectile or gravity-well widget
            // is active.
            if (WidgetDictionary.m_ActiveWidgetCount[(int)WidgetClassification.Projectile] > 0 ||
                WidgetDictionary.m_ActiveWidgetCount[(int)WidgetClassification.GravityWell] > 0)
            {
                // If the shared grid object has been replaced, projectiles are pointed at the new
                // grid and the projectile manager is reset before it updates again.
                if (Projectile.ms_oCollisionGrid != WidgetResources.ScreenSpaceCollisionGrid)
                {
                    Projectile.ms_oCollisionGrid = WidgetResources.ScreenSpaceCollisionGrid;
                    ProjectileManager.PrepareForNewGame();
                }
                ProjectileManager.Update(gameTime);
                WidgetResources.ScreenSpaceCollisionGrid.Update();
            }
            for (int i = 0; i < ObjectWidgets.m_oWidgets.Count; i++)
            {
                ObjectWidgets.m_oWidgets[i].Update(gameTime);
            }        
        }
        /// <summary>
        /// Emptying the list makes Draw rebuild and re-sort it on the next frame, whenever the
        /// widget set is not empty. A rebuild is needed when widgets were replaced without the
        /// count changing, because Draw only checks the count.
        /// </summary>
        public void ClearWidgetRenderList()
        {
            m_oWidgetsToRender.Clear();
        }
        /// <summary>
        /// Walks the render modes in enum order and draws each group of widgets inside its own
        /// SpriteBatch Begin/End pair. Instant modes use Deferred sorting, so widgets appear in
        /// call order. Ordered modes use BackToFront, so layer depth decides overlap. CustomLast
        /// opens no batch, so those widgets and the projectile manager do their own batching.
        /// </summary>
        public override void Draw()
        {
            if (IsInitialized == false)
            {
                return;
            }
            // Rebuilds and sorts only when the count differs from the widget set's; otherwise the
            // previous frame's order is reused.
            if (m_oWidgetsToRender.Count != ObjectWidgets.m_oWidgets.Count)
            {
                m_oWidgetsToRender.Clear();
                for (int i = 0; i < ObjectWidgets.m_oWidgets.Count; i++)
                {
                    m_oWidgetsToRender.Add(ObjectWidgets.m_oWidgets[i]);
                }
                m_oWidgetsToRender.Sort(IWidget.Comparer);
            }
            // j is a cursor into the sorted list that only moves forward. It relies on the list
            // being ordered by RenderMode in the same order as the enum: each pass draws the run
            // of widgets whose mode equals i, then leaves j at the first widget of a later mode.
            int j = 0;

            for (int i = 0; i < (int)WidgetRenderMode.NumRenderModes; i++)
            {
                WidgetRenderMode mode = ((WidgetRenderMode)i);

                switch (mode)
                {
                    case WidgetRenderMode.InstantFirst:
                    case WidgetRenderMode.InstantEarly:
                    case WidgetRenderMode.Instant:
                    case WidgetRenderMode.InstantLate:
                    case WidgetRenderMode.InstantLast:
                        GameCore.mSpriteBatch.Begin(
                            SpriteSortMode.Deferred,
                        BlendState.NonPremultiplied);
                        break;
                    case WidgetRenderMode.OrderedFirst:
                    case WidgetRenderMode.OrderedEarly:
                    case WidgetRenderMode.Ordered:
                    case WidgetRenderMode.OrderedLate:
                    case WidgetRenderMode.OrderedLast:
                        GameCore.mSpriteBatch.Begin(
                            SpriteSortMode.BackToFront,
                        BlendState.NonPremultiplied);
                        break;
                    case WidgetRenderMode.CustomLast:
                        break;
                }
                if (j < m_oWidgetsToRender.Count && i == (int)m_oWidgetsToRender[j].RenderMode)
                {
                    for (; j < m_oWidgetsToRender.Count && i == (int)m_oWidgetsToRender[j].RenderMode; j++)
                    {
                        m_oWidgetsToRender[j].Draw();
                    }
                }
                // Projectiles are drawn after the CustomLast widgets and outside any batch opened
                // here.
                if(i == (int)WidgetRenderMode.CustomLast)
                {
                    if (WidgetDictionary.m_ActiveWidgetCount[(int)WidgetClassification.Projectile] > 0 ||
                    WidgetDictionary.m_ActiveWidgetCount[(int)WidgetClassification.GravityWell] > 0)
                    {
                        ProjectileManager.Draw();
                    }
                }
                switch (mode)
                {
                    case WidgetRenderMode.InstantFirst:
                    case WidgetRenderMode.InstantEarly:
                    case WidgetRenderMode.Instant:
                    case WidgetRenderMode.InstantLate:
                    case WidgetRenderMode.InstantLast:
                    case WidgetRenderMode.OrderedFirst:
                    case WidgetRenderMode.OrderedEarly:
                    case WidgetRenderMode.Ordered:
                    case WidgetRenderMode.OrderedLate:
                    case WidgetRenderMode.OrderedLast:
                        GameCore.mSpriteBatch.End();
                        break;
                    case WidgetRenderMode.CustomLast:
                        break;
                }
            }
        }
        /// <summary>
        /// Issues draw calls without calling Begin, so the caller must have a SpriteBatch open.
        /// Lines are 2 px thick, white at alpha 64, and placed every 30 px outward from the center
        /// of the fixed drawing area. For example, a width of 1280 puts the center at 640 and gives
        /// (int)(640 / 30) = 21 divisions. The i = 0 pass redraws the center lines.
        /// </summary>
        public void DrawGrid()
        {
            float fSpacing = 30;
            int iThickness = 2;
            Color color = new Color(255, 255, 255, 64);
            Vector2 vCenter = new Vector2(GameCore.mFixedDrawingWidth / 2.0f, GameCore.mFixedDrawingHeight / 2.0f);
            int iHorizontalDivisions = (int)(vCenter.X / fSpacing);
            int iVerticalDivisions = (int)(vCenter.Y / fSpacing);

            GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle(0, (int)vCenter.Y - iThickness / 2, GameCore.mFixedDrawingWidth, iThickness), color);

            for (int i = 0; i < iHorizontalDivisions; i++)
            {
                GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle(0, (int)vCenter.Y - iThickness / 2 + (int)fSpacing * i, GameCore.mFixedDrawingWidth, iThickness), color);
                GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle(0, (int)vCenter.Y - iThickness / 2 - (int)fSpacing * i, GameCore.mFixedDrawingWidth, iThickness), color);
            }

            GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle((int)vCenter.X - iThickness / 2, 0, iThickness, GameCore.mFixedDrawingHeight), color);

            for (int i = 0; i < iHorizontalDivisions; i++)
            {
                GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle((int)vCenter.X - iThickness / 2 + (int)fSpacing * i, 0, iThickness, GameCore.mFixedDrawingHeight), color);
                GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle((int)vCenter.X - iThickness / 2 - (int)fSpacing * i, 0, iThickness, GameCore.mFixedDrawingHeight), color);
            }
        }
        /// <summary>
        /// Cell order is fixed: 0 name, 1 author, 2 creation date, 3 locked; UpdateFromTableRow
        /// reads the same order back.
        /// </summary>
        public void UpdateToTableRow()
        {
            if (m_oTableRow != null)
            {
                ((Label)m_oTableRow.Cells[0].Control).Text = Name;
                ((Label)m_oTableRow.Cells[1].Control).Text = Author;
                ((Label)m_oTableRow.Cells[2].Control).Text = CreationDate.ToShortDateString();
                ((Label)m_oTableRow.Cells[3].Control).Text = Locked.ToString();
            }
        }
        /// <summary>
        /// Round-trip rules: the short date string drops the time of day, so CreationDate comes
        /// back at midnight. DateTime.Parse and Boolean.Parse throw FormatException on text they
        /// cannot read. A blank name cell leaves Name unchanged because the setter ignores it.
        /// </summary>
        public void UpdateFromTableRow()
        {
            if (m_oTableRow != null)
            {
                Name = ((Label)m_oTableRow.Cells[0].Control).Text;
                Author = ((Label)m_oTableRow.Cells[1].Control).Text;
                CreationDate = DateTime.Parse(((Label)m_oTableRow.Cells[2].Control).Text);
                Locked = Boolean.Parse(((Label)m_oTableRow.Cells[3].Control).Text);
            }
        }
        /// <summary>
        /// Set by the reader constructor when the version is rejected; LoadFromFile turns such a
        /// result into null.
        /// </summary>
        private bool m_bInvalidVisualizer = false;
        public bool InvalidVisualizer
        {
            get { return m_bInvalidVisualizer; }
        }
        /// <summary>
        /// Per-load flag: LoadFromFile clears it, the reader constructor sets it on an unknown
        /// widget class, and LoadFromFile then re-saves the file.
        /// </summary>
        public static bool ms_bInvalidDataJustEncountered = false;
        /// <summary>
        /// Sticky flag: set on any invalid file or dropped widget, and never cleared in this class.
        /// </summary>
        public static bool ms_bInvalidDataEncountered = false;
        /// <summary>
        /// When true, Save and LoadFromFile keep the shared container open after they finish, so a
        /// batch of operations can reuse it until a caller closes it.
        /// </summary>
        public static bool ms_bLeaveDeviceOpen = false;
        public static bool ms_bDeviceOpen = false;
        public static StorageContainer ms_oCurrentContainer = null;
        /// <summary>
        /// Writes to "&lt;Id&gt;.vis" in the shared container, opening the container first if no
        /// other operation left it open. Returns false on any exception. In that case the stream is
        /// closed and the container is disposed unless it is meant to stay open.
        /// </summary>
        public bool Save(StorageDevice device, string gameTitle)
        {
            Stream stream = null;
            string filename = null;
            try
            {
                if (ms_bDeviceOpen == false)
                {
                    ms_bDeviceOpen = true;
                    ms_oCurrentContainer = device.OpenContainer(gameTitle);
                }
                filename = System.IO.Path.Combine(ms_oCurrentContainer.Path, Id.ToString() + ".vis");
                stream = System.IO.File.Create(filename);
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
                WriteToPacket(writer);
                stream.Close();

                if (ms_bLeaveDeviceOpen == false)
                {
                    ms_bDeviceOpen = false;
                    ms_oCurrentContainer.Dispose();
                    ms_oCurrentContainer = null;
                }

                return true;
            }
            catch (System.Exception e)
            {
                if (stream != null)
                    stream.Close();
                if (filename != null)
                    if (System.IO.File.Exists(System.IO.Path.Combine(ms_oCurrentContainer.Path, filename)))
                        System.IO.File.Delete(System.IO.Path.Combine(ms_oCurrentContainer.Path, filename));

                if (ms_bLeaveDeviceOpen == false)
                {
                    ms_bDeviceOpen = false;
                    if (ms_oCurrentContainer != null && ms_oCurrentContainer.IsDisposed == false)
                    {
                        ms_oCurrentContainer.Dispose();
                        ms_oCurrentContainer = null;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Loads from a plain path instead of a storage container. The result is marked as a
        /// content visualizer, which forces Shared to false, and both author fields are
        /// overwritten. The reader's InvalidVisualizer flag is not checked here, so callers must
        /// check it themselves.
        /// </summary>
        public static CustomVis LoadFromFileDirect(string filename)
        {
            Stream stream = null;
            try
            {
                stream = System.IO.File.OpenRead(filename);
                CustomVis visualizer = null;

                try
                {
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                    visualizer = new CustomVis(reader);
                    visualizer.IsContentVisualizer = true;
                    visualizer.Author = "Example Studio - Gravity 2.0";
                    visualizer.ModifiedAuthor = "Example Studio - Gravity 2.0";
                    // Skips to the end marker written by WriteToPacket. A read error here or in
                    // the constructor is swallowed; the method returns null only when the
                    // constructor itself threw.
                    while (reader.ReadInt32() != int.MaxValue - 1 && reader.BaseStream.Position < reader.BaseStream.Length)
                        ;
                }
                catch (Exception e)
                {
                }

                if (visualizer == null)
                    throw new System.Exception();

                stream.Close();

                return visualizer;
            }
            catch (System.Exception e)
            {
                if (stream != null)
                    stream.Close();

                return null;
            }
        }
        /// <summary>
        /// Loads a file relative to the shared container. Returns null when the file cannot be
        /// opened or read, or when its version is rejected; in those cases
        /// ms_bInvalidDataEncountered is set.
        /// </summary>
        public static CustomVis LoadFromFile(StorageDevice device, string gameTitle, string filename)
        {
            ms_bInvalidDataJustEncountered = false;
            Stream stream = null;
            try
            {
                if (ms_bDeviceOpen == false)
                {
                    ms_bDeviceOpen = true;
                    ms_oCurrentContainer = device.OpenContainer(gameTitle);
                }
                filename = System.IO.Path.Combine(ms_oCurrentContainer.Path, filename);
                stream = System.IO.File.OpenRead(filename);
                CustomVis visualizer = null;

                try
                {
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                    visualizer = new CustomVis(reader);
                    while (reader.ReadInt32() != int.MaxValue - 1 && reader.BaseStream.Position < reader.BaseStream.Length)
                        ;
                }
                catch (Exception e)
                {
                }
                

                // A rejected version still produces an object, so it is replaced by null here and
                // the throw below takes the failure path.
                if (visualizer.InvalidVisualizer)
                {
                    ms_bInvalidDataEncountered = true;
                    visualizer = null;
                }

                if (visualizer == null)
                    throw new System.Exception();

                stream.Close();
                // When widgets were dropped, the file is immediately re-saved without them. The
                // leave-open flag is forced on during that Save so it does not dispose the
                // container this method still needs, then restored so the block below decides
                // whether to close it.
                if (ms_bInvalidDataJustEncountered)
                {
                    ms_bInvalidDataEncountered = true;
                    ms_bInvalidDataJustEncountered = false;
                    bool bLeaveDeviceOpen = ms_bLeaveDeviceOpen;
                    ms_bLeaveDeviceOpen = true;
                    visualizer.Save(device, gameTitle);
                    ms_bLeaveDeviceOpen = bLeaveDeviceOpen;
                }

                if (ms_bLeaveDeviceOpen == false)
                {
                    ms_bDeviceOpen = false;
                    ms_oCurrentContainer.Dispose();
                    ms_oCurrentContainer = null;
                }

                return visualizer;
            }
            catch (System.Exception e)
            {
                if (stream != null)
                    stream.Close();

                if (ms_bLeaveDeviceOpen == false)
                {
                    ms_bDeviceOpen = false;
                    if (ms_oCurrentContainer != null && ms_oCurrentContainer.IsDisposed == false)
                    {
                        ms_oCurrentContainer.Dispose();
                        ms_oCurrentContainer = null;
                    }
                }

                return null;
            }
        }
        /// <summary>
        /// Opens and disposes its own container instead of the shared one. It returns true even
        /// when the file does not exist, and false only when opening the container or deleting the
        /// file throws.
        /// </summary>
        public bool Delete(StorageDevice device, string gameTitle)
        {
            StorageContainer container = null;
            string filename = null;
            try
            {
                container = device.OpenContainer(gameTitle);
                filename = System.IO.Path.Combine(container.Path, Id.ToString() + ".vis");
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }
                if (container != null && container.IsDisposed == false)
                {
                    container.Dispose();
                }
                return true;
            }
            catch (System.Exception e)
            {
                if (container != null && container.IsDisposed == false)
                {
                    container.Dispose();
                }
                return false;
            }
        }
        /// <summary>
        /// Reverses Initialize's activation and resets the shared projectile state, the
        /// destroyed-particle system and the collision grid's object list, so the next visualizer
        /// starts empty.
        /// </summary>
        public override void Cleanup()
        {
            foreach (IWidget widget in ObjectWidgets.m_oWidgets)
            {
                if (widget.IsActive)
                {
                    widget.Deactivate();
                }
            }
            ProjectileManager.PrepareForNewGame();
            Projectile.ms_oDestroyedSystem.FreeAllParticles();
            WidgetResources.ScreenSpaceCollisionGrid.Objects.Clear();
        }
        #endregion

        #region Vis Information
        private Guid m_oId = Guid.Empty;
        public override Guid Id
        {
            get { return m_oId; }
            set { m_oId = value; }
        }

        private string m_szName = "";
        private bool m_bLocked = false;
        private bool m_bShared = true;
        public bool Locked
        {
            get { return m_bLocked; }
            set { m_bLocked = value; }
        }
        public bool Shared
        {
            // Content visualizers always report false, whatever value was set or loaded.
            get { return m_bIsContentVisualizer ? false : m_bShared; }
            set { m_bShared = value; }
        }

        private bool m_bEditing = false;
        public bool Editing
        {
            get { return m_bEditing; }
            set { m_bEditing = value; }
        }

        private string m_szPassword = "";
        public string Password
        {
            get { return m_szPassword; }
            set { m_szPassword = value; }
        }
        /// <summary>
        /// Null or whitespace-only values are ignored, so Name keeps its previous value.
        /// </summary>
        public override string Name
        {
            get { return m_szName; }
            set
            {
                if (value != null && value.Trim() != "")
                {
                    m_szName = value;
                }
            }
        }
        #endregion

        #region Post Processor Information
        private bool m_bBloomEnabled = true;
        public override bool BloomEnabled
        {
            get { return m_bBloomEnabled; }
            set { m_bBloomEnabled = value; }
        }
        /// <summary>
        /// Starts from bloom preset 0, the same preset WriteRandomVisualizerToPacket writes.
        /// </summary>
        private BloomSettings m_oBloomSettings = BloomSettings.GetPreset(0);
        public override BloomSettings BloomSettings
        {
            get { return m_oBloomSettings; }
            set { m_oBloomSettings = value; }
        }
        private bool m_bFadeEnabled = true;
        public override bool FadeEnabled
        {
            get { return m_bFadeEnabled; }
            set { m_bFadeEnabled = value; }
        }
        private FadeSettings m_oFadeSettings = new FadeSettings(8.0f, 0.0f, 0.0f, Vector2.Zero);
        public override FadeSettings FadeSettings
        {
            get { return m_oFadeSettings; }
            set { m_oFadeSettings = value; }
        }
        List<VisualizerSetting> m_oSettings = new List<VisualizerSetting>();
        public override List<VisualizerSetting> Settings
        {
            get { return m_oSettings; }
        }
        private bool m_bInversePPEnabled = false;
        /// <summary>
        /// Backed by m_bInversePPEnabled; the flag decides whether the post-processing block is
        /// written and read.
        /// </summary>
        public override bool PostProcessingEnabled
        {
            get { return m_bInversePPEnabled; }
            set { m_bInversePPEnabled = value; }
        }
        PostProcessSettings m_oPostSettings = new PostProcessSettings();
        #endregion

        #region Object Information
        /// <summary>
        /// Draw's sorted copy of the widget set, rebuilt when its count no longer matches
        /// ObjectWidgets.
        /// </summary>
        private List<IWidget> m_oWidgetsToRender = new List<IWidget>();
        private WidgetSet m_oObjectWidgets = new WidgetSet();
        public WidgetSet ObjectWidgets
        {
            get { return m_oObjectWidgets; }
            set { m_oObjectWidgets = value; }
        }
        #endregion

        #region Author / Contributor Information
        string m_szAuthor = "John Doe";
        public override string Author
        {
            get { return m_szAuthor; }
            set { m_szAuthor = value; }
        }
        string m_szModifiedAuthor = "John Doe";
        public override string ModifiedAuthor
        {
            get { return m_szModifiedAuthor; }
            set { m_szModifiedAuthor = value; }
        }
        #endregion

        #region Date Information
        /// <summary>
        /// Defaults to the construction time and is replaced from the file's ticks when read.
        /// </summary>
        DateTime m_oCreationDate = DateTime.Now;
        [System.Xml.Serialization.XmlIgnore]
        public DateTime CreationDate
        {
            get { return m_oCreationDate; }
            set { m_oCreationDate = value; }
        }
        DateTime m_oModifiedDate = DateTime.Now;
        [System.Xml.Serialization.XmlIgnore]
        public DateTime ModifiedDate
        {
            get { return m_oModifiedDate; }
            set { m_oModifiedDate = value; }
        }
        #endregion

        #region Object Controller Slots & Control Sources
        /// <summary>
        /// Created by Initialize and null until then; Update calls it directly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ControllerDataSet m_oControllerDataSet = null;
        #endregion
        /// <summary>
        /// Set only by Initialize; Draw returns without drawing until it is true.
        /// </summary>
        private bool m_bInitialized = false;
        public bool IsInitialized
        {
            get { return m_bInitialized; }
        }
        #region Filter Variables
        public long CreateDateTicks = 0;
        public long ModifiedDateTicks = 0;
        #endregion
        /// <summary>
        /// Static view of the shared controller list that slot indices refer to.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static List<Controller> Controllers
        {
            get { return m_oControllers; }
        }
    }
}
