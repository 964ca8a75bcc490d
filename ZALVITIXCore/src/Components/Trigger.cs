/*
 * Trigger whose condition and feedback are produced lazily by factory delegates.
 * ResolveDependencies calls both factories once and caches the results. Before that, IsAvailable
 * reports true and Invoke raises OnTriggered without applying any feedback.
 */
using ZALVITIX.Core.Components;
using System;

namespace ZALVITIX.Core.Components
{
    public class Trigger : ITrigger
    {
        protected ICondition _condition;
        protected IFeedback _feedback;

        private readonly Func<ICondition> _getCondition;
        private readonly Func<IFeedback> _getFeedback;

        public string ID { get; protected set; }

        /// <summary>
        /// A null condition, whether unresolved or returned as null by its factory, counts as met.
        /// </summary>
        public bool IsAvailable { get { return _condition != null ? _condition.IsMet() : true; } }
        public bool IsEnd { get; private set; }
        public bool HasResolvedDependencies { get; private set; }

        public event Action<ITrigger> OnTriggered;

        public Trigger(string id, bool isEnd, Func<ICondition> getCondition, Func<IFeedback> getFeedback)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            ID = id;
            IsEnd = isEnd;
            _getCondition = getCondition;
            _getFeedback = getFeedback;
        }

        protected void FireOnTriggered()
        {
            if (OnTriggered != null) {
                OnTriggered(this);
            }
        }

        /// <summary>
        /// Invoke does not check IsAvailable; callers decide whether the condition holds before
        /// calling it.
        /// </summary>
        public void Invoke()
        {
            if (_feedback != null)
            {
                _feedback.Apply();
            }

            FireOnTriggered();
        }

        public void ResolveDependencies()
        {
            // This guard makes the factories run at most once, however often this method is
            // called.
            if (HasResolvedDependencies)
            {
                return;
            }

            _condition = _getCondition();
            _feedback = _getFeedback();
            HasResolvedDependencies = true;
        }
    }
}
