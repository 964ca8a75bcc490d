/*
 * Supplies relative folder paths for common voice-over clips and view textures, one of them
 * derived from the active scene's name.
 */
using UnityEngine.SceneManagement;

namespace ZaltaVik.Tools
{
    public class Common
    {
        public static string CommonVoiceOverClipLocalPath
        {
            get
            {
                return "Audios/CV/Common/";
            }
        }
        /// <summary>
        /// 获取当前界面场景的贴图路径
        /// </summary>
        public static string ActiveSceneViewPath
        {
            get
            {
                string sceneName = SceneManager.GetActiveScene().name;
                // The second '_'-separated part of the scene name is used: "Main_Home" gives
                // "Textures/View/Home/". A name without '_' makes the index throw.
                return "Textures/View/" + sceneName.Split('_')[1] + "/";
            }
        }
        public static string CommonSpritePath
        {
            get
            {
                return "Textures/View/Common/";
            }
        }
    }
}
