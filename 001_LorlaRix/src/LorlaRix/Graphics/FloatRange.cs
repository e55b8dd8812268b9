/*
 * A min/max pair of floats whose setters keep Min no greater than Max, used to clamp values and to
 * pick random values between the bounds. A value that would cross the other bound is pinned to it.
 * When the static ms_bIgnoreBounds flag is set, both setters store values unchanged for every
 * instance at once.
 */
namespace LorlaRix.Graphics
{
    public struct FloatRange
    {
        public static bool ms_bIgnoreBounds = false;
        private float mMin;
        private float mMax;
        public float Min
        {
            get { return mMin; }
            set
            {
                if (FloatRange.ms_bIgnoreBounds)
                {
                    mMin = value;
                    return;
                }
                if (value <= Max)
                {
                    mMin = value;
                    return;
                }
                mMin = Max;
            }
        }
        public float Max
        {
            get { return mMax; }
            set
            {
                if (FloatRange.ms_bIgnoreBounds)
                {
                    mMax = value;
                    return;
                }
                if (value >= Min)
                {
                    mMax = value;
                    return;
                }
                mMax = Min;
            }
        }

        /// <summary>
        /// Both fields start at the widest range so the Min setter always accepts min, and Max is
        /// then checked against it. For example, (5, 2) gives Min 5 and Max 5.
        /// </summary>
        public FloatRange(float min, float max)
        {
            mMin = float.MinValue;
            mMax = float.MaxValue;
            Min = min;
            Max = max;
        }

        public float ConstrainValue(float value)
        {
            if (value < Min)
                return Min;
            if (value > Max)
                return Max;
            return value;
        }

        public float RandomValueInRange()
        {
            return UtilityFunctions.GenerateRandomBetween(Min, Max);
        }

        public void Set(float fMin, float fMax)
        {
            mMin = float.MinValue;
            mMax = float.MaxValue;
            Min = fMin;
            Max = fMax;
        }
    }
}
