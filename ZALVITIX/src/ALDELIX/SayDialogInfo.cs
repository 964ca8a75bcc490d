/*
 * Saves the name of the active Fungus say dialog and, on restore, makes the scene object with that
 * name the active dialog again. When no dialog was active, or no object has that name, the active
 * dialog is left unchanged.
 */
using UnityEngine;
using Fungus;

namespace ALDELIX
{
    [System.Serializable]
    public class SayDialogInfo
    {
        public string dialogName;
        public SayDialogInfo()
        {
            if (SayDialog.ActiveSayDialog != null)
            {
                dialogName = SayDialog.ActiveSayDialog.name;
            }
        }

        public void Restore()
        {
            if (!string.IsNullOrEmpty(dialogName))
            {
                GameObject dialogGO = GameObject.Find(dialogName);
                if (dialogGO != null)
                {
                    SayDialog.ActiveSayDialog = dialogGO.GetComponent<SayDialog>();
                }
            }
        }
    }
}
