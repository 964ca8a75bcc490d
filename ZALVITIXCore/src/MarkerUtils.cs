/*
 * Helpers for merging marker collections and for copying a value from one marker to another with
 * the same ID and value type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.Core
{
    public static class MarkerUtils
    {
        /// <summary>
        /// Combines two lists of markers into one list with the following rules:
        /// - The union of two lists is returned
        /// - For markers that are contained in both lists, the value of 'copyValuesFrom' is copied to 'copyValuesTo'
        /// </summary>
        /// <returns>List of combined markers</returns>
        public static IEnumerable<IMarker> CombineMarkersUnion(IEnumerable<IMarker> copyValuesFrom, IEnumerable<IMarker> copyValuesTo)
        {
            var result = new HashSet<IMarker>();
            result.AddRange(copyValuesTo);

            // A matching marker updates the copyValuesTo instance in place and that instance stays
            // in the result, while an unmatched copyValuesFrom marker is added. For example, to
            // {A=1} and from {A=5, B=2} give A, now 5, plus B.
            foreach (var m in copyValuesFrom)
            {
                // Each ID lookup scans the whole set, so the merge does a linear search per source
                // marker.
                if (Contains(result, m.ID))
                {
                    var existingMarkerInOutput = Get(result, m.ID);
                    CopyMarkerValue(m, existingMarkerInOutput);
                }
                else
                {
                    result.Add(m);
                }
            }

            return result;
        }

        public static void CopyMarkerValue(IMarker from, IMarker to)
        {
            // Only bool, int and string markers are handled; a source with any other value type is
            // ignored.
            if (from is IMarker<bool>)
            {
                MarkerUtils.CopyMarkerValue<bool>(from as IMarker<bool>, to as IMarker<bool>);
            }
            else if (from is IMarker<int>)
            {
                MarkerUtils.CopyMarkerValue<int>(from as IMarker<int>, to as IMarker<int>);
            }
            else if (from is IMarker<string>)
            {
                MarkerUtils.CopyMarkerValue<string>(from as IMarker<string>, to as IMarker<string>);
            }
        }

        private static void CopyMarkerValue<T>(IMarker<T> from, IMarker<T> to)
        {
            // A destination of another value type casts to null, and the IDs must match, so any
            // mismatch is skipped without notice.
            var sourceAndDestinationAreValid = from != null && to != null && from.ID == to.ID;
            if (!sourceAndDestinationAreValid)
            {
                return;
            }

            // Assigns through the destination's setter, so an Attribute clamps the value and
            // ValueChanged may fire. For example, copying 15 into an Attribute with range 0 to 10
            // stores 10.
            to.Value = from.Value;
        }

        private static bool Contains(IEnumerable<IMarker> markers, string markerID)
        {
            return markers.Any(m => m.ID == markerID);
        }

        private static IMarker Get(IEnumerable<IMarker> markers, string markerID)
        {
            return markers.FirstOrDefault(m => m.ID == markerID);
        }
    }
}
