/*
 * Defines the abstract base for visualizers. Subclasses supply the lifecycle methods and the
 * effect settings. The base exposes the visualizer currently active on GravityCore's visualizer
 * screen and one shared comparer. Equality goes by Id, so two instances with the same Guid count
 * as the same visualizer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

using LorlaRix.Graphics;

namespace Gravity
{
    public abstract class IVisualizer
    {
        #region Static Properties
        public static IVisualizer CurrentVisualizer
        {
            // Casts the running game to GravityCore and reads its visualizer screen's active
            // visualizer. The result reflects whatever that screen holds at the moment of the
            // call.
            get { return ( LorlaRix.GameCore.mGame as GravityCore ).mVisualizerScreen.m_oActiveVisualizer; }
        }
        #endregion

        /// <summary>
        /// Created once in the static initializer and returned by Comparer, so all callers share a
        /// single instance.
        /// </summary>
        private static VisualizerComparer ms_oComparer = new VisualizerComparer();

        #region Static Properties
        public static VisualizerComparer Comparer
        {
            get { return ms_oComparer; }
        }
        #endregion

        #region Abstract Methods
        public abstract void Initialize( VisualizationData visData );
        public abstract void LoadContent();
        public abstract void Update( GameTime gameTime );
        public abstract void Draw();
        public abstract void Clear();
        public abstract void SetDefaults();
        public abstract void Cleanup();
        #endregion

        #region Abstract Properties
        public abstract Guid Id { get; set; }
        public abstract string Name { get; set; }
        /// <summary>
        /// XmlSerializer skips this property when serializing a visualizer.
        /// </summary>
        [XmlIgnore]
        public abstract List<VisualizationGroup> VisGroups { get; }
        public abstract bool BloomEnabled { get; set; }
        public abstract BloomSettings BloomSettings { get; set; }
        public abstract bool FadeEnabled { get; set; }
        public abstract FadeSettings FadeSettings { get; set; }
        public abstract List<VisualizerSetting> Settings { get; }
        public abstract bool PostProcessingEnabled { get; set; }
        public abstract PostProcessSettings PostProcessSettings { get; set; }
        #endregion

        #region Virtual Properties
        public virtual string Author
        {
            get { return "Example Studio"; }
            // The setter discards the value, so assignments have no effect unless a subclass
            // overrides the property.
            set { }
        }
        public virtual string ModifiedAuthor
        {
            get { return "Example Studio"; }
            set { }
        }
        #endregion

        #region Equals
        public override bool Equals( object obj )
        {
            // Any IVisualizer argument is compared by Id alone. Other objects fall back to
            // object.Equals, which is reference equality.
            if ( obj is IVisualizer )
            {
                return ( obj as IVisualizer ).Id == this.Id;
            }

            return base.Equals( obj );
        }
        #endregion
    }
}
