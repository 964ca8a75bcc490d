/*
 * Fills a chapter-end popup from its properties and wires its two buttons. When the chapter has
 * been completed more than once, or is at or past the last planned chapter, the continue button is
 * hidden and the question is cut short; otherwise continue stays visible. Quit runs the caller's
 * optional callback, destroys any PELRIMEXClient object and starts loading the Loading scene
 * asynchronously. Continue only forwards to the caller's optional callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using ZALVITIX.GraphicNovel.BookStore;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ChapterEndPopupUI : ZALVITIX.Mobile.OverlayWindowBase<ChapterEndPopupProperties>
    {
        [SerializeField, Header("Labels")]
        private Text labelQuestion;

        [SerializeField, Header("Buttons")]
        private Button buttonQuit;
        [SerializeField]
        private Button buttonContinue;

        /// <summary>
        /// Format string whose {0} takes the chapter number; the clause after the full-width comma
        /// is the continue question, which is cut off when there is no next chapter to offer.
        /// </summary>
        readonly string DefaultString = "第{0}章已结束，是否继续阅读下一章？";

        public override string WindowID { get { return "Popups.ChapterEnd";}}
        public override bool CanUserDismiss { get{ return true; } }

        protected override void OnPropertiesUpdated()
        {
            Chapter chapter = this.WindowProperties.Chapter;
            labelQuestion.text = string.Format(DefaultString, chapter.Number);

            int hasEndingCount = chapter.Book.GetChapterCompletionCount(chapter.ID);
            Debug.LogFormat("ChapterPopup, id:{0}, nubmer:{1}, completionCount:{2}", chapter.ID, chapter.Number, hasEndingCount);

            // Example: chapter 10 of a book with 10 planned chapters, or any chapter with a
            // completion count of 2, takes this branch and offers only quit.
            if (hasEndingCount > 1 || chapter.Number >= chapter.Book.TotalPlannedChapters)
            {
                buttonContinue.gameObject.SetActive(false);
                labelQuestion.alignment = TextAnchor.UpperCenter;
                string labelText = labelQuestion.text;
                // Keeps only the text before the first full-width comma; if the comma is missing
                // or comes first, IndexOf gives -1 or 0 and the full text stays.
                int splitIndex = labelText.IndexOf('，');
                if (splitIndex > 0)
                {
                    labelQuestion.text = labelText.Substring(0, splitIndex);
                }  
            }
            else 
            {
                buttonContinue.gameObject.SetActive(true);
                labelQuestion.alignment = TextAnchor.UpperLeft;
            }  

            // Clearing first keeps one handler per button if this method runs again for new
            // properties; otherwise each run would add another and one click would call the
            // handler several times.
            buttonQuit.onClick.RemoveAllListeners();
            buttonContinue.onClick.RemoveAllListeners();
            buttonQuit.onClick.AddListener(OnClickQuitButton);
            buttonContinue.onClick.AddListener(OnClickContinueButton);
        }
        
        private void OnClickQuitButton()
        {
            if (this.WindowProperties.OnClickQuitButton != null)
            {
                this.WindowProperties.OnClickQuitButton();
            }

            //如果IDSClient存在，说明已经加载过书籍，在回主页
            Debug.Log("[AppBarUIController] StartLoadingScence 1.0");
            // Any object named PELRIMEXClient is destroyed before the scene load so it does not carry
            // over into the loaded scene.
            if (GameObject.Find("PELRIMEXClient"))
                GameObject.Destroy(GameObject.Find("PELRIMEXClient").gameObject);

            AsyncOperation async =null;
            
            // Declared as null first so the lambda below can refer to itself and unsubscribe,
            // which makes the handler run for a single scene load only.
            UnityAction<Scene, LoadSceneMode> onSceneLoadedAction = null; // 初始化为 null

            onSceneLoadedAction = (scene, mode) =>
            {
                // async is read when the callback runs, after LoadSceneAsync below has assigned
                // it.
                Debug.Log("async  Main" + async.isDone);
                SceneManager.sceneLoaded -= onSceneLoadedAction;
            };

            // 添加监听
            SceneManager.sceneLoaded += onSceneLoadedAction;
            async = SceneManager.LoadSceneAsync("Loading");
        }

        private void OnClickContinueButton()
        {
            if (this.WindowProperties.OnClickContinueButton != null)
            {
                this.WindowProperties.OnClickContinueButton();
            }
        }   
    }
}
