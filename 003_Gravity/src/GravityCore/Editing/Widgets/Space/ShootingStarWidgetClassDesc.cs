/*
 * Describes the shooting star widget to the editor: it is listed as "Comet" in the Themed category
 * and creates ShootingStarWidget instances. Its class ID 29 and version 3 are stored in every
 * preset and checked when one is applied.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.GUI;
using Gravity.Game_Objects;

namespace Gravity.Editing.Widgets.Space
{
    /// <summary>
    /// Global class to describe the ShootingStarWidget class
    /// </summary>
    public class ShootingStarWidgetClassDesc : IWidgetClassDesc
    {
        public override String GetClassName()
        {
            return "Comet";
        }

        public override String Description
        {
            get { return "A Comet that flys across the screen and is affected by Gravity Wells."; }
        }

        public override IWidget Create()
        {
            return new ShootingStarWidget();
        }

        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_Comet;
        }

        public override int GetClassID()
        {
            return 29;
        }

        public override int GetClassVersion()
        {
            // Raising this version causes ApplyPreset to skip presets saved under the previous
            // one.
            return 3;
        }

        public override WidgetCategory Category
        {
            get { return WidgetCategory.Themed; }
        }

        public override bool HasPresets()
        {
            return true;
        }

        public override WidgetPresetList GetPresets()
        {
            // Returns the static list shared by all shooting star widgets, so presets loaded or
            // added through any descriptor reach every instance.
            return ShootingStarWidget.m_oPresetList;
        }
    }
}
