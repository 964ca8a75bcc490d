/*
 * Plays a frame-by-frame sprite animation on a UI Image. The first frame sits on this object's own
 * Image and the remaining frames cycle on the Image of child 0. Callers set ParentFolder, Folder,
 * FrameTime, Loop and CD, then call LoadSprite. LoadSprite builds a path under the root set in
 * Awake, loads a SpriteAtlas and sorts its frames by name suffix before handing them to SetSprite.
 * After a short Invoke delay, ShowImage makes both images visible and starts the PlayAnimation
 * coroutine. Disabling or destroying the component stops every coroutine on it, which ends
 * playback.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZaltaVik;
using ALDELIX;



namespace ALDELIX
{

    public class PhizAnimation : MonoBehaviour
    {
        protected string path;
        protected string parentFolder;
        protected string folder;
        protected float frameTime;
        protected bool loop;
        protected float cd;
        protected Sprite[] sprites;
        protected Image myImage;
        protected Image image;
        private string Path;
        /// <summary>
        /// Only set here, so LoadSprite always takes the asset bundle branch rather than
        /// Resources.Load.
        /// </summary>
        private bool foreUseBundle = true;

        void Awake()
        {
            // Root for every atlas path; it is set in Awake, so LoadSprite must not run before
            // Awake.
            path = "Textures/CharacterPhiz";
        }
        public float FrameTime
        {
            get
            {
                return frameTime;
            }
            set
            {
                frameTime = value;
            }
        }
        public bool Loop
        {
            get
            {
                return loop;
            }
            set
            {
                loop = value;
            }
        }
        public float CD
        {
            get
            {
                return cd;
            }
            set
            {
                cd = value;
            }
        }
        public string ParentFolder
        {
            get
            {
                return parentFolder;
            }
            set
            {
                parentFolder = value;
            }
        }
        public string Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
            }
        }

        private void SetTextureEnable(bool enable)
        {
            if (image != null)
            {
                // Alpha and the enabled flag change together, so a hidden image is both
                // transparent and skipped by rendering.
                image.color = enable ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
                image.enabled = enable;
            }

            if (myImage != null)
            {
                myImage.color = enable ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
                myImage.enabled = enable;
            }
        }

        public void LoadSprite()
        {
            if (image == null)
            {
                // Requires a child at index 0 with an Image; it is fetched once and cached for
                // later loads.
                var child = transform.GetChild(0);
                image = child.GetComponent<Image>();
            }

            if (myImage == null)
            {
                myImage = this.transform.GetComponent<Image>();
            }

            // Hides any frames from a previous load until the new atlas is ready and ShowImage
            // runs.
            SetTextureEnable(false);

            // Example: parentFolder "A" and folder "Smile" give
            // "Textures/CharacterPhiz/A/Smile/smile". An empty parentFolder gives
            // "Textures/CharacterPhiz/Smile/smile". parentFolder must not be null, because Length
            // is read.
            string pathName = string.Format("{0}/{1}/{2}", path, parentFolder, folder);
            if (parentFolder.Length <= 0)
            {
                pathName = string.Format("{0}/{1}", path, folder);
            }
            pathName += "/" + folder.ToLower();

            if (!foreUseBundle)
            {
                var uiSpriteAtals = Resources.Load<UnityEngine.U2D.SpriteAtlas>(pathName);
                if (uiSpriteAtals != null && uiSpriteAtals.spriteCount > 0)
                {
                    sprites = new Sprite[uiSpriteAtals.spriteCount];
                    uiSpriteAtals.GetSprites(sprites);
                    sprites = SpritesSort(sprites);
                    SetSprite();
                }
            }
            else
            {
                // The bundle path lowercases only the last segment and adds no extra folder, e.g.
                // "Textures/CharacterPhiz/A/smile". It is kept in Path, which LoadSprites logs.
                pathName = string.Format("{0}/{1}/{2}", path, parentFolder, folder.ToLower());
                if (parentFolder.Length <= 0)
                {
                    pathName = string.Format("{0}/{1}", path, folder.ToLower());
                }
                Path = pathName;
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, Path, (Bundle bundle) =>
                {
                    // Inside the loaded bundle, the atlas asset is looked up by folder in its
                    // original case, not lowercased.
                    var uiSpriteAtals = bundle.LoadAsset<UnityEngine.U2D.SpriteAtlas>(folder);
                    if (uiSpriteAtals != null && uiSpriteAtals.spriteCount > 0)
                    {
                        sprites = new Sprite[uiSpriteAtals.spriteCount];
                        uiSpriteAtals.GetSprites(sprites);
                        sprites = SpritesSort(sprites);
                        SetSprite();
                    }
                }, null, true);
            }
        }

        void Start()
        {

        }

        /// <summary>
        /// Loads a bundle with a fixed name from StreamingAssets via WWW and feeds it through the
        /// same sort and display steps.
        /// </summary>
        IEnumerator LoadSpritesTest()
        {
            myImage = this.transform.GetComponent<Image>();
            var child = transform.GetChild(0);
            image = child.GetComponent<Image>();
            Debug.LogError("PHIZ 1 bundle path:");

            WWW ab = new WWW("file://" + Application.streamingAssetsPath + "/aldelix_young_smile");
            yield return ab;

            var uiSpriteAtals = ab.assetBundle.LoadAsset<UnityEngine.U2D.SpriteAtlas>("aldelix_young_smile");
            Debug.LogError("PHIZ 2 bundle path:");
            if (uiSpriteAtals != null && uiSpriteAtals.spriteCount > 0)
            {
                sprites = new Sprite[uiSpriteAtals.spriteCount];
                uiSpriteAtals.GetSprites(sprites);
                sprites = SpritesSort(sprites);
                SetSprite();
                Debug.LogError("PHIZ 3 bundle path:");
            }

        }
        IEnumerator LoadSprites()
        {
            Debug.LogError("PHIZ bundle path:file://" + Application.streamingAssetsPath + "/Android/" + Path);
            WWW ab = new WWW("file://" + Application.streamingAssetsPath + "/Android/Textures/CharacterPhiz/ALDELIX/aldelix_c02_amazed");
            yield return ab;

            var uiSpriteAtals = ab.assetBundle.LoadAsset<UnityEngine.U2D.SpriteAtlas>("aldelix_c02_amazed");
            Debug.LogError("PHIZ 2 bundle path:");
            if (uiSpriteAtals != null && uiSpriteAtals.spriteCount > 0)
            {
                sprites = new Sprite[uiSpriteAtals.spriteCount];
                uiSpriteAtals.GetSprites(sprites);
                sprites = SpritesSort(sprites);
                SetSprite();
                Debug.LogError("PHIZ 3 bundle path:");
            }

        }

        /// <summary>
        /// 对拿到的图像进行排序
        /// </summary>
        /// <param name="_sprites">原Sprites数组</param>
        private Sprite[] SpritesSort(Sprite[] _sprites)
        {
            List<Sprite> list = new List<Sprite>();
            Sprite[] newSprites = new Sprite[_sprites.Length];
            for (int i = 0; i < _sprites.Length; i++)
            {
                list.Add(_sprites[i]);
            }
            list.Sort((a, b) =>
            {
                string astr = a.name.Replace("(Clone)", string.Empty);
                string bstr = b.name.Replace("(Clone)", string.Empty);
                // Frames are ordered by the last two characters of each name, parsed as an int
                // after "(Clone)" is removed. For example, "smile_03" gives 3 and sorts before
                // "smile_10", which gives 10. A name not ending in two digits makes int.Parse
                // throw.
                int result = int.Parse(astr.Substring(astr.Length - 2)).CompareTo(int.Parse(bstr.Substring(bstr.Length - 2)));
                return result;
            });

            return list.ToArray();
        }
        private void SetSprite()
        {
            if (sprites != null && sprites.Length > 0)
            {
                myImage.sprite = sprites[0];
                myImage.SetNativeSize();
                // Frame 0 stays on myImage as the base, and the child image starts at frame 1.
                image.sprite = sprites[1];
                image.SetNativeSize();
                // ShowImage is called by name through Invoke, so renaming that method stops the
                // animation from starting without any compile error.
                Invoke("ShowImage", 0.01f);
            }
        }

        private void ShowImage()
        {
            SetTextureEnable(true);
            // Stops any earlier PlayAnimation first, so a reload does not leave two loops writing
            // to the same image.
            StopAllCoroutines();
            StartCoroutine(PlayAnimation());
        }
        protected IEnumerator PlayAnimation()
        {
            // Starts at 1 because frame 0 is shown on myImage and never cycles on the child image.
            int index = 1;
            bool bCD = false;
            while (true)
            {
                if (!bCD)
                {
                    image.sprite = sprites[index];
                    index++;
                    // Trace with 4 frames: frames 1, 2 and 3 each show for frameTime. When
                    // looping, the pause after frame 3 lasts cd plus frameTime before frame 1
                    // shows again. Without looping, the coroutine ends and frame 3 stays on
                    // screen.
                    if (index >= sprites.Length)
                    {
                        if (loop)
                        {
                            bCD = true;
                            yield return new WaitForSeconds(cd);
                            bCD = false;
                            index = 1;
                        }
                        else
                        {
                            yield break;
                        }
                    }
                }
                yield return new WaitForSeconds(frameTime);
            }
        }

        public void StopAnimation()
        {
            StopAllCoroutines();
        }

        protected void OnDestroy()
        {
            StopAnimation();
        }
        /// <summary>
        /// Unity stops coroutines when an object is deactivated; this also stops them when only the
        /// component is disabled.
        /// </summary>
        protected void OnDisable()
        {
            StopAnimation();
        }
    }

}
