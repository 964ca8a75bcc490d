/*
 * Serializable chat message with a name, text content and avatar Sprite.
 */
using System;
using UnityEngine;
namespace ALDELIX
{
    [Serializable]
    public class Message
    {
        public string name;
        public string content;
        //头像
        public Sprite sprite;
    }
}
