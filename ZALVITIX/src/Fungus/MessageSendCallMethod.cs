/*
 * Provides a flowchart command that sends a Message to a GameObject method through SendMessage,
 * then continues after showTime or as soon as any Message event is dispatched. OnEnter first
 * resolves the target: the assigned object, else the scene object at Stage/Canvas/UIFragment, else
 * a new instance of a prefab. The prefab comes from Resources or, failing that, from an asset
 * bundle. The send logic lives in a closure that runs once the target exists. With the bundle
 * path, that happens only when the load callback runs. A resolved target is stored in the field,
 * so later executions skip the lookup.
 */
using ALDELIX;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Fungus
{
    [CommandInfo("ALDELIX/Message",
                 "MessageSend",
                 "Calls a named method on a GameObject using the GameObject.SendMessage() system.")]
    [AddComponentMenu("")]
    public class MessageSendCallMethod : Command
    {
        [Tooltip("Target monobehavior which contains the method we want to call")]
        [SerializeField] protected GameObject targetObject;

        [Tooltip("Name of the method to call")]
        [SerializeField] protected string methodName = "Show";

        [Tooltip("Name of resource")]
        [SerializeField] protected string name;

        [Tooltip("消息内容")]
        [SerializeField] protected string content;

        [Tooltip("消息图片")]
        [SerializeField] protected Sprite sprite;

        [Tooltip("显示时间")]
        [SerializeField] protected float showTime = 2f;

        [Tooltip("Delay (in seconds) before the method will be called")]
        [SerializeField] protected float delay;

        /// <summary>
        /// Created on first use and then reused, with its fields overwritten on every execution.
        /// </summary>
        ALDELIX.Message message;
        protected virtual void CallTheMethod()
        {
            // RequireReceiver makes Unity report an error when no component on the target has a
            // method with this name.
            targetObject.SendMessage(methodName,
                                     this.message,
                                     SendMessageOptions.RequireReceiver);
        }

        protected EventDispatcher eventDispatcher;

        UnityAction action;
        public override void OnEnter()
        {
            // Runs only after targetObject is settled, so every call path below ends by invoking
            // it.
            action = () => {
                if (this.message == null)
                {
                    this.message = new ALDELIX.Message();
                }
                this.message.name = name;
                this.message.content = content;
                this.message.sprite = sprite;

                eventDispatcher = FungusManager.Instance.EventDispatcher;
                // A dispatched ALDELIX.Message also continues the command, so the flowchart can
                // move on before showTime has passed.
                eventDispatcher.AddListener<ALDELIX.Message>(OnContinue);

                // This early exit comes after the listener is registered, so a later Message event
                // can still reach OnContinue.
                if (targetObject == null || methodName.Length == 0)
                {
                    Continue();
                    return;
                }

                if (Mathf.Approximately(delay, 0f))
                {
                    CallTheMethod();
                }
                else
                {
                    // Invoke looks the method up by its string name, so renaming CallTheMethod
                    // would silently stop delayed calls.
                    Invoke("CallTheMethod", delay);
                }
                // showTime is measured from here, independently of delay. With delay 1 and the
                // default showTime 2, the method runs at 1 s and the command continues at 2 s.
                Invoke("ContinueDelay", showTime);
            };

            if (targetObject == null)
            {
                // Assigning the field caches the found object for later executions and for
                // GetSummary.
                this.targetObject = GameObject.Find("Stage/Canvas/UIFragment");
                if (targetObject == null)
                {
                    GameObject prefab = Resources.Load<GameObject>(PrefabPath.UI_Notebook_Fragment);
                    if(prefab == null)
                    {
                        // The callback runs after the bundle loads, so the send logic is deferred
                        // until then.
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Notebook_FragmentAB, (bundle) => {
                            prefab = bundle.LoadAsset<GameObject>("UIFragment");
                            targetObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
                            targetObject.name = "UIFragment";
                            // Reparenting keeps the world position by default, so the anchored
                            // position and scale are reset to put the instance at the canvas
                            // origin at unit size.
                            targetObject.transform.SetParent(GameObject.Find("Stage/Canvas").transform);
                            RectTransform rt1 = targetObject.GetComponent<RectTransform>();
                            rt1.anchoredPosition3D = Vector3.zero;
                            rt1.localScale = Vector3.one;
                            action.Invoke();
                        });
                    }
                    else
                    {
                        targetObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
                        targetObject.name = "UIFragment";
                        targetObject.transform.SetParent(GameObject.Find("Stage/Canvas").transform);
                        RectTransform rt2 = targetObject.GetComponent<RectTransform>();
                        rt2.anchoredPosition3D = Vector3.zero;
                        rt2.localScale = Vector3.one;
                        action.Invoke();
                    }
                }
                else
                {
                    action.Invoke();
                }
            }
            else
            {
                action.Invoke();
            }
        }

        private void ContinueDelay()
        {
            Continue();
        }

        /// <summary>
        /// The listener removes itself before continuing, and this is the only place it is removed.
        /// </summary>
        private void OnContinue(ALDELIX.Message message = null)
        {
            eventDispatcher.RemoveListener<ALDELIX.Message>(OnContinue);
            Continue();
        }

        /// <summary>
        /// After the first execution, this reports the found or instantiated object rather than
        /// only an assigned one.
        /// </summary>
        public override string GetSummary()
        {
            if (targetObject == null)
            {
                return "Error: No target GameObject specified";
            }

            if (methodName.Length == 0)
            {
                return "Error: No named method specified";
            }

            return targetObject.name + " : " + methodName;
        }

        public override Color GetButtonColor()
        {
            return new Color32(235, 191, 217, 255);
        }
    }
}
