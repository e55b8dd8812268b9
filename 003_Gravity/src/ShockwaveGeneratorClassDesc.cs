/*
 * Registers the Shockwave widget type with the editor: Create makes a new
 * ShockwaveGeneratorWidget, and the name, description, icon, category, class ID and version
 * describe it. Presets come from the static list shared by all shockwave widgets.
 */
using Microsoft.Xna.Framework.Graphics;
using LorlaRix.Graphics;
using Gravity.Editing.Widgets;

namespace Gravity.Editing.Widgets
{
	public class ShockwaveGeneratorClassDesc : IWidgetClassDesc
	{
		public override IWidget Create()
		{
			return new ShockwaveGeneratorWidget();
		}

		public override string GetClassName()
		{
			return "Shockwave";
		}

		public override string Description
		{
			get
			{
				return "Sends out Shockwaves that expand and fade out.";
			}
		}

		public override Texture2D GetIcon()
		{
			return WidgetResources.icon_Shockwave;
		}

		public override int GetClassID()
		{
			// ShockwaveGeneratorWidget reports this same ID through GetWidgetClassID, which
			// delegates to this descriptor.
			return 5;
		}

		public override int GetClassVersion()
		{
			return 1;
		}

		public override WidgetCategory Category
		{
			get
			{
				return WidgetCategory.Miscellaneous;
			}
		}

		public override bool HasPresets()
		{
			return true;
		}

		public override WidgetPresetList GetPresets()
		{
			return ShockwaveGeneratorWidget.m_oPresetList;
		}
	}
}
