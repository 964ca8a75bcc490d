/*
 * Builds the same four-entry panel as the coin window, but each button under bg/item raises
 * EventTypeReDiamond. InitWindow fills reCoinList before wiring buttons, because every click
 * handler reads the entry at its own child index. The root Button closes the current window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIReDiamondWindow : UIWindow
    {
        private List<ReCoinJson> reCoinList;
        protected override void InitWindow(object arg = null)
        {
            InitData();
            var btnClose = transform.GetComponent<Button>();
            if (btnClose != null)
            {
               // 关闭按钮事件
               btnClose.onClick.AddListener(OnCloseBtn);
            }
            Transform trItem = transform.Find("bg/item");
            

            for (int i = 0; i < trItem.childCount; i++)
            {
                Transform trItemChild = trItem.GetChild(i);
                // A per-iteration copy of the counter is needed because the lambda runs later;
                // with i itself, every button would read reCoinList[childCount].
                int index = i;
                 var btnReCoin = trItemChild.GetComponent<Button>();
                if(btnReCoin != null)
                {
                    btnReCoin.onClick.AddListener(() => { 
                        Singleton<EventDispatcher>.Instance.TriggerEvent(new EventArgsTwo<int, int>(EnumEventType.EventTypeReDiamond,this.reCoinList[index].coinValue, this.reCoinList[index].diamondValue)); 
                        });
                }
            }
        }

        private void InitData()
        {
            // Rebuilt on every InitWindow; position n here pairs with child n under bg/item, so
            // there must be no more button children than the four entries.
            this.reCoinList = new List<ReCoinJson>();

            ReCoinJson r1 = new ReCoinJson(1,10, 1);
            ReCoinJson r2 = new ReCoinJson(1,20, 2);
            ReCoinJson r3 = new ReCoinJson(1,30, 3);
            ReCoinJson r4 = new ReCoinJson(1,60, 6);

            this.reCoinList.Add(r1);
            this.reCoinList.Add(r2);
            this.reCoinList.Add(r3);
            this.reCoinList.Add(r4);
        }
        
        private void OnCloseBtn()
        {
            UIController.Instance.CloseCurrentWindow();
        }
    }
}
