/*
 * Switches the displayed location between two graphic novel locations. StartTransitionAsync checks
 * that the end is a graphic novel location, clears IsActive on the start and sets it on the end,
 * and registers the transition as a user of both usage trackers. It then hands the visual work to
 * the subclass's PerformTransitionAsync and finishes with OnEndTransition. InterruptTransition
 * skips the animation by hiding the start and showing the end at once, then runs the same
 * OnEndTransition bookkeeping.
 */
using System;
using ZALVITIX.Core.Assets;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public abstract class BaseGraphicNovelLocationTransition : ILocationTransition
    {
        public ILocationAssetInstance StartLocation { get; set; }
        public ILocationAssetInstance EndLocation { get; set; }

        public IPromise StartTransitionAsync()
        {
            IGraphicNovelLocation endGraphicNovelLocation = (EndLocation as IGraphicNovelLocation);

            // A missing or non-graphic-novel end rejects before any flag or tracker is touched,
            // while a null start is allowed and simply skipped below.
            if (endGraphicNovelLocation == null)
            {
                return Promise.Rejected(new Exception($"{GetType()} unable to start transition: null or invalid end location: {EndLocation}"));
            }

            IGraphicNovelLocation startGraphicNovelLocation = (StartLocation as IGraphicNovelLocation);

            if (startGraphicNovelLocation != null)
            {
                startGraphicNovelLocation.IsActive = false;
                startGraphicNovelLocation.UsageTracker.AddUser(this);
            }

            endGraphicNovelLocation.IsActive = true;
            endGraphicNovelLocation.UsageTracker.AddUser(this);

            // OnEndTransition runs only if the subclass promise resolves; a rejection skips it and
            // is passed on to the caller.
            return PerformTransitionAsync(startGraphicNovelLocation, endGraphicNovelLocation)
                .Then(() => OnEndTransition(startGraphicNovelLocation, endGraphicNovelLocation));
        }

        /// <summary>
        /// endLocation is never null when this is called, but startLocation may be.
        /// </summary>
        protected abstract IPromise PerformTransitionAsync(IGraphicNovelLocation startLocation,
            IGraphicNovelLocation endLocation);

        public virtual void InterruptTransition()
        {
            IGraphicNovelLocation graphicNovelStart = StartLocation as IGraphicNovelLocation;
            if (graphicNovelStart != null)
            {
                graphicNovelStart.Hide();
            }

            IGraphicNovelLocation graphicNovelEnd = EndLocation as IGraphicNovelLocation;
            if (graphicNovelEnd != null)
            {
                graphicNovelEnd.Show();
            }

            Debug.Log("Interrupt location transition: " + this + ", start: " + graphicNovelStart + ", end: " + graphicNovelEnd);
            // Interrupting does not cancel a PerformTransitionAsync chain that is still running,
            // so if that chain later resolves, OnEndTransition runs a second time.
            OnEndTransition(graphicNovelStart, graphicNovelEnd);
        }

        protected virtual void OnEndTransition(IGraphicNovelLocation startLocation, IGraphicNovelLocation endLocation)
        {
            // When start and end are the same instance, or either is null, the trackers are left
            // unchanged.
            if (startLocation != null && endLocation != null && startLocation != endLocation)
            {
                startLocation.UsageTracker.RemoveUser(this);
                endLocation.UsageTracker.AddUser(this);
            }
        }
    }
}
