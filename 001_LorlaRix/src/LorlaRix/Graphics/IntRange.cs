/*
 * An integer min/max pair with the same pinning rules as FloatRange: a Min above Max is stored as
 * Max and a Max below Min as Min. The static ms_bIgnoreBounds flag turns this off for every
 * instance at once.
 */
namespace LorlaRix.Graphics
{
    public struct IntRange
    {
        public static bool ms_bIgnoreBounds = false;
        private int mMin;
        private int mMax;
        public int Min
        {
            get { return mMin; }
            set
            {
                if (IntRange.ms_bIgnoreBounds)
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
        public int Max
        {
            get { return mMax; }
            set
            {
                if (IntRange.ms_bIgnoreBounds)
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
        /// Starting from int.MinValue and int.MaxValue lets min always stick, so new IntRange(10,
        /// 3) ends as 10 to 10.
        /// </summary>
        public IntRange(int min, int max)
        {
            mMin = int.MinValue;
            mMax = int.MaxValue;
            Min = min;
            Max = max;
        }

        public float ConstrainValue(int value)
        {
            if (value < Min)
                return Min;
            if (value > Max)
                return Max;
            return value;
        }

        public int RandomValueInRange()
        {
            // The cast to int drops any fractional part of the returned value.
            return (int) UtilityFunctions.GenerateRandomBetween(Min, Max);
        }
    }
}
