/*
 * Pairs an accomplishment ID with its level in one value type, with both fields set together by
 * the two-argument constructor.
 */
namespace Gravity
{
    public struct AccomplishmentQueuePair
    {
        public AccomplishmentID accomplishmentID;
        public AccomplishmentLevel accomplishmentLevel;

        public AccomplishmentQueuePair(AccomplishmentID accompID, AccomplishmentLevel accompLevel)
        {
            accomplishmentID = accompID;
            accomplishmentLevel = accompLevel;
        }
    }
}
