/*
 * Serializable reward record whose name acts as its key, with a quantity, a family and an optional
 * chapterName; the longer constructors chain through the shorter ones.
 */
using System;
using UnityEngine;

namespace ObnoNex.RewardsSystem
{
    [Serializable]
    public class Reward : ICloneable
    {
        //This is the Key of the Reward, but we used Name because is user friendly in Inspector
        [Tooltip("This is the Key of the Reward, but we used Name because is user friendly in Inspector")]
        public string name;
        public int quantity;
        public string family;
        public string chapterName;

        public Reward() { }

        public Reward(string name, int quantity, string family)
            : this()
        {
            this.name = name;
            this.quantity = quantity;
            this.family = family;
        }

        public Reward(string name, int quantity, string family, string chapterName)
            : this(name, quantity, family)
        {
            this.chapterName = chapterName;
        }

        public object Clone()
        {
            // Shallow copy; the fields are all strings or an int, so changing the copy leaves the
            // source untouched.
            return this.MemberwiseClone();
        }
    }

}
