namespace LorlaRix.Graphics
{
    /// <summary>
    /// The kind of particle a particle system makes (the names are serialized in particle XML)
    /// </summary>
    public enum ParticleSystemType
    {
        /// <summary>
        /// Particle2D is 0, so it is the default of an unset field. Renaming a member breaks
        /// particle XML that names it.
        /// </summary>
        Particle2D = 0,
        GravityParticle2D
    }

    /// <summary>
    /// Screen: particles are drawn at their positions; World: their positions are projected through GameCore.mCamera
    /// (the names are serialized in particle XML)
    /// </summary>
    public enum ParticleSystemCoordinateSystem
    {
        /// <summary>
        /// Screen is 0, so it is the default. These names are also read from particle XML, so
        /// renaming one breaks existing files.
        /// </summary>
        Screen = 0,
        World
    }

    /// <summary>
    /// XNA 3.1's sprite blend mode, kept because ParticleSystem.SpriteBlendMode is serialized in particle XML.
    /// ParticleSystem.Draw maps it to a BlendState.
    /// </summary>
    public enum SpriteBlendMode
    {
        /// <summary>
        /// None is 0 and is the default. ParticleSystem.Draw decides which BlendState each name
        /// becomes.
        /// </summary>
        None = 0,
        AlphaBlend,
        Additive
    }
}
