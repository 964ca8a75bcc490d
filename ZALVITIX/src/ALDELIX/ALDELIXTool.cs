/*
 * Sorts Unity objects in place by a number read from each object's name. It uses an exchange sort:
 * each slot is compared with every later element, and the two are swapped whenever the later
 * number is smaller, so the smallest number ends up first. Both names are re-parsed on every
 * comparison. Sort and SortList read the number in different ways, and each returns the same
 * collection it was given.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ALDELIX
{
    public class ALDELIXTool
    {
        public ALDELIXTool()
        {

        }

        /// <summary>
        /// "(Clone)" is stripped first. With an empty str, the last two characters are kept, so
        /// "Coin07(Clone)" gives 7. Otherwise, leading characters found in str are trimmed, so str
        /// "Page" turns "Page12" into 12. A name shorter than two characters, or a remainder that
        /// is not numeric, makes Substring or int.Parse throw.
        /// </summary>
        public static T[] Sort<T>(T[] list, string str = "") where T : Object
        {
            T mT = null;
            for (var i = 0; i < list.Length - 1; i++)
            {
                for (int j = i + 1; j < list.Length; j++)
                {
                    string name = list[i].name;
                    name = name.Replace("(Clone)", string.Empty);
                    if (str.Length <= 0)
                    {
                        name = name.Substring(name.Length - 2);
                    }
                    else
                    {
                        name = name.TrimStart(str.ToCharArray());
                    }
                    int name1 = int.Parse(name);

                    string name2 = list[j].name;
                    name2 = name2.Replace("(Clone)", string.Empty);

                    if (str.Length <= 0)
                    {
                        name2 = name2.Substring(name2.Length - 2);
                    }
                    else
                    {
                        name2 = name2.TrimStart(str.ToCharArray());
                    }

                    int number2 = int.Parse(name2);
                    if (number2 < name1)
                    {
                        mT = list[i];
                        list[i] = list[j];
                        list[j] = mT;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// "(Clone)" is not stripped here. Leading characters found in str are trimmed and the
        /// first two that remain are parsed, so str "Lv" reads "Lv03_boss" as 3. With an empty str,
        /// TrimStart receives an empty array and removes leading white space instead.
        /// </summary>
        public static List<T> SortList<T>(List<T> list, string str = "") where T : Object
        {
            T mT = null;
            for (var i = 0; i < list.Count - 1; i++)
            {
                for (int j = i + 1; j < list.Count; j++)
                {
                    string name;
                    T m1 = list[i];
                    name = m1.name;
                    name = name.TrimStart(str.ToCharArray());
                    int name1 = int.Parse(name.Substring(0, 2));

                    string name2;
                    T m2 = list[j];
                    name2 = m2.name;
                    name2 = name2.TrimStart(str.ToCharArray());

                    int number2 = int.Parse(name2.Substring(0, 2));
                    if (number2 < name1)
                    {
                        mT = list[i];
                        list[i] = list[j];
                        list[j] = mT;
                    }
                }
            }
            return list;
        }
    }
}
