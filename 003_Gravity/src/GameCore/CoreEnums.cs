namespace Gravity
{
    /// <summary>
    /// The accomplishments that can be earned while playing
    /// </summary>
    public enum AccomplishmentID
    {
        /// <summary>
        /// NumAccomplishments is 10 and is a count, not an accomplishment.
        /// </summary>
        Score10K,
        Score100K,
        Score1M,
        BigBangTheory,
        HelpingHand,
        CosmicRedirection,
        TopDog,
        ExtendedRun,
        RideTheWave,
        YourHeadASplode,
        NumAccomplishments
    }

    /// <summary>
    /// The levels at which an accomplishment can be earned
    /// </summary>
    public enum AccomplishmentLevel
    {
        /// <summary>
        /// None is 0, so a default-initialized level means nothing has been earned.
        /// NumAccomplishmentLevels is 5 and includes None.
        /// </summary>
        None,
        Bronze,
        Silver,
        Gold,
        Platinum,
        NumAccomplishmentLevels
    }

    /// <summary>
    /// Represents the various possible values for a controller's input buttons
    /// </summary>
    public enum ControllerTextureID
    {
        /// <summary>
        /// NumControllerTextures is 16, one per button entry above it.
        /// </summary>
        A,
        B,
        X,
        Y,
        Start,
        Back,
        LeftTrigger,
        RightTrigger,
        LeftStick,
        RightStick,
        RightShoulder,
        LeftShoulder,
        DPadLeft,
        DPadRight,
        DPadUp,
        DPadDown,
        NumControllerTextures
    }

    /// <summary>
    /// The difficulty levels of the game
    /// </summary>
    public enum Difficulty
    {
        /// <summary>
        /// NumDifficulties is 4 and is not itself a selectable difficulty.
        /// </summary>
        Easy,
        Normal,
        Hard,
        Extreme,
        NumDifficulties
    }


    /// <summary>
    /// How this MenuItem should fade
    /// </summary>
    public enum FadeDirection
    {
        In,
        Out,
        None
    }

    /// <summary>
    /// Determines where the menu should align itself on the screen
    /// </summary>
    public enum RollingMenuAlignment
    {
        ScreenLeft,
        ScreenRight,
        PlacedLeft,
        PlacedRight
    }

    /// <summary>
    /// The edition of the program started on top of the game
    /// </summary>
    public enum IrisVersion
    {
        /// <summary>
        /// Stage is the only member, so it is also the default value 0.
        /// </summary>
        Stage
    }
}
