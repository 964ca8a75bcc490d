/*
 * Guards a native back action behind a second button. A tap on backBtn reveals returnBtn for five
 * seconds; Update counts the time down and hides it again. Tapping returnBtn calls GameManager's
 * BackNative. Start looks up both buttons by child path, with returnBtn a child of backBtn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    /// <summary>
    /// 原生返回界面脚本
    /// </summary>
    public class UIBackNative : MonoBehaviour
    {
        /// <summary>
        /// 返回按钮组件
        /// </summary>
        private Button backBtn;
        /// <summary>
        /// 动画返回按钮组件
        /// </summary>
        private Button returnBtn;
        /// <summary>
        /// 倒计时
        /// </summary>
        private float _time = 5;

        private void Start()
        {
            backBtn = this.GetComponentByPath<Button>("backBtn");
            if (backBtn != null)
            {
                backBtn.onClick.AddListener(OnBackBtn);
            }
            returnBtn = this.GetComponentByPath<Button>("backBtn/returnBtn");
            if (returnBtn != null)
            {
                returnBtn.onClick.AddListener(OnReturnBtn);
            }
        }
        private void Update()
        {
            // Because _time starts at 5, returnBtn is also hidden five seconds after the script
            // starts, with no tap needed.
            if (_time > 0)
            {
                _time -= Time.deltaTime;
                if (_time <= 0)
                {
                    returnBtn.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 添加点击事件
        /// </summary>
        private void OnBackBtn()
        {
            // A tap while returnBtn is visible does nothing, so it does not extend the countdown.
            if (!returnBtn.gameObject.activeSelf) 
            {
                returnBtn.gameObject.SetActive(true);
                _time = 5;
            }
        }

        /// <summary>
        /// 添加点击事件
        /// </summary>
        private void OnReturnBtn()
        {
            GameManager.getInstance().BackNative();
        }
    }
}
