/*
 * Defines a placeable widget that draws one tinted, rotated geometry-theme sprite, plus the class
 * descriptor the editor uses to create it and read its identity. The widget exposes a shape index
 * as a creation parameter and a color slot as a controller slot, and each is appended after
 * whatever the base class adds. Draw reads the chosen index, the render transform and the slot's
 * current color on every call, so changes show up on the next frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorlaRix;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity.Editing.Widgets.GeometryTheme
{
    class GTShapeWidget : IObjectWidget
    {
        /// <summary>
        /// Index into WidgetResources.GeometryThemeShapes. Its range of 0 to Length-1 is what keeps
        /// the array lookup in Draw in bounds.
        /// </summary>
        private WidgetIntParameter m_oShapeIndexParam;
        private ColorControllerSlot m_oColorSlot;

        public GTShapeWidget()
        {
            m_oShapeIndexParam = new WidgetIntParameter();
            m_oShapeIndexParam.m_Value = 0;
            m_oShapeIndexParam.m_Name = "Shape";
            m_oShapeIndexParam.m_Minimum = 0;
            m_oShapeIndexParam.m_Maximum = WidgetResources.GeometryThemeShapes.Length - 1;

            // Supplies the tint that Draw reads through ColorValue.
            m_oColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);

           
            // The scale parameter is inherited. Here it is limited to 2 through 20 and starts at
            // 4.
            m_ScaleParam.m_Minimum = 2.0f;
            m_ScaleParam.m_Maximum = 20.0f;
            m_ScaleParam.m_Value = 4.0f;
        }

        #region Public Functions

        public override string GetWidgetClassName()
        {
            // The identity queries all forward to the one static descriptor that every instance
            // shares.
            return m_oClassDesc.GetClassName();
        }
        public override int GetWidgetClassID()
        {
            return m_oClassDesc.GetClassID();
        }
        public override int GetWidgetClassVersion()
        {
            return m_oClassDesc.GetClassVersion();
        }
        public override IWidgetClassDesc GetWidgetClassDesc()
        {
            return m_oClassDesc;
        }

        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            // Base parameters are added first, so the shape index comes after them in the list.
            base.PopulateCreationParameterSet(paramList);
            paramList.Add(m_oShapeIndexParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            slots.Add(m_oColorSlot);
        }

        public override void Draw()
        {
            // Side length in pixels is a 32 pixel base times RenderScale, with any fraction
            // dropped. For example, a RenderScale of 1.5 gives (int)48.0 = 48.
            int nDrawSize = (int)(32.0f * RenderScale);
            float fDrawRotation = RenderRotation;
            Texture2D oTexture = WidgetResources.GeometryThemeShapes[m_oShapeIndexParam.m_Value];
            // The origin is the texture's center, so RenderPosition marks the shape's center and
            // rotation turns it about that point. The value 0.2 is the layer depth.
            GameCore.mSpriteBatch.Draw(oTexture, new Rectangle((int)RenderPosition.X, (int)RenderPosition.Y, nDrawSize, nDrawSize), null, m_oColorSlot.ColorValue, fDrawRotation,
                new Vector2((float)oTexture.Width / 2.0f, (float)oTexture.Height / 2.0f), SpriteEffects.None, 0.2f);
        }

        #endregion

        #region Public Properties and Fields

        // This widget renders in ordered mode
        public override WidgetRenderMode RenderMode
        {
            get { return WidgetRenderMode.Ordered; }
        }

        // Set up the class-defining properties of the class
        public static GTShapeWidgetClassDesc m_oClassDesc = new GTShapeWidgetClassDesc();
        /// <summary>
        /// Static, so every instance and the descriptor's GetPresets return the same list.
        /// </summary>
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        #endregion
    }

    class GTShapeWidgetClassDesc : IWidgetClassDesc
    {
        #region Public Functions

        // Return the class name to identify this class
        public override String GetClassName()
        {
            return "Shape";
        }
        // Return the class description
        public override string Description
        {
            get { return "Choose from a variety of simple geometric shapes."; }
        }
        // Create a new instance of this widget
        public override IWidget Create()
        {
            return new GTShapeWidget();
        }
        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_GTShape;
        }
        public override int GetClassID()
        {
            return (int)WidgetClassID.GTShape;
        }
        public override int GetClassVersion()
        {
            return 2;
        }
        public override WidgetCategory Category
        {
            get { return WidgetCategory.Miscellaneous; }
        }
        public override WidgetPresetList GetPresets()
        {
            return GTShapeWidget.m_oPresetList;
        }
        public override bool HasPresets()
        {
            // Always true. The presets come from the shared list on GTShapeWidget.
            return true;
        }

        #endregion
    }
}
