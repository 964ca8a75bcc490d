/*
 * Answers premium-option questions. An option is affordable when the data controller reports its
 * premium tier as available. A prior purchase is looked up by the option's ID in the current
 * chapter's book.
 */
using System;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovelClient.Data;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class PremiumOptionManager : IPremiumOptionChecker
    {
        private readonly DataController _dataController;
        private readonly Func<Chapter> _getCurrentChapter;

        
        public PremiumOptionManager(DataController dataController, Func<Chapter> getCurrentChapter)
        {
            _dataController = dataController;
            _getCurrentChapter = getCurrentChapter;
        }
        
        
        public bool CanAffordOption(IOption option)
        {
            return _dataController.IsTierAvailable(option.PremiumTier);
        }


        public bool HasAlreadyPurchased(IOption option)
        {
            // The chapter is fetched on each call, so the answer follows whichever chapter is
            // current at that moment; with no chapter the result is false.
            Chapter currentChapter = _getCurrentChapter.Invoke();
            return currentChapter != null && currentChapter.Book.IsPremiumOptionAlreadyPurchased(option.ID);
        }
    }
}
