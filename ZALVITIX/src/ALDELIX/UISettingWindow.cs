/*
 * Fills the music and sound sliders from PlayerInfoController and writes each change straight
 * back; closing the window also calls RecordPlayerInfo. Every Text gets a font from Resources or,
 * failing that, from an asset bundle, and grows 10 units taller.
 */
using UnityEngine.UI;
using UnityEngine;

namespace ALDELIX
{
    public class UISettingWindow : UIWindow
    {

        protected override void InitWindow(object arg = null)
        {
            DebugUtil.Debug("setting");
            InitBtn();
        }


        private void InitBtn()
        {
            Slider music = this.GetComponentByPath<Slider>("Sliders/music/Slider");
            // The value is set before the listener is added, so this initial assignment does not
            // call SetMusicVolume.
            music.value = COMSingleton<PlayerInfoController>.Instance.GetMusicVolume();
            if (music != null)
            {
                music.onValueChanged.AddListener((float f) =>
                {
                    OnMusic(music);
                }
                    );
            }
          
            Slider sound = this.GetComponentByPath<Slider>("Sliders/sound/Slider");
            sound.value = COMSingleton<PlayerInfoController>.Instance.GetSoundVolume();
            if (sound != null)
            {
                sound.onValueChanged.AddListener((float f) =>
                {
                    OnSound(sound);
                }
                    );
            }

            Button closeBtn = this.GetComponentByPath<Button>("CloseBtn");
            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(OnCloseBtn);
            }
            
            
			Font pageObj = Resources.Load<Font>("Fonts/optimized");
			if (pageObj == null)
			{
				Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,"Fonts/optimized",(bundle) =>
				{
					pageObj = bundle.LoadAsset<Font>("optimized");
					Text[] texts = transform.GetComponentsInChildren<Text>();
					for (int i =0;i< texts.Length;i++)
					{
						texts[i].font = pageObj;
						// sizeDelta is added to, not set, so each Text ends up 10 units taller
						// than its prefab height, e.g. 30 becomes 40.
						texts[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10);
					}
				});
			}
			else
			{

				
				Text[] texts = transform.GetComponentsInChildren<Text>();
				for (int i =0;i< texts.Length;i++)
				{
					texts[i].font = pageObj;
					texts[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10);
				}
			}
        }

        private void OnMusic(Slider slider)
        {
            // Runs on every slider move, so the volume is updated continuously while dragging.
            COMSingleton<PlayerInfoController>.Instance.SetMusicVolume(slider.value);
        }

        private void OnSound(Slider slider)
        {
            COMSingleton<PlayerInfoController>.Instance.SetSoundVolume(slider.value);
        }

        private void OnCloseBtn()
        {
            UIController.Instance.CloseCurrentWindow();
            // Slider changes reach PlayerInfoController as they happen; RecordPlayerInfo is called
            // once, here, after the window closes.
            COMSingleton<PlayerInfoController>.Instance.RecordPlayerInfo(null);
        }
    }
}
