/*
 * Describes the shape emitter widget type to the editor: its display name, description, icon,
 * category and presets, plus the class ID and version that GTShapeEmitterWidget reports through
 * its own getters; Create builds a new instance.
 */
using Microsoft.Xna.Framework.Graphics;
using LorlaRix.Graphics;
using Gravity.Editing.Widgets;

namespace Gravity.Editing.Widgets.GeometryTheme
{
	public class GTShapeEmitterWidgetClassDesc : IWidgetClassDesc
	{
		#region Logic

		public override string GetClassName()
		{
			return "Shape Emitter";
		}

		public override string Description
		{
			get
			{
				return "A geometric shape that creates many smaller versions of itself.";
			}
		}

		public override IWidget Create()
		{
			return new GTShapeEmitterWidget();
		}

		public override Texture2D GetIcon()
		{
			return WidgetResources.icon_GTShapeEmitter;
		}

		public override int GetClassID()
		{
			return 7;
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

		public override bool HasPresets()
		{
			return true;
		}

		public override WidgetPresetList GetPresets()
		{
			// The same static list is shared by every emitter instance.
			return GTShapeEmitterWidget.m_oPresetList;
		}

		#endregion
	}
}
