/*
 * Shows a panel for a just-collected fragment and records the collection. Show stores the sprite
 * name as a key in a JSON note named after the message, writing it to both PlayerPrefs and
 * PlayerInfoController. It then fills the image and text, lights a colour marker by note type and
 * slides the panel into view. The panel is shown and hidden by shifting its local x by 1000, with
 * isHide treating x above 300 as off screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ALDELIX{
		public class UIFragment : MonoBehaviour {
				public Image fragmentImage;
				public Image fragmentImageGreen;
				public Image fragmentImageYellow;
				private Text fragmentContent;
				private Message message;
				// Use this for initialization
				void Start () {
						SetFont();

				}

			// Update is called once per frame
				void Update () {

				}
				/// <summary>
				/// Besides swapping the font, each Text is made 10 units taller; Start runs this
				/// once, so the growth happens once per panel.
				/// </summary>
				private void SetFont(){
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
				private void Show(Message msg) {
						Debug.Log(msg.name+":"+msg.content+":"+msg.sprite.name);
						FlashMenuOutButtonIfNecessary();
						message = msg;
						// The PlayerInfoController note takes priority, PlayerPrefs is the
						// fallback, and a missing or empty string starts a fresh object.
						object obj= COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable(message.name);
						string noteStr=null;
						if(obj==null)
								noteStr=PlayerPrefs.GetString (message.name);
						else
								noteStr=(string)obj;
						SimpleJSON.JSONObject obj2;
						if (string.IsNullOrEmpty (noteStr))
								obj2 = new SimpleJSON.JSONObject ();
						else
								obj2 = SimpleJSON.JSONNode.Parse (noteStr).AsObject;
						// The key is set to 1 and the same JSON is written to both stores so they
						// agree; collecting the same sprite again leaves a single key.
						obj2.Add (message.sprite.name, 1);
						PlayerPrefs.SetString (message.name, obj2.ToString());
						COMSingleton<PlayerInfoController>.Instance.SaveNoteVariable(message.name, obj2.ToString());
						// Both markers are cleared first, so only "notebook_date" shows yellow,
						// only "notebook_music" shows green, and other notes show neither.
						fragmentImageYellow.enabled=false;
						fragmentImageGreen.enabled=false;
						if(msg.name=="notebook_date")
								fragmentImageYellow.enabled=true;
						if(msg.name=="notebook_music")
								fragmentImageGreen.enabled=true;
						fragmentImage.sprite=message.sprite;
						fragmentContent = this.gameObject.GetComponentInChildren<Text>();
						fragmentContent.text = message.content;
						RectTransform rectTransform;
						// The panel moves only when hidden, so repeated calls do not push it
						// further; e.g. x = 800 counts as hidden and becomes -200.
						if(isHide()){
								rectTransform = this.gameObject.GetComponent<RectTransform>();
								rectTransform.localPosition = new UnityEngine.Vector3(rectTransform.localPosition.x - 1000, rectTransform.localPosition.y, rectTransform.localPosition.z);
						}
						// Lets the reader page re-check its right-side buttons now that a new
						// entry exists.
						UIReaderPage readerPage=UIController.Instance.CurrentPage as UIReaderPage;
						if(readerPage!=null){
								readerPage.CheckAndSetRightButtons();
						}
				}

				private void FlashMenuOutButtonIfNecessary()
				{
						string flashKey = "ALDELIX_FIRST_TIME_COLLECT_FLASH_RIGHT_ARROW";
						// The flag is set only when a reader page is current, so a collection made
						// elsewhere leaves the first-time flash pending.
						if (PlayerPrefs.GetInt(flashKey, 0) == 0) {

								UIReaderPage readerPage=UIController.Instance.CurrentPage as UIReaderPage;
								if (readerPage != null) {
										readerPage.DtMenuOut?.DOPlay();
										PlayerPrefs.SetInt(flashKey, 1);
								}
						}
				}

				private void Hide(){
						if(!isHide()){
								RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
								rectTransform.localPosition = new UnityEngine.Vector3(rectTransform.localPosition.x + 1000, rectTransform.localPosition.y, rectTransform.localPosition.z);
						}
				}
				private bool isHide(){
						RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
						// Any x above 300 counts as hidden, matching the 1000-unit shifts used by
						// Show and Hide.
						if(rectTransform.localPosition.x>300){
								return true;
						}
						return false;
				}
				private void setPictureList()
				{
						List<Texture2D> pictures = StreamAssetsFile.GetPictures ();
						// message.name is parsed as an index into the loaded pictures, so it must
						// be a whole number within range and Show must have set message first.
						fragmentImage.sprite = Sprite.Create (pictures[int.Parse(message.name)], new Rect (0f, 0f, pictures[int.Parse(message.name)].width, pictures[int.Parse(message.name)].height), new Vector2 (0.5f, 0.5f));
						if(isHide()){
								RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
								rectTransform.localPosition = new UnityEngine.Vector3(rectTransform.localPosition.x - 1000, rectTransform.localPosition.y, rectTransform.localPosition.z);
						}
				}

		}

}
