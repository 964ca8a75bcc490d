/*
 * Keeps a single persistent instance of this component: the first one to wake is stored in the
 * static Instance, any later copy destroys its own GameObject, and the kept object survives scene
 * loads.
 */
namespace ZALVITIX.Core.Audio
{
    using UnityEngine;
    
    [RequireComponent(typeof(AudioListener))]
    public class AudioListenerController : MonoBehaviour
    {
        private static AudioListenerController _instance;
        public static AudioListenerController Instance => _instance;

        private void Awake()
        {
            SingletonInitialization();
        }

        private void SingletonInitialization()
        {
            if (!_instance)
            {
                _instance = this;
            }
            else
            {
                DestroyObject(gameObject);
            }
            
            DontDestroyOnLoad(gameObject);
        }
    }
}
