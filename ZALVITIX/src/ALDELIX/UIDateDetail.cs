/*
 * Shows one collected postcard in a paged viewer. InitWindow takes a NotebookObject, applies the
 * font, wires the buttons and then starts two independent coroutines. One loads the postcard whose
 * file is named after the notebook object. The other loads every picture in the folder and keeps
 * only those recorded in the saved "notebook_date" JSON note. The page buttons stay hidden until
 * that filtered list exists, and paging, share and save all work from the shared index and the
 * texture currently on the image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using PELRIMEX.Adapter;
using System;

namespace ALDELIX{
		public class UIDateDetail : UIWindow
		{
				/// <summary>
				/// Textures whose exact names are keys in the "notebook_date" note, in the order
				/// StreamAssetsFile.GetPictures returns them; null until SetPictureList runs.
				/// </summary>
				List<Texture2D> dateSprites=null;
				NotebookObject notebookObject=null;
				/// <summary>
				/// Position in dateSprites of the postcard on screen; starts at 0 and is moved to
				/// the entry that matches the notebook object.
				/// </summary>
				int index;
				Image postcardImage;
				Button page_leftBtn;
				Button page_rightBtn;
				string spritesPath;
				/// <summary>
				/// arg must be a NotebookObject, since any other type makes the cast throw; its
				/// name later picks both the first image and the starting page.
				/// </summary>
				protected override void InitWindow(object arg=null){
						DebugUtil.Debug("date detail",true);
						SetFont();
						notebookObject=(NotebookObject)arg;
						InitBtn();
				}
				/// <summary>
				/// Fonts come from Resources when present, otherwise from an asset bundle, in which
				/// case they reach only the Text children present when the bundle callback fires.
				/// </summary>
				private void SetFont(){
						Font pageObj = Resources.Load<Font>("Fonts/optimized");
						if(pageObj==null){
								Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,"Fonts/optimized",(Bundle bundle)=>{
										pageObj=bundle.LoadAsset<Font>("optimized");
										Text[] texts=transform.GetComponentsInChildren<Text>();
										foreach(Text text in texts){
												text.font=pageObj;
										}
								});
						}else{
								Text[] texts=transform.GetComponentsInChildren<Text>();
								foreach(Text text in texts){
										text.font=pageObj;
								}
						}
				}

				private void InitBtn(){
						// Only share and save read this path, to build the image file location for
						// the platform call.
						spritesPath=Singleton<AssetBundleTool>.Instance.GetABPath+"Notebook/PostcardDetail/";
						// Each button is looked up by child path and gets a listener only if
						// found; every listener funnels into BtnOnClick with its own tag.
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
						Button save=this.GetComponentByPath<Button>("RightBtnList/SaveRead");
						if(save!=null)
								save.onClick.AddListener(()=>{
												BtnOnClick(BtnTag.BTN_RIGHT_SAVE);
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

						postcardImage=this.GetComponentByPath<Image>("PostcardDetailRead");

						LoadPostcardSprite();
				}

				private void LoadPostcardSprite(){
						// Page buttons are hidden before loading so they cannot be pressed while
						// dateSprites is still null; SetPictureList shows them again.
						SetPageActive(false);
						// The two coroutines can finish in either order: this one fills the page
						// list, the next one sets the first image.
						StartCoroutine(StreamAssetsFile.LoadWWWAllPicture("Notebook/PostcardDetail/",SetPictureList));
						string assetName=notebookObject.name+".png";
						StartCoroutine(StreamAssetsFile.GetPicture("Notebook/PostcardDetail/",assetName,SetPostcardSprite));
				}

				private void SetPictureList()
				{
						dateSprites = new List<Texture2D> ();
						List<Texture2D> pictures = StreamAssetsFile.GetPictures ();
						// The note stored by PlayerInfoController wins; PlayerPrefs is only a
						// fallback, and its "{}" default parses to an empty object that keeps no
						// pictures.
						object obj= COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable("notebook_date");
						string noteStr=null;
						if(obj==null)
								noteStr=PlayerPrefs.GetString("notebook_date","{}");
						else
								noteStr=(string)obj;
						SimpleJSON.JSONObject obj2 = SimpleJSON.JSONNode.Parse(noteStr).AsObject;
						foreach (Texture2D sprite in pictures) {
								// A texture is kept only if its full name is a key in the note,
								// e.g. a note {"a":1} keeps a texture named "a".
								if (obj2[sprite.name] != null) {
										dateSprites.Add (sprite);
										// Matching is by suffix, so several textures can match;
										// the last match in list order sets index.
										if(sprite.name.EndsWith(notebookObject.name))
												index=dateSprites.Count-1;
								}
						}
						// With a single postcard both checks succeed and both page buttons are
						// disabled.
						if(index==dateSprites.Count-1)
								page_rightBtn.interactable=false;
						if(index==0)
								page_leftBtn.interactable=false;
						SetPageActive(true);
				}
				private void SetPostcardSprite(Texture2D texture){
						// The sprite spans the whole texture with a centred pivot, so any texture
						// size works.
						postcardImage.sprite = Sprite.Create (texture, new Rect (0f, 0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
				}

				private void SetPageActive(bool bActive){
						page_rightBtn.gameObject.SetActive (bActive);
						page_leftBtn.gameObject.SetActive (bActive);
				}
				private void BtnOnClick(BtnTag btnTag){
						switch (btnTag) {
						case BtnTag.BTN_LEFT_RETURN:
								UIController.Instance.CloseCurrentWindow ();
								break;
						case BtnTag.BTN_PAGE_RIGHT:
								// index stays within 0..Count-1; a step shows the new texture,
								// re-enables the opposite button and disables this one on reaching
								// the end.
								if (index < dateSprites.Count - 1) {
										index++;
										SetPostcardSprite(dateSprites[index]);
										page_leftBtn.interactable = true;
										if (index == dateSprites.Count - 1) {
												page_rightBtn.interactable = false;
										}
								} else {
										page_rightBtn.interactable = false;
								}
								break;
						case BtnTag.BTN_PAGE_LEFT:
								if (index > 0) {
										index--;
										SetPostcardSprite(dateSprites[index]);
										page_rightBtn.interactable = true;
										if (index == 0)
												page_leftBtn.interactable = false;
								} else {
										page_leftBtn.interactable = false;
								}
								break;
						case BtnTag.BTN_RIGHT_SHARE:
								// Share reads from the "Share/" subfolder and save from the base
								// folder, both by the displayed texture's name, so they follow the
								// current page.
								DebugUtil.Info("date share:"+spritesPath+postcardImage.sprite.texture.name+".png",true);
								PlatformInterfaceProvider.Interface.ShareImage(spritesPath+"Share/"+postcardImage.sprite.texture.name+".png");
								break;
						case BtnTag.BTN_RIGHT_SAVE:
								DebugUtil.Info("date share:"+spritesPath+postcardImage.sprite.texture.name+".png",true);
								PlatformInterfaceProvider.Interface.SaveImage(spritesPath+postcardImage.sprite.texture.name+".png");
								break;
						default:
								break;
						}
				}
				/// <summary>
				/// Values only distinguish buttons inside this class; they are not persisted.
				/// </summary>
				enum BtnTag{
						BTN_LEFT_RETURN=1,
						BTN_RIGHT_SHARE=2,
						BTN_RIGHT_SAVE=3,
						BTN_PAGE_LEFT=4,
						BTN_PAGE_RIGHT=5
				}
		}

}
