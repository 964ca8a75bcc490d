/*
 * Builds a top-up panel from four fixed entries. InitWindow first fills reCoinList, then makes the
 * root Button close the current window. It wires each button under bg/item to raise
 * EventTypeReCoin with the coinValue and diamondValue of the entry at that child's position.
 * Listeners elsewhere decide what the pair does.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIReCoinWindow : UIWindow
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
                // Copies the loop counter so each click handler keeps its own child index;
                // capturing i directly would leave every handler reading the final value,
                // childCount.
                int index = i;
                 var btnReCoin = trItemChild.GetComponent<Button>();
                if(btnReCoin != null)
                {
                    btnReCoin.onClick.AddListener(() => { 
                        Singleton<EventDispatcher>.Instance.TriggerEvent(new EventArgsTwo<int, int>(EnumEventType.EventTypeReCoin,this.reCoinList[index].coinValue, this.reCoinList[index].diamondValue)); 
                        });
                }
            }
        }

        private void InitData()
        {
            // Entry order must match child order under bg/item, so child 2 sends the values of r3;
            // bg/item needs at most four button children for every click to find an entry.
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
