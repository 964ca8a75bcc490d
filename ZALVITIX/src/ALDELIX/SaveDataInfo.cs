/*
 * Bundles the main camera state, the active say dialog and the cached flowchart commands into one
 * serializable save record. Create captures the three parts from the current scene, and Restore
 * applies them in the same order. The camera is restored first, then the active dialog, then the
 * command replay, so the replayed commands run with the camera and dialog already back in place.
 */
using UnityEngine;
using Fungus;

namespace ALDELIX
{
    /// <summary>
    /// 保存的结构数据
    /// 对话框信息（文字内容、自动播放效果、Block结束判断使用的时间、）【这一块没有保存】
    /// 音乐信息（AudioClip信息、播放的时间点、是否循环播放、淡入淡出的时间）
    /// 音效信息（AudioClip信息、播放的时间点、是否循环播放是否淡入淡出）【感觉没必要保存，音效都比较短暂，而且可能是手机震动，可能是鸣笛声。【这一块没有保存】】
    /// 角色信息（名字、根据在Dialog中保存的该角色在Stage上的Character Object的名字来还原随后的显示状态、显示图片、显示坐标、是否被激活）
    /// Block信息（只有当前执行的Block和已经执行过的Block的ConsoleOnly属性会改变）【这一块没有保存】
    /// </summary>
    [System.Serializable]
    public class SaveDataInfo
    {
        public CameraInfo cameraInfo;
        public SayDialogInfo sayDialogInfo;
        public CommandsInfo commandsInfo;

        /// <summary>
        /// 创建一个SaveDataInfo
        /// </summary>
        public static SaveDataInfo Create(Flowchart flowchart)
        {
            SaveDataInfo saveDataInfo = new SaveDataInfo();
            saveDataInfo.cameraInfo = new CameraInfo(Camera.main);
            saveDataInfo.sayDialogInfo = new SayDialogInfo();
            saveDataInfo.commandsInfo = new CommandsInfo(flowchart);

            return saveDataInfo;
        }

        public void Restore(Flowchart flowchart)
        {
            cameraInfo.Restore(Camera.main);
            sayDialogInfo.Restore();
            commandsInfo.Restore(flowchart);
        }
    }
}
