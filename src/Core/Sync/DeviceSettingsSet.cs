/*
 * Holds one set of parsed device settings and gives it value equality. Equals compares all six
 * properties, GetHashCode folds the same six fields together, and the == and != operators route
 * through static object.Equals, which handles nulls and then calls the override. Because every
 * property has a public setter, an instance's hash changes when it is edited, so it should not be
 * mutated while stored as a key in a hashed collection.
 */
namespace WelroLio.Capsure.Core.Sync
{
    public class DeviceSettingsSet
    {
        public double MatchPerformanceTolerance { get; set; }
        public string PriorityFandeckId { get; set; }
        public double PriorityFandeckOffset { get; set; }
        public int DeltaEWeightFactorL { get; set; }
        public int DeltaEWeightFactorC { get; set; }
        public int DeltaEWeightFactorH { get; set; }

        public override string ToString()
        {
            return string.Format("MatchPerformanceTolerance: {0}, PriorityFandeckId: {1}, PriorityFandeckOffset: {2}, DeltaEWeightFactorL: {3}, DeltaEWeightFactorC: {4}, DeltaEWeightFactorH: {5}", MatchPerformanceTolerance, PriorityFandeckId, PriorityFandeckOffset, DeltaEWeightFactorL, DeltaEWeightFactorC, DeltaEWeightFactorH);
        }

        public bool Equals(DeviceSettingsSet other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Doubles are compared exactly with ==, so tolerances that differ only in the last bit
            // are unequal. The id is compared with static object.Equals, so two null ids count as
            // equal.
            return other.MatchPerformanceTolerance == MatchPerformanceTolerance && Equals(other.PriorityFandeckId, PriorityFandeckId) && other.PriorityFandeckOffset == PriorityFandeckOffset && other.DeltaEWeightFactorL == DeltaEWeightFactorL && other.DeltaEWeightFactorC == DeltaEWeightFactorC && other.DeltaEWeightFactorH == DeltaEWeightFactorH;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check means an instance of a subclass never equals a
            // DeviceSettingsSet, even when all six values match.
            if (obj.GetType() != typeof(DeviceSettingsSet))
            {
                return false;
            }
            return Equals((DeviceSettingsSet)obj);
        }

        public override int GetHashCode()
        {
            // The unchecked block lets the repeated multiplication by 397 wrap on overflow instead
            // of throwing, and a null PriorityFandeckId contributes 0.
            unchecked
            {
                var result = MatchPerformanceTolerance.GetHashCode();
                result = (result * 397) ^ (PriorityFandeckId != null ? PriorityFandeckId.GetHashCode() : 0);
                result = (result * 397) ^ PriorityFandeckOffset.GetHashCode();
                result = (result * 397) ^ DeltaEWeightFactorL;
                result = (result * 397) ^ DeltaEWeightFactorC;
                result = (result * 397) ^ DeltaEWeightFactorH;
                return result;
            }
        }

        public static bool operator ==(DeviceSettingsSet left, DeviceSettingsSet right)
        {
            // With two arguments inside a static method, Equals resolves to object.Equals, so it
            // does not call this operator again. Two nulls are equal and one null is unequal.
            return Equals(left, right);
        }

        public static bool operator !=(DeviceSettingsSet left, DeviceSettingsSet right)
        {
            return !Equals(left, right);
        }
    }
}
