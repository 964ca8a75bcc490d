/*
 * Page whose InitPage finds the child button at path "OpenUISample" and makes it open the UI main
 * page prefab through UIController.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
	public class MainPage : UIPage
	{
		protected override void InitPage(object args = null)
        {
			// 绑定一些UI事件，获取一些组件引用
			var btn = transform.GetComponentByPath<Button>("OpenUISample");
			// If no button exists at that path, nothing is wired.
			if (btn != null)
            {
                btn.onClick.AddListener(OpenUISample);
            }
        }

		private void Start()
        {
        }

        private void Update()
        {
			
        }

		// 测试打开一个UI
        private void OpenUISample()
        {
			UIController.Instance.OpenPage<UIMainPage>(PrefabPath.UI_Main_Page);
        }
    }
}
