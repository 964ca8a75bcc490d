/*
 * Serializable player state: unlocked chapters, two string-keyed object tables, music and sound
 * volumes defaulting to 1, purchase and unlock flags, iEvaluateView starting at -1, and menuPay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace ALDELIX
{
    [Serializable]
    public class PlayerInfo
    {
        public PlayerChapter playerChapter;
        public Dictionary<string, object> variables = new Dictionary<string, object>();
        public Dictionary<string, object> noteVariables = new Dictionary<string, object>();
        public float musicVolume = 1;
        public float soundVolume = 1;
        public bool dubPayed = false;
        public bool hasUnlockedSavePoints = false;
        public int iEvaluateView = -1;
        public Dictionary<string, int> menuPay;
    }
}
