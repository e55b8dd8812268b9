namespace LorlaRix.Utility_Classes
{
    /// <summary>
    /// How a ValueCurve gets values between its keys
    /// </summary>
    public enum CurveBehavior
    {
        /// <summary>
        /// Lerp is the zero member, so it is the default for an unset field.
        /// </summary>
        Lerp,
        Step
    }
}
