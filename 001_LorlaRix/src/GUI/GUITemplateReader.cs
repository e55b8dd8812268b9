/*
 * Loads GUITemplate content by passing the content reader's base stream to
 * GUITemplate.LoadFromStream, ignoring existingInstance.
 */
using Microsoft.Xna.Framework.Content;
using LorlaRix.GUI;


namespace LorlaRix.GUI
{
    public class GUITemplateReader : ContentTypeReader<GUITemplate>
    {
        #region Overrides

        protected override GUITemplate Read(ContentReader input, GUITemplate existingInstance)
        {
            return GUITemplate.LoadFromStream(input.BaseStream);
        }

        #endregion
    }
}
