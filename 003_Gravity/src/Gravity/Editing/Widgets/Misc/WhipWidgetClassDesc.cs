/*
 * Describes the whip widget class to the editor: display name, description, icon, category,
 * numeric class ID and version, plus a factory that builds a new WhipWidget. Presets come from
 * WhipWidget's static list, which every instance shares.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

namespace Gravity.Editing.Widgets.Misc
{
    class WhipWidgetClassDesc : IWidgetClassDesc
    {
        #region IWidgetClassDesc Members

        public override string GetClassName()
        {
            return "Energy Whip";
        }

        public override string Description
        {
            get { return "An Energy Whip that moves to the music!"; }
        }

        public override IWidget Create()
        {
            return new WhipWidget();
        }

        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_EnergyWhip;
        }

        public override int GetClassID()
        {
            // WhipWidget.GetWidgetClassID returns this fixed identifier; the version below is
            // returned through GetWidgetClassVersion.
            return 24;
        }

        public override int GetClassVersion()
        {
            return 3;
        }

        public override WidgetCategory Category
        {
            get
            {
                return WidgetCategory.Miscellaneous;
            }
        }

        public override WidgetPresetList GetPresets()
        {
            return WhipWidget.m_oPresetList;
        }

        public override bool HasPresets()
        {
            return true;
        }
        #endregion

    }
}
