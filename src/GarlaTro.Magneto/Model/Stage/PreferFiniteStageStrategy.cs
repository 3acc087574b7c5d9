/*
 * Orders stage descriptors for the stage repository: first by stage type, then time stamp, then
 * message, then identity hash. Compare negates the whole chain, so a higher stage type value and a
 * later time stamp sort first.
 */
using System;
using System.Runtime.CompilerServices;

using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.Model.Stage
{
    internal sealed class PreferFiniteStageStrategy : IStageStrategy
    {
        public int Compare(IStageDescriptor left, IStageDescriptor right)
        {
            // Negation reverses the order: if Direct gives 1 for (a, b), Compare gives -1 and a
            // sorts before b.
            return - Direct(left, right);
        }

        private static int Direct(IStageDescriptor left, IStageDescriptor right)
        {
            var stageComparison = CompareStage(left.Stage.Type, right.Stage.Type);
            switch (stageComparison)
            {
                case 0:
                    // Compare by time stamp and stage itself if time stamps are equal
                    var timeStampComparison = left.TimeStamp.CompareTo(right.TimeStamp);
                    return timeStampComparison != 0 ? timeStampComparison : CoverEqual(left, right);
                case 1:
                    return 1;
                default:
                    return - 1;
            }
        }

        /// <summary>
        /// Subtracts the enum's underlying integers, so types 2 and 1 give 1 and equal types give
        /// 0.
        /// </summary>
        private static int CompareStage(StageType left, StageType type)
        {
            return (int)left - (int)type;
        }

        /// <summary>
        /// Reached only when stage types and time stamps are both equal.
        /// </summary>
        private static int CoverEqual(IStageDescriptor left, IStageDescriptor right)
        {
            var messageComparison = left.Stage.Message.CompareTo(right.Stage.Message);
            // Identical messages fall back to object identity so distinct descriptors stay distinct.
            return messageComparison != 0
                ? messageComparison
                : RuntimeHelpers.GetHashCode(left).CompareTo(RuntimeHelpers.GetHashCode(right));
        }
    }
}
