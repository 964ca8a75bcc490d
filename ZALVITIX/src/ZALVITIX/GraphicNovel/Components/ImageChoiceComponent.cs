/*
 * Presents a choice whose options are expected to be images, with a question text fetched through
 * a callback each time it is read. Initialization loads each image option's assets through the
 * shared asset source.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using RSG;

namespace ZALVITIX.GraphicNovel.Components
{
    public class ImageChoiceComponent : BaseChoiceComponent, IAssetDependentInitializable
    {
        private Func<string> _getLocalizedQuestionText;

        public ImageChoiceComponent(string id, Func<string> getLocalizedQuestionText, IEnumerable<IOption> options, IPremiumOptionChecker premiumOptionChecker = null)
            : base(id, options, premiumOptionChecker)
        {
            _getLocalizedQuestionText = getLocalizedQuestionText;
        }

        public string QuestionText
        {
            get
            {
                // The question callback is optional; with no callback the question is an empty
                // string rather than an exception.
                if( _getLocalizedQuestionText != null )
                {
                    return _getLocalizedQuestionText();
                }
                return string.Empty;
            }
        }

        public IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            List<Func<IPromise>> loadTasks = new List<Func<IPromise>>();

            foreach(var option in Options)
            {
                if( option is IImageOption )
                {
                    var imageOption = option as IImageOption;
                    // Wrapping the call in a function defers loading until the sequence reaches
                    // it; imageOption is declared inside the loop, so each closure keeps its own
                    // option.
                    loadTasks.Add( () => imageOption.InitializeAsync(assetInstanceSource) );
                }
                else
                {
                    // Non-image options are logged and skipped, so the remaining image options
                    // still load.
                    UnityEngine.Debug.LogError(GetType() + " requires options of type " + typeof(IImageOption));
                }
            }

            return Promise.Sequence(loadTasks);
        }
    }
}
