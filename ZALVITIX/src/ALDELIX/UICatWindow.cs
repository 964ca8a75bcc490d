/*
 * When the window opens, a Button on its own root closes it, the description shows a fixed coin
 * count, and a coin event is raised carrying that count.
 */
using UnityEngine.UI;

namespace ALDELIX
{
    public class UICatWindow : UIWindow
    {

        protected override void InitWindow(object arg = null)
        {
            Button closeBtn = transform.GetComponent<Button>();

            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(OnCloseBtn);
            }
            // This one value feeds both the text and the event, so changing it here keeps the two
            // in step.
            int iCoinNum = 5;
            Text catText = this.GetComponentByPath<Text>("bg/Desc");
            catText.text = "　　小白出门了，给你刁来了" + iCoinNum + "个金币奥>W<~~~";
            Singleton<EventDispatcher>.Instance.TriggerEvent(new EventArgsTwo<int,int>(EnumEventType.EventTypeReCoin, iCoinNum,0)); //通知主界面加金币
        }

        private void OnCloseBtn()
        {
            UIController.Instance.CloseCurrentWindow();
        }
    }
}
