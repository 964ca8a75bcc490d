/*
 * Records a first-time-user funnel of one-off application, loading and chapter milestones plus
 * in-game markers. Each event goes through AnalyticsUtils.FireUnique, so a tag is sent only while
 * its PlayerPrefs key does not yet exist. Chapter events are tracked only for a chapter that
 * belonged to the default book when its loading started. That chapter is kept in _chapter, and the
 * finished, started, completed and marker callbacks fire only while it matches, so
 * OnChapterLoadingStart must run first.
 */
using System;
using ZALVITIX.Core.Events;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovelClient.Data;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient
{
    public class FTUEAnalytics
    {
        private const string Prefix = "ftue";

        private class FTUEEvents
        {
            public const string ApplicationLoading = "application-loading";
            public const string BookLoadingStart = "book-loading-start";
            public const string BookLoadingFinished = "book-loading-finished";
            public const string ChapterStart = "chapter-start";
            public const string ChapterCompleted = "chapter-completed";
            public const string SocialLoginStart = "social-login-start";
            public const string SocialLoginFinished = "social-login-finished";
            public const string NextChapter = "start-next-chapter";
        }

        private Chapter _chapter;

        public void OnApplicationLoaded()
        {
            AnalyticsUtils.FireUnique(new StoreTrackingEvents.Funnel(Prefix, FTUEEvents.ApplicationLoading));
        }

        public void OnChapterLoadingStart(Chapter chapter)
        {
            // Loading a null chapter or one outside the default book clears the tracked chapter,
            // which stops all later chapter and marker events until a default-book chapter loads
            // again. Tags look like "ftue:S-2:3:book-loading-start" for story S, book 2, chapter
            // 3.
            if (chapter != null && chapter.Book.IsDefault)
            {
                _chapter = chapter;
                AnalyticsUtils.FireUnique(new StoreTrackingEvents.Funnel(Prefix, AnalyticsUtils.GetTag(chapter), FTUEEvents.BookLoadingStart));
            }
            else
            {
                _chapter = null;
            }
        }

        public void OnChapterLoadingFinished(Chapter chapter)
        {
            if (chapter != null && chapter == _chapter)
            {
                AnalyticsUtils.FireUnique(new StoreTrackingEvents.Funnel(Prefix, AnalyticsUtils.GetTag(chapter), FTUEEvents.BookLoadingFinished));
            }
        }

        public void OnChapterStarted(Chapter chapter)
        {
            if (chapter != null && chapter == _chapter)
            {
                AnalyticsUtils.FireUnique(new StoreTrackingEvents.Funnel(Prefix, AnalyticsUtils.GetTag(chapter), FTUEEvents.ChapterStart));
            }
        }

        public void OnChapterCompleted(Chapter chapter)
        {
            if (chapter != null && chapter == _chapter)
            {
                AnalyticsUtils.FireUnique(new StoreTrackingEvents.Funnel(Prefix, AnalyticsUtils.GetTag(chapter), FTUEEvents.ChapterCompleted));
            }
        }

        public void OnApplyFeedback(FeedbackEventData ev)
        {
            // Marker titles that start with FTUE in any letter case become step names. "FTUE First
            // Choice" gives the key "first choice", and CleanTag then turns "in-game-first choice"
            // into "in-game-first-choice".
            if (_chapter != null && ev.Marker.Title.StartsWith("FTUE", StringComparison.InvariantCultureIgnoreCase))
            {
                var key = ev.Marker.Title.Substring(4).ToLower().Trim();
                AnalyticsUtils.FireUnique(new StoreTrackingEvents.Funnel(Prefix, AnalyticsUtils.GetTag(_chapter), "in-game-" + key));
            }
        }

        public void OnPurchaseSucceeded(Offer offer)
        {
        }
    }
}
