/*
 * Shows collected music records in a paged viewer with playback. InitWindow takes a
 * NotebookObject, applies the font and wires the buttons. It then loads record sprites from
 * Resources or an asset bundle, keeps those whose number prefix is in the "notebook_music" note,
 * and picks the starting page. SetRecordSprite shows the image and title and loads the numbered
 * audio clip. Separately, a coroutine fills a share-picture list and then reveals the page
 * buttons. The shared index drives display, audio naming and sharing, and the play button toggles
 * playback against the background music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using PELRIMEX.Adapter;
using System;
using Newtonsoft.Json;

namespace ALDELIX{

		public class UIMusicDetail : UIWindow
		{
				/// <summary>
				/// musicSprites and musicShareSprites are both read at the same index, so sharing
				/// expects the two filtered lists to line up.
				/// </summary>
				List<Sprite> musicSprites=null;
				List<Texture2D> musicShareSprites=null;
				List<AudioClip> musicAudios=null;
				NotebookObject notebookObject=null;
				/// <summary>
				/// Stays -1 until a record sprite's name ends with the notebook object's name.
				/// </summary>
				int index=-1;
				/// <summary>
				/// Clip for the record on screen; a playing clip is stopped before switching pages
				/// and on return.
				/// </summary>
				AudioClip currentAudio=null;
				Image musicImage;
				Text musicText;
				Button page_leftBtn;
				Button page_rightBtn;
				Slider audioSlider;
				Text audioLength;
				Button music_playBtn;
				/// <summary>
				/// Play and pause icons come from the inspector and are swapped on the play button.
				/// </summary>
				[SerializeField]
				protected Sprite play_sprite;
				[SerializeField]
				protected Sprite pause_sprite;
				string spritesPath;
				protected override void InitWindow(object arg=null){
						DebugUtil.Debug("music detail",true);
						SetFont();
						notebookObject=(NotebookObject)arg;
						InitBtn();
				}
				private void SetFont(){
						// Same font lookup as the other windows: Resources first, asset bundle
						// otherwise, and each Text is made 10 units taller.
						Font pageObj = Resources.Load<Font>("Fonts/optimized");
						if(pageObj==null){
								Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,"Fonts/optimized",(Bundle bundle)=>{
										pageObj=bundle.LoadAsset<Font>("optimized");
										Text[] texts=transform.GetComponentsInChildren<Text>();
										foreach(Text text in texts){
												text.font=pageObj;
												text.GetComponent<RectTransform>().sizeDelta+=new Vector2(0,10);
										}
								});
						}else{
								Text[] texts=transform.GetComponentsInChildren<Text>();
								foreach(Text text in texts){
										text.font=pageObj;
										text.GetComponent<RectTransform>().sizeDelta+=new Vector2(0,10);
								}
						}
				}
				private void InitBtn(){
						spritesPath=Singleton<AssetBundleTool>.Instance.GetABPath+"Notebook/Record/";
						Button return_read=this.GetComponentByPath<Button>("LeftBtnList/ReturnRead");
						if(return_read!=null)
								return_read.onClick.AddListener(()=>{
												BtnOnClick(BtnTag.BTN_LEFT_RETURN);
										});
						Button share=this.GetComponentByPath<Button>("RightBtnList/ShareRead");
						if(share!=null)
								share.onClick.AddListener(()=>{
												BtnOnClick(BtnTag.BTN_RIGHT_SHARE);
										});
						page_rightBtn=this.GetComponentByPath<Button>("PageBtnList/RightRead");
						if(page_rightBtn!=null)
								page_rightBtn.onClick.AddListener(()=>{
												BtnOnClick(BtnTag.BTN_PAGE_RIGHT);
										});

						page_leftBtn=this.GetComponentByPath<Button>("PageBtnList/LeftRead");
						if(page_leftBtn!=null)
								page_leftBtn.onClick.AddListener(()=>{
												BtnOnClick(BtnTag.BTN_PAGE_LEFT);
										});
						music_playBtn=this.GetComponentByPath<Button>("MusicBtnList/PlayRead");
						if(music_playBtn!=null)
								music_playBtn.onClick.AddListener(()=>{
												BtnOnClick(BtnTag.BTN_MUSIC_PLAY);
										});
						audioSlider=this.GetComponentByPath<Slider>("MusicBtnList/SliderRead");
						audioLength=this.GetComponentByPath<Text>("MusicBtnList/ProcessTextRead");
						musicImage=this.GetComponentByPath<Image>("MusicBtnList/MusicImageRead");
						musicText=this.GetComponentByPath<Text>("MusicBtnList/MusicTextRead");

						LoadRecordSprite();
				}

				private void LoadRecordSprite(){
						// When sprites come from Resources the filtering and first display run
						// synchronously here, before the page buttons are hidden on the next line.
						setResourceList();
						SetPageActive(false);
						StartCoroutine(StreamAssetsFile.LoadWWWAllPicture("Notebook/Record/",setSharePictureList));
				}
				/// <summary>
				/// Formats seconds as zero-padded mm:ss; e.g. 125.7 gives m = 2, s = 5, "02:05",
				/// and minutes are not capped, so 600 gives "10:00".
				/// </summary>
				string TrasformToTime(float length){
						int time_m=Mathf.FloorToInt(length/60f);
						int time_s=Mathf.FloorToInt(length%60f);
						string time=time_m>=10?time_m+":":"0"+time_m+":";
						time+=time_s>=10?time_s+"":"0"+time_s;
						return time;
				}
				/// <summary>
				/// Takes the text before the first underscore, or the whole name, and subtracts 1;
				/// e.g. "3_x" gives 2, and non-numeric text makes int.Parse throw.
				/// </summary>
				int TrasformToCoordinate(string name){
						string carrier;
						if(name.Contains("_"))
								carrier=name.Split('_')[0];
						else
								carrier=name;
						int num=int.Parse(carrier)-1;
						return num;
				}
				private void setResourceList()
				{
						musicSprites=new List<Sprite>();
						musicAudios = new List<AudioClip> ();
						// LoadAll returns an empty array when nothing is found, which sends
						// loading to the asset bundle below.
						Sprite[] sprites=Resources.LoadAll<Sprite>("Textures/Notebook/Record");
						// The filtering is wrapped in an action so it runs the same way whether
						// sprites came from Resources at once or from the bundle later.
						UnityEngine.Events.UnityAction action = ()=>{
								List<Sprite> spritesTemp=new List<Sprite>(sprites);

								object obj= COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable("notebook_music");
								string noteStr=null;
								if(obj==null)
										noteStr=PlayerPrefs.GetString("notebook_music","{}");
								else
										noteStr=(string)obj;
								SimpleJSON.JSONObject obj2 = SimpleJSON.JSONNode.Parse(noteStr).AsObject;
								foreach (Sprite sprite in spritesTemp) {
										// Only the part before the first underscore is the key,
										// e.g. sprite "4_x" is kept if the note has key "4"; the
										// share list matches full names instead.
										if (obj2[sprite.name.Split('_')[0]] != null) {
												musicSprites.Add(sprite);
												// Suffix match; if several sprites match, the last
												// one sets index.
												if(sprite.name.EndsWith(notebookObject.name))
														index=musicSprites.Count-1;
										}
								}
								// With one matching record, both page buttons are disabled.
								if(index==musicSprites.Count-1)
										page_rightBtn.interactable=false;
								if(index==0)
										page_leftBtn.interactable=false;
								SetRecordSprite();
						};
						if(sprites==null||sprites.Length<=0){
								// The bundle path uses lowercase "record" while the Resources path
								// uses "Record".
								Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,"Textures/Notebook/record",(Bundle abundle)=>{
										sprites=abundle.LoadAllAssets<Sprite>();
										action();
								},null,true);
						}else{
								action();
						}

				}
				private void setResourceListDelay(){

				}

				/// <summary>
				/// Coroutine callback: keeps loaded pictures whose full name is a note key, then
				/// reveals the page buttons.
				/// </summary>
				private void setSharePictureList()
				{
						musicShareSprites = new List<Texture2D> ();
						List<Texture2D> pictures = StreamAssetsFile.GetPictures ();
						object obj= COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable("notebook_music");
						string noteStr=null;
						if(obj==null)
								noteStr=PlayerPrefs.GetString("notebook_music","{}");
						else
								noteStr=(string)obj;
						SimpleJSON.JSONObject obj2 = SimpleJSON.JSONNode.Parse(noteStr).AsObject;
						foreach (Texture2D sprite in pictures) {
								if (obj2[sprite.name] != null) {
										musicShareSprites.Add (sprite);
								}
						}
						SetPageActive(true);
				}
				private void SetRecordSprite(){
						// A clip still playing from the previous page is stopped and the button
						// shows play again.
						if(currentAudio!=null){
								AudioSource audioSource=COMSingleton<AudioSourceController>.Instance.GetAudioSourceByClip(currentAudio);
								if(audioSource!=null&&audioSource.isPlaying){
										audioSource.Stop();
										music_playBtn.image.sprite=play_sprite;
								}
						}
						Debug.Log ("count==="+musicSprites.Count);
						Debug.Log ("index========="+index);
						
						musicImage.sprite=musicSprites[index];
						// The title is the text after the first underscore, so record sprite names
						// need one.
						musicText.text=musicSprites[index].name.Split('_')[1];
						// The clip number is index + 2, zero-padded below 10; e.g. index 0 gives
						// "record_02", index 7 "record_09" and index 8 "record_10".
						string audioName=(index+2).ToString();
						if(index<8)
								audioName="0"+audioName;
						audioName="record_"+audioName;
						AudioClip clip=Resources.Load<AudioClip>("Audios/"+audioName);
						if(clip==null){
								// The bundle path is lowercased but the asset name is not; loading
								// is asynchronous, so currentAudio and the length text update
								// later, after the old clip's data is unloaded.
								Singleton<AssetBundleTool>.Instance.LoadAssetBundle(null,"Audios/"+audioName.ToLower(),(Bundle abundle)=>{
										Debug.Log("UIMusicDetail== audioName:"+audioName);
										clip=abundle.LoadAsset<AudioClip>(audioName);
										if(currentAudio!=null){
												currentAudio.UnloadAudioData();
										}
										currentAudio=clip;
										currentAudio.LoadAudioData();
										audioLength.text=TrasformToTime(currentAudio.length);
												
								},null,true);
						}else{
								currentAudio=clip;
								audioLength.text=TrasformToTime(currentAudio.length);
						}

				}
				private void SetPageActive(bool bActive){
						page_rightBtn.gameObject.SetActive (bActive);
						page_leftBtn.gameObject.SetActive (bActive);
				}
				private void BtnOnClick(BtnTag btnTag){
						switch (btnTag) {
						// Closing also stops the record and restarts the UI background music.
						case BtnTag.BTN_LEFT_RETURN:
								UIController.Instance.CloseCurrentWindow();
								COMSingleton<AudioSourceController>.Instance.StopAudio(currentAudio);
								COMSingleton<AudioSourceController>.Instance.PlayUIBgMusic();
								break;
						case BtnTag.BTN_PAGE_RIGHT:
								// Paging keeps index within 0..Count-1 and reloads image and
								// audio; buttons are enabled or disabled as in the date viewer.
								if (index < musicSprites.Count - 1) {
										index++;
										SetRecordSprite ();
										page_leftBtn.interactable = true;
										if (index == musicSprites.Count - 1) {
												page_rightBtn.interactable = false;
										}
								} else {
										page_rightBtn.interactable = false;
								}
								break;
						case BtnTag.BTN_PAGE_LEFT:
								if (index > 0) {
										index--;
										SetRecordSprite ();
										page_rightBtn.interactable = true;
										if (index == 0)
												page_leftBtn.interactable = false;
								} else {
										page_leftBtn.interactable = false;
								}
								break;
						case BtnTag.BTN_RIGHT_SHARE:
								// Sharing uses the share picture at the current index with a
								// ".jpg" extension under the Record path.
								DebugUtil.Info("music share:"+spritesPath+musicShareSprites[index].name+".jpg",true);
								PlatformInterfaceProvider.Interface.ShareImage(spritesPath+musicShareSprites[index].name+".jpg");
								break;
						case BtnTag.BTN_MUSIC_PLAY:
								// With no source yet, ReplaceAudio creates one and background
								// music stops; otherwise the press toggles: resuming stops
								// background music, pausing restarts it.
								AudioSource audioSource=COMSingleton<AudioSourceController>.Instance.GetAudioSourceByClip(currentAudio);
								if(audioSource==null){
										Debug.Log ("UIMusicDetail  audioSource11111:" + audioSource);
										COMSingleton<AudioSourceController>.Instance.ReplaceAudio(currentAudio,false,false);
										audioSource=COMSingleton<AudioSourceController>.Instance.GetAudioSourceByClip(currentAudio);
										Debug.Log ("UIMusicDetail  audioSource2222:" + audioSource);
										music_playBtn.image.sprite=pause_sprite;
										COMSingleton<AudioSourceController>.Instance.StopBgMusic();
										if(audioSource!=null)
												StartCoroutine(Timer(audioSource));
								}else{
										if (!audioSource.isPlaying) {
												audioSource.Play ();
												music_playBtn.image.sprite = pause_sprite;
												StartCoroutine (Timer (audioSource));
												COMSingleton<AudioSourceController>.Instance.StopBgMusic();
										} else {
												audioSource.Pause ();
												music_playBtn.image.sprite = play_sprite;
												COMSingleton<AudioSourceController>.Instance.PlayBgMusic();
										}
								}
								break;
						default:
								break;
						}
				}
				/// <summary>
				/// Updates the slider once per second until the source stops playing, whether
				/// paused or finished; e.g. 30 s into a 120 s clip gives 0.25.
				/// </summary>
				private IEnumerator Timer(AudioSource audioSource){
						while (audioSource.isPlaying) {
								yield return new WaitForSeconds (1);
								audioSlider.value=(float)audioSource.time/(float)audioSource.clip.length;
								// A value of exactly 0 puts the play icon back on the button.
								if (audioSlider.value == 0) {
										music_playBtn.image.sprite = play_sprite;
								}
								Debug.Log(string.Format("audioSlider.value !!! value=${0}",audioSlider.value));
						} 

				}
				/// <summary>
				/// Values only distinguish buttons inside this class and differ from the date
				/// viewer's numbering.
				/// </summary>
				enum BtnTag{
						BTN_LEFT_RETURN=1,
						BTN_RIGHT_SHARE=2,
						BTN_PAGE_LEFT=3,
						BTN_PAGE_RIGHT=4,
						BTN_MUSIC_PLAY=5
				}
		}
}
