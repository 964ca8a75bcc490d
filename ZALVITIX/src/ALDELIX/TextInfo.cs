/*
 * Serializable record of a file's name, save path, size and md5 string.
 */
using System;
using UnityEngine;
namespace ALDELIX
{
    [Serializable]
    public class TextInfo
    {
        public string name;
        public string savePath;
        public long size;
        public string md5;
    }
}
