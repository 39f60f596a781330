/*
 * Serializable plain record holding one string value filed under a section and key.
 */
using System;
using UnityEngine;

[Serializable]
public class PersistentItem {
    public string Section;
    public string Key;
    public string Value;

    public PersistentItem()
    {
    }
}
