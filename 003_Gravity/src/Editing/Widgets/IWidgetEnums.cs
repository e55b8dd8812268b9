using System;

namespace Gravity.Editing.Widgets
{
    /// <summary>
    /// The supertype is the high level type of the widget, whether or not it is
    /// an on-screen object or an effect to be applied to the entire scene.
    /// </summary>
    public enum WidgetSuperType
    {
        Object,
        PostEffect,
    }

    /// <summary>
    /// Represents the various mode that widget renders can have, including
    /// instant rendering mode or ordered traveral rendering mode
    /// </summary>
    public enum WidgetRenderMode
    {
        /// <summary>
        /// Values start at 1 and run in five groups (First, Early, plain, Late, Last), each ordered
        /// Instant, Ordered, Custom. CustomLast is 15, so NumRenderModes is 16, one more than the
        /// number of real modes.
        /// </summary>
        InstantFirst = 1,
        OrderedFirst,
        CustomFirst,

        InstantEarly,
        OrderedEarly,
        CustomEarly,

        Instant,
        Ordered,
        Custom,

        InstantLate,
        OrderedLate,
        CustomLate,

        InstantLast,
        OrderedLast,
        CustomLast,

        NumRenderModes
    }

    /// <summary>
    /// The possible ID's for creating widgets of different types
    /// </summary>
    public enum WidgetClassID
    {
        /// <summary>
        /// IDs start at 1 and EnergyBall is 31, so NumWidgetTypes is 32. Inserting or reordering an
        /// entry renumbers every ID after it.
        /// </summary>
        SimpleParticleEmitter = 1,
        GravityWell,
        Test,
        Shape,
        ShockwaveGenerator,
        GTShape,
        GTShapeEmitter,
        Cloud,
        Rain,
        Oscilloscope,
        Equalizer,
        Lightning,
        Wheel,
        Shape3D,
        VizRing,
        SpaceshipSpawner,
        Turret,
        AsteroidSpawner,
        Snake,
        PhysicsObject,
        Spotlight,
        Starfield,
        FWSpider,
        Whip,
        FWWillow,
        FWSpinner,
        FWFlare,
        FWSpread,
        ShootingStar,
        MiniGhost,
        EnergyBall,
        NumWidgetTypes
    }

    /// <summary>
    /// Classes of widgets counted in WidgetDictionary.m_ActiveWidgetCount (keyed by class ID)
    /// </summary>
    public enum WidgetClassification
    {
        /// <summary>
        /// These alias class IDs so that counts keyed by class ID can be read by role. GravityWell
        /// is 2, and Projectile shares SpaceshipSpawner's ID, 16.
        /// </summary>
        GravityWell = (int)WidgetClassID.GravityWell,
        Projectile = (int)WidgetClassID.SpaceshipSpawner
    }

    /// <summary>
    /// The various parameter value types, each containing a specific subset of objects
    /// </summary>
    public enum ParameterValueType
    {
        Float,
        Color,
        ControllerSlot
    }

    /// <summary>
    /// Represents all the various widget categories that widgets can belong to
    /// </summary>
    public enum WidgetCategory
    {
        /// <summary>
        /// Miscellaneous is 0. NumCategories is 4 and serves as a count, not a category.
        /// </summary>
        Miscellaneous,
        Themed,
        Fireworks,
        Mini_Visualizers,
        NumCategories
    }
}

namespace Gravity.Editing
{
    public enum SimpleFreqBlendType
    {
        Average,
        Maximum,
        Minimum
    }
}
