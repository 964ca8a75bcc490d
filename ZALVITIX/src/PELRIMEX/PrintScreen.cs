/*
 * Captures a camera view to a JPEG file and shows a screen grab while it works. PrintTexture turns
 * on the camera and the Image. One coroutine then copies the whole screen into a sprite on that
 * Image and, a frame later, starts a second one. The second renders the camera into a width by
 * height render texture, reads it back, encodes it as JPEG and writes it to savePath. Instance
 * points at the last component whose Awake ran, and after saving the component hides its UI and
 * destroys its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PELRIMEX.Core;

namespace PELRIMEX
{
	//Here is the usage:
	//
	//PrintScreen.Instance.PrintTexture(520,350, Application.persistentDataPath + "/printscreen.jpg");

	public class PrintScreen : MonoBehaviour
	{
		public Camera camera;
		public Image UITex;

		private static PrintScreen instance;

		void Awake()
		{
			instance = this;
			camera.enabled = false;
			SetUI(false);
		}

		void Update()
		{
			
		}


		public static PrintScreen Instance
		{
			get
			{
				return instance;
			}
		}


		public void PrintTexture(int width, int height, string savePath)
		{
			SetUI(true);
			StartCoroutine(ReadTextrue(width, height, savePath));
		}

		private void SetUI(bool show)
		{
			camera.enabled = show;
			UITex.gameObject.SetActive(show);
		}
		IEnumerator ReadTextrue(int width, int height, string savePath)
		{
			// ReadPixels on the screen has to wait until the frame has finished rendering, so the
			// grab sees the complete image.
			yield return new WaitForEndOfFrame();


			// Create a texture the size of the screen, RGB24 format
			Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			// Read screen contents into the texture
			screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			screenShot.Apply();
			// A zero pivot puts the sprite's origin at its bottom-left corner.
			UITex.sprite = Sprite.Create(screenShot, new Rect(0, 0, screenShot.width, screenShot.height), Vector2.zero);
			yield return new WaitForEndOfFrame();
			StartCoroutine(PrintScreenFromCamera(width, height, savePath));
		}

		public IEnumerator PrintScreenFromCamera(int width, int height, string savePath)
		{
			RenderTexture rt = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
			if (rt == null)
			{
				yield return null;
			}

			Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
			// The read rect and the texture are both width by height, matching the render texture.
			camera.pixelRect = new Rect(0, 0, Screen.width, Screen.height);
			camera.targetTexture = rt;
			camera.Render();

			yield return new WaitForEndOfFrame(); 
			// ReadPixels reads from the active render texture, so rt must be made active first;
			// the active texture is set back to null afterwards.
			RenderTexture.active = rt;
			screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			screenShot.Apply();

			camera.targetTexture = null;
			RenderTexture.active = null;
			Destroy(rt);

			byte[] by = screenShot.EncodeToJPG();
			// FileMode.Create replaces any file already at savePath.
			System.IO.FileStream cache = new System.IO.FileStream(savePath, System.IO.FileMode.Create);
			cache.Write(by, 0, by.Length);
			cache.Close();

			Debug.LogError("save path1==="+ savePath);

			yield return new WaitForEndOfFrame();
			Destroy(screenShot);
			SetUI(false);

			this.camera.enabled = false;

			yield return new WaitForEndOfFrame();
			Destroy(this.gameObject);
		}
	}
}
