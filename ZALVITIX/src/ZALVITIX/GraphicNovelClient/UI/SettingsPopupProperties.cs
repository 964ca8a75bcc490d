/*
 * Bundles the texts, social login rows and click callbacks for a settings popup: headline and
 * subtitle pairs for notifications and audio, enabled and disabled button labels, help, terms and
 * privacy buttons with their handlers, and a callback that takes a bool. The class only holds
 * values, and nothing here validates or fills them.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Mobile;
namespace ZALVITIX.GraphicNovelClient.UI
{
    public class SettingsPopupProperties : IWindowProperties
    {
        public string EnabledButtonText { get; set; }
        public string DisabledButtonText { get; set; }
        public string NotificationHeadline { get; set; }
        public string NotificationSubtitle { get; set; }
        public string AudioHeadline { get; set; }
        public string AudioSubtitle { get; set; }
        public string SocialLoginHeadline { get; set; }
        public List<SocialLoginSettingsEntry> SocialLoginSettings { get; set; }
        public string HelpSupportHeadline { get; set; }
        public string HelpButtonLabel { get; set; }
        public string TermsButtonLabel { get; set; }
        public string PrivacyButtonLabel { get; set; }
        public Action OnHelpButtonClicked { get; set; }
        public Action OnTermsButtonClicked { get; set; }
        public Action OnPrivacyButtonClicked { get; set; }
        public Action<bool> OnCanvasButtonClickSound { get; set; }
    }
}
