/*
 * Groups two Image and two GameObject references in a serializable class, so Unity can store and
 * edit them as a field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class VersusPlayerConfig
{
    public Image portraitOn;
    public Image portraitOff;
    public GameObject gameObjectOn;
    public GameObject gameObjectOff;
}
